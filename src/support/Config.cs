using System;
using System.Collections;


namespace bridenex.support
{
	/// <summary>
	/// Config access class
	/// </summary>
	public class Config
	{
		private RegistryHelper rh = null;
		private Hashtable values = null;
		public static Config globalConfig = null;

		/// <summary>
		/// The constructor generates the instance
		/// </summary>
		/// <param name="appname">name of the application whose settings are used</param>
		public Config(String appname)
		{
			rh = new RegistryHelper(appname);
		}

		/// <summary>
		/// The last instance made global replaces any earlier one.
		/// </summary>
		public void makeGlobal() {
			globalConfig = this;
		}
		public static Config get() {
			// Calling this before some instance's makeGlobal always throws.
			if (null==globalConfig) throw new Exception("Configuration object is not initialized.");
			return globalConfig;
		}

		/// <summary>
		/// Look for Key, if not found return default
		/// </summary>		
		/// <param name="key">Key to look for</param>
		/// <param name="def">Default value if key not found</param>
		/// <returns>Key or Default if not found</returns>
		public String getValue(String key, String def) {
			// A missing key is written to the registry with def, so later reads find def.
			return rh.getStringDef(key,def);
		}

		/// <summary>
		/// Set specified key to string value
		/// </summary>
		/// <param name="key"></param>
		/// <param name="val"></param>
		public void setValue(String key, String val) {
			rh.setString(key,val);
		}

	}
}

/*
 * Reads and writes string, boolean and encrypted password values under a per-application key in
 * the current user's registry hive. Each getter ending in Def stores the given default when the
 * value is missing, so later reads find it; password values pass through EasyEncryption on the way
 * in and out.
 */
using System;
using Microsoft.Win32;

namespace bridenex.support
{
	/// <summary>
	/// Helps you with settings saved in the registry...
	/// 
	/// the settings are stored in "Software\\BRIDENEX Science\\appname\\key"
	/// 
	/// note that you can _not_ access multiple or wildcarded keys!
	/// </summary>
	public class RegistryHelper
	{
		private static String regroot = "Software\\BRIDENEX Science\\";
		private RegistryKey reg= null;
		private EasyEncryption eEnc = new EasyEncryption();

		public RegistryHelper(String progName)
		{
			// Opened writable because the setters write through this same key; created when
			// absent.
			reg = Registry.CurrentUser.OpenSubKey(regroot+progName,true);
			if (reg==null) {
				try {
					reg = Registry.CurrentUser.CreateSubKey(regroot+progName);				
				}catch(System.Exception) {
					throw new System.Exception("The Registry Key "+regroot+progName+" could not be accessed.");
				}
			}

		}

		public String getString(String name) {
			// Null when the value is missing; getStringDef and getPassword rely on that.
			return (String)reg.GetValue(name);
		}
		public String getPassword(String name) {
			String val = (String)reg.GetValue(name);
			if (null!=val) {
				try {
					val = eEnc.decrypt(val);
				}catch (Exception) {
					throw new Exception("Error decrypting the registry value "+name);
				}
			}
			return val;
		}
		public bool getBoolean(String name) {
			String val =(String)reg.GetValue(name);
			if (val == null) throw new Exception("The boolean Key "+name+" does not exist.");
			// Only the exact lowercase text "true" reads as true; anything else counts as false.
			return val.Equals("true");
		}


		public void setString(String name, String val) {
			reg.SetValue(name,val);
		}
		public void setPassword(String name, String val) {
			reg.SetValue(name,eEnc.encrypt(val));
		}
		public void setBoolean(String name, bool val) {
			if (val)
				reg.SetValue(name,"true");
			else
				reg.SetValue(name,"false");
		}



		public String getStringDef(String name, String def) {
			String r = getString(name);
			if (null==r) {
				setString(name,def);
				r = def;
			}
			return r;
		}

		public bool getBooleanDef(String name, bool def) {
			bool r = false;
			// Any failure, a missing value included, writes the default back and returns it.
			try {
				r =  getBoolean(name);
			}catch(System.Exception) {				
				if (def)
					setString(name,"true");
				else
					setString(name,"false");
				r = def;
			}
			return r;
		}

		public String getPassDef(String name, String def) {
			String r = getPassword(name);
			if (null==r) {
				setPassword(name,def);
				r = def;
			}
			return r;
		}
	}
}

/*
 * Script variable wrapping a single plugin reference. Script code reads it through get and set,
 * compares it by the plugin's own Equals, and shows it by the plugin's alias. The type checks let
 * callers require a particular plugin class before using the payload.
 */
using System;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.variables
{
    /// <summary>
    /// Variable holding plugins in its payload.
    /// </summary>
    public class OPlugin : OVariable
    {
        Plugin data = null;

        public OPlugin() {
            data = null;
        }

        public OPlugin(Plugin plg)
        {
            this.data = plg;
        }
        
        public Plugin get()
        {
            return data;
        }

        public void set(Plugin plg){
            data = plg;
        }

        /// <summary>
        /// Assignment from another variable is never supported here: every source type throws.
        /// </summary>
        public override void set(OVariable source){
            throw new Exception(source.GetType().Name+" cannot be converted");
        }

        /// <summary>
        /// The other operand is cast to OPlugin, so any other variable type fails with a cast
        /// exception before the comparison.
        /// </summary>
        public override void oEquals(OBoolean result, OVariable var){
            OPlugin r = (OPlugin)var;
            result.set(this.get().Equals(r.get()));
        }

        public override string getValueAsString(){
            return data.getAlias();
        }

        public override String ToString()
        {
            return data.getAlias();
        }

        /// <summary>
        /// True when the wrapped plugin's runtime type is plugintype or derives from or implements
        /// it.
        /// </summary>
        public bool isPlugin(Type plugintype)
        {
            if (!plugintype.IsAssignableFrom(get().GetType()))
                return false;            
            
            return true;
        }

        public void checkPluginAndComplain(Type plugintype)
        {
            if (!isPlugin(plugintype))
                throw new Exception("Invalid plugin typed. Plugin needs to be '" + plugintype.Name + "'.");
        }
    }
}

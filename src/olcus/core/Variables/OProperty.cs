/*
 * Exposes one plugin property as a script variable, so that reads and assignments reach the plugin
 * instance through reflection.
 */
using System;
using System.Reflection;
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;
namespace bridenex.olcus.core.Variables
{
    public class OProperty:OVariable
    {
        private Plugin plug;
        private PropertyInfo propInfo;

        public OProperty() : base()
        {
        }
        public OProperty(Plugin plug, PropertyInfo propInfo)
        {
            this.plug = plug;
            this.propInfo = propInfo;
        }

        /// <summary>
        /// The source's runtime type must be assignable to the property's declared type. The stored
        /// value, or a new instance of that type if the property is null, receives the source's
        /// contents and is then written back.
        /// </summary>
        public override void set(OVariable source)
        {
            if (!propInfo.PropertyType.IsAssignableFrom(source.GetType()))
                throw new Exception("Incompatible variable type " + source.GetType() + " for Property " + plug.getAlias() + "." + propInfo.Name);

            OVariable val = (OVariable)propInfo.GetValue(plug, null);
            if (val == null)
            {
                val = (OVariable)instanceClass(propInfo.PropertyType);
            }

            val.set(source);
            propInfo.SetValue(plug, val, null); // correct return reference 
        }
        
        public OVariable get()
        {

            // A property holding null reads as the OString "null" instead of null.
            OVariable ret= (OVariable)propInfo.GetValue(plug, null);
            if (ret == null)
                ret = new OString("null");
            return ret;
        }
        
        public override string ToString()
        {
            return propInfo.Name;
        }


    }
}

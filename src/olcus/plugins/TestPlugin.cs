/*
 * Plugin exposing four properties, one per OLCUS value type: integer, string, boolean and double.
 * Each property is backed by a field with a fixed starting value. Getters return the stored
 * object, and setters replace it. The version comes from the Maintenance singleton rather than
 * from the plugin itself.
 */
using bridenex.olcus.core.variables;
using bridenex.olcus.core;

namespace bridenex.olcus.plugins
{
    public class TestPlugin : bridenex.olcus.plugins.Plugin
    {
        bridenex.olcus.core.variables.OInteger data = new bridenex.olcus.core.variables.OInteger(17);
        bridenex.olcus.core.variables.OString data1 = new bridenex.olcus.core.variables.OString("Test42");
        bridenex.olcus.core.variables.OBoolean bool1 = new bridenex.olcus.core.variables.OBoolean(false);
        bridenex.olcus.core.variables.ODouble doub = new bridenex.olcus.core.variables.ODouble(1.42);

        public TestPlugin()
        {
        }

        /// <summary>
        /// Reports the Maintenance version, so it is the same for every plugin that does this.
        /// </summary>
        public override string getVersion()
        {
            return Maintenance.get().getVersion();
        }

        /// <summary>
        /// Get and set work directly on the field; no conversion or validation happens.
        /// </summary>
        public bridenex.olcus.core.variables.OInteger Data
        {
            get { return data; }
            set { data = value; }
        }

        public bridenex.olcus.core.variables.OString Data1
        {
            get { return data1; }
            set { data1 = value; }
        }

        public bridenex.olcus.core.variables.OBoolean Bool1
        {
            get { return bool1; }
            set { bool1 = value; }
        }

        public bridenex.olcus.core.variables.ODouble Doub
        {
            get { return doub; }
            set { doub = value; }
        }
    }
}

using bridenex.olcus.core;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.variables;
using bridenex.olcus.serialtools;


namespace bridenex.olcus.plugins.pipes
{
    /// <summary>
    /// This plugin is a client for named pipes under Windows. It opens a pipe for writing and reading
    /// and translates the functions into native instructions for the operating system to open a named
    /// pipe.
    /// </summary>
    public class PlgNamedPipeClient : CommonPipeWrapper
    {

        private NamedPipeClient myPipeClient = null;

        public PlgNamedPipeClient()
            : base()
        {
            // Each plugin instance gets its own pipe client, registered with the base wrapper as
            // its serial root.
            myPipeClient = new NamedPipeClient();
            this.setSerialRoot(myPipeClient);
        }
    }
}

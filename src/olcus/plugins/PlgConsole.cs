using System;
using System.Windows.Forms;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins
{
    /// <summary>
    /// This plugin yields functions to manipulate the console of the command line
    /// of this application.
    /// </summary>
    public class PlgConsole : Plugin, bridenex.olcus.core.plugins.IPluginInternalMarker
    {
        /// <summary>
        /// Simple constructor that calls the Plugin constructor.
        /// </summary>
        public PlgConsole() : base() { }

        // returns the version of the core
        public override string getVersion() { return bridenex.olcus.core.Maintenance.get().getVersion(); }


        /// <summary>
        /// Writes text to the console window in the olcus main form.
        /// </summary>
        /// <param name="str">OString to write to the console.</param>
        /// <returns>OVoid</returns>
        public OVoid echo(OString str)
        {
            // Output goes through the exec manager's log at level 4, not Console.Out, while input
            // reads from Console.In, so the two do not share a stream.
            program.getExecManager().log.log(bridenex.support.Logger.INFO, str.get());
            return OVoid.getVoid();
        }

        /// <summary>
        /// Reads a string from the console window.
        /// </summary>
        /// <returns>OString read from the console.</returns>
        public OString input()
        {
            // This blocks the script until a line arrives, and stopping the script does not
            // interrupt it. At end of input ReadLine returns null, which is wrapped as it is.
            return new OString(Console.ReadLine());
        }
    }
}

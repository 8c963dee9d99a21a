using System;
using System.IO;

namespace bridenex.olcus.plugins
{
    /// <summary>
    /// Plugin to read from files
    /// </summary>
    class PlgFileReader : Plugin
    {
        private StreamReader sr = null;

        public PlgFileReader() {
        }

        public override string getVersion() {
            return core.Maintenance.get().getVersion();
        }

        /// <summary>
        /// A path given at creation opens the file straight away.
        /// </summary>
        public void initializer(core.variables.OString path) {
            open(path);
        }

        private void checkStream() {
            if (sr==null)
                throw new Exception("No file was opened. Use the open method first.");
        }

        public core.variables.OBoolean eof() {
            checkStream();
            return new core.variables.OBoolean(sr.EndOfStream);
        }

        public core.variables.OVoid open(core.variables.OString fname) {
            // A missing file gives a script-level message before StreamReader is created.
            if (!File.Exists(fname.get()))
                throw new Exception("The file '" + fname.get() + "' does not exist.");
            // A file still open from an earlier open is closed first.
            if (sr != null)
                sr.Close();
            sr = new StreamReader(fname.get());
            return core.variables.OVoid.getVoid();
        }

        /// <summary>
        /// read one char
        /// </summary>
        /// <returns>the single char as an integer</returns>
        public core.variables.OInteger read() {
            checkStream();
            // At end of file Read returns -1, which reaches the script as the integer -1.
            int r = sr.Read();
            return new core.variables.OInteger(r);
        }

        /// <summary>
        /// read a line. notice that the delimitor may differ on unix/windows systems
        /// </summary>
        /// <returns></returns>
        public core.variables.OString readLine() {
            checkStream();
            // At end of file ReadLine returns null, so the OString then wraps null.
            String str = sr.ReadLine();
            return new core.variables.OString(str);
        }

        /// <summary>
        /// closes the file. a new file needs to be opened to continue.
        /// </summary>
        public core.variables.OVoid close() {
            // Cleared so later reads fail through checkStream instead of on a closed reader.
            sr.Close();
            sr = null;
            return core.variables.OVoid.getVoid();
        }
    }
}

using System;
using System.IO;

namespace bridenex.olcus.plugins
{
    /// <summary>
    /// Plugin to write files
    /// </summary>
    class PlgFileWriter : Plugin
    {

        private StreamWriter sw = null;
        /// <summary>
        /// Windows line ends are the default until a setNewLine method is called.
        /// </summary>
        private String newLine = "\r\n";

        public PlgFileWriter() {
        }

        public override string getVersion() {
            return core.Maintenance.get().getVersion();
        }

        /// <summary>
        /// Every write method calls this so a script gets a readable error instead of a null
        /// reference when no file is open.
        /// </summary>
        public void checkStream() {
            if (sw==null)
                throw new Exception("No file has been opened. Open a file first, using filecreate or fileappend");
        }

        public StreamWriter getStream() {
            checkStream();
            return sw;
        }

        /// <summary>
        /// Opening through the initializer appends and never truncates an existing file.
        /// </summary>
        public void initializer(core.variables.OString path) {
            
            appendFile(path);
        }

        /// <summary>
        /// Create a new File and overwrite any old file that might have existed with the given name
        /// </summary>
        /// <param name="fname">Filename including path</param>
        /// <param name="overwrite">If true, an existing file will be overwritten, if false, an existing file causes an exception</param>
        public core.variables.OVoid createFile(core.variables.OString fname, core.variables.OBoolean overwrite) {
            // Without overwrite an existing file causes an error; with it, StreamWriter truncates
            // the file.
            if (File.Exists(fname.get()) && ! overwrite.get())
                throw new Exception("File '" + fname.get() + "' already exists. Set overwrite to true to overwrite files.");
            // A stream still open from an earlier create or append is closed first.
            if (sw != null)
                sw.Close();
            sw = new StreamWriter(fname.get());
            setStreamMode();
            return core.variables.OVoid.getVoid();
        }

        /// <summary>
        /// Create a new file, overwriting old ones (or throwing an exception in case they exist and overwrite is not set to true
        /// </summary>
        /// <param name="fname">filename</param>
        public core.variables.OVoid createFile(core.variables.OString fname) {
            createFile(fname, new core.variables.OBoolean(false));
            return core.variables.OVoid.getVoid();
        }

        /// <summary>
        /// Add to an existing file or create a new file if non existing
        /// </summary>
        /// <param name="fname">filename</param>
        public core.variables.OVoid appendFile(core.variables.OString fname) {
            // The second argument makes the writer append; a missing file is created. A stream
            // still open from an earlier create or append is closed first.
            if (sw != null)
                sw.Close();
            sw = new StreamWriter(fname.get(),true);
            setStreamMode();
            return core.variables.OVoid.getVoid();
        }

        /// <summary>
        /// The chosen line ending is stored separately so that it also applies to streams opened
        /// later.
        /// </summary>
        private void setStreamMode() {
            if (sw!=null)
                sw.NewLine = newLine;
        }

        public core.variables.OVoid setNewLineUnix() {
            newLine = "\n";
            setStreamMode();
            return core.variables.OVoid.getVoid();
        }

        public core.variables.OVoid setNewLineWindows() {
            newLine = "\r\n";
            setStreamMode();
            return core.variables.OVoid.getVoid();
        }

        /// <summary>
        /// Write a string into the currently open file at the current position
        /// </summary>
        /// <param name="data">data</param>
        public core.variables.OString write(core.variables.OString data) {
            checkStream();
            sw.Write(data.get());
            // Flushing after each write keeps the file current if the script stops, at the cost of
            // speed.
            sw.Flush();
            return data;
        }

        /// <summary>
        /// Write a string into the currently open file at the current position. This method will force "autoflush" mode.
        /// This means that every single line will appear immediately in the output stream without any buffering delay.
        /// This costs a lot of performance.
        /// </summary>
        /// <param name="data">data</param>
        public core.variables.OString writeLine(core.variables.OString data) {
            checkStream();
            sw.WriteLine(data.get());
            sw.Flush();
            return data;
        }


        /// <summary>
        /// After closing the stream, no further operation can occure until another file has been created or opened.
        /// </summary>
        public core.variables.OVoid close() {
            // Calling close when no file is open throws, because sw is null.
            sw.Flush();
            sw.Close();
            // Cleared so later writes fail through checkStream instead of on a closed writer.
            sw = null;
            return core.variables.OVoid.getVoid();
        }
    }
}

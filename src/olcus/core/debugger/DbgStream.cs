using System.Collections;

namespace bridenex.olcus.core.debugger
{
    /// <summary>
    /// Contains the "original" view of a line (the line the programmer saw
    /// in his function/script).
    /// </summary>
    public class DbgStream
    {

        // the wrapper table: real line number to code buffer line no
        //       line no  ->       buffer line no
        public Hashtable lines = null;

        /// <summary>
        /// There is one instance per stream name. Hashtable compares boxed keys by type, so lookups
        /// must use the same type as cmd.lineno.
        /// </summary>
        public DbgStream()
        {
            lines = new Hashtable();
        }
    }
}

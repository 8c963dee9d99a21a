using System;
using bridenex.olcus.core;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins
{
    /// <summary>
    /// Script plugin that writes to file outputs. Levels are 1 critical, 2 error, 3 warning, 4 info
    /// and 5 debug.
    /// </summary>
    class PlgLogger : Plugin
    {
        private support.Logger myLog = null;

        public PlgLogger()
        {
        }

        public override String getVersion()
        {
            return Maintenance.get().getVersion();
        }

        public override void create()
        {
            base.create();
            // The logger is made here rather than in the constructor, so open and log must not be
            // called before create().
            myLog = new support.Logger(); // create a default logger to log to
        }
        public void initializer(global::bridenex.olcus.core.variables.OString path)
        {
            this.open(path);
        }
        public global::bridenex.olcus.core.variables.OVoid open(global::bridenex.olcus.core.variables.OString path)
        {
            // Each open call adds another file output; earlier outputs stay attached, so a message
            // is written to every file opened so far.
            myLog.addOutput(new support.LogOutToFile(path.get()));
            return global::bridenex.olcus.core.variables.OVoid.getVoid();
        }
        public global::bridenex.olcus.core.variables.OVoid setLevel(global::bridenex.olcus.core.variables.OInteger level)
        {
            // The long value is narrowed to int, so values beyond the int range wrap around.
            myLog.setLoglevel((int)level.get());
            return global::bridenex.olcus.core.variables.OVoid.getVoid();
        }
        public global::bridenex.olcus.core.variables.OVoid log(global::bridenex.olcus.core.variables.OInteger level, global::bridenex.olcus.core.variables.OString msg)
        {
            myLog.log((int)level.get(), msg.get());
            return global::bridenex.olcus.core.variables.OVoid.getVoid();
        }
        public global::bridenex.olcus.core.variables.OVoid log(global::bridenex.olcus.core.variables.OString msg)
        {
            // A message without a level is logged at info (4).
            return this.log(new global::bridenex.olcus.core.variables.OInteger(4), msg);
        }
        /// <summary>
        /// These level getters let scripts name levels instead of writing bare numbers; they must
        /// stay in step with the defaults used above.
        /// </summary>
        public global::bridenex.olcus.core.variables.OInteger info()
        {
            return new global::bridenex.olcus.core.variables.OInteger(4);
        }
        public global::bridenex.olcus.core.variables.OInteger warning()
        {
            return new global::bridenex.olcus.core.variables.OInteger(3);
        }
        public global::bridenex.olcus.core.variables.OInteger error()
        {
            return new global::bridenex.olcus.core.variables.OInteger(2);
        }
        public global::bridenex.olcus.core.variables.OInteger debug()
        {
            return new global::bridenex.olcus.core.variables.OInteger(5);
        }
        public global::bridenex.olcus.core.variables.OInteger critical()
        {
            return new global::bridenex.olcus.core.variables.OInteger(1);
        }


    }
}

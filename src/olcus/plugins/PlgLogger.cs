/*
 * Gives scripts a logger as a plugin. create() makes the logger, and open adds a file output.
 * setLevel sets the level, and log writes a message at a level. info, warning, error, debug and
 * critical return the logger's level constants wrapped in OInteger, so scripts can pass them back
 * to log or setLevel. myLog is null until create() runs, so every other method depends on it
 * having been called.
 */
using System;
using bridenex.olcus.core;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins
{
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
            myLog = new support.Logger(); // create a default logger to log to
        }
        /// <summary>
        /// Lets a path given at initialization open a file output straight away, through open.
        /// </summary>
        public void initializer(OString path)
        {
            this.open(path);
        }
        public OVoid open(OString path)
        {
            // Each call adds another file output instead of replacing earlier ones.
            myLog.addOutput(new support.LogOutToFile(path.get()));
            return OVoid.getVoid();
        }
        public OVoid setLevel(OInteger level)
        {
            // The script's long value is narrowed to int before it reaches the logger.
            myLog.setLoglevel((int)level.get());
            return OVoid.getVoid();
        }
        public OVoid log(OInteger level, OString msg)
        {
            myLog.log((int)level.get(), msg.get());
            return OVoid.getVoid();
        }
        /// <summary>
        /// Logs at INFO level when no level is given.
        /// </summary>
        public OVoid log(OString msg)
        {
            return this.log(new OInteger(support.Logger.INFO), msg);
        }
        public OInteger info()
        {
            return new OInteger(support.Logger.INFO);
        }
        public OInteger warning()
        {
            return new OInteger(support.Logger.WARNING);
        }
        public OInteger error()
        {
            return new OInteger(support.Logger.ERROR);
        }
        public OInteger debug()
        {
            return new OInteger(support.Logger.DEBUG);
        }
        public OInteger critical()
        {
            return new OInteger(support.Logger.CRITICAL);
        }


    }
}

using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.licensing;
using bridenex.olcus.core;
using bridenex.olcus.decoupler;

namespace bridenex.olcus.plugins
{
    /// <summary>
    /// The system plugin yields basic scripting functions like
    /// sleep, msgbox or others. It keeps the core of Olcus, as
    /// sleep is needed to tell the other plugins to wait. Therefore
    /// the system plugin should not be exchanged but can be
    /// extended.
    /// </summary>
    public class PlgSystem : Plugin, bridenex.olcus.core.plugins.IPluginInternalMarker
    {
        /// <summary>
        /// Simple constructor that calls the Plugin constructor.
        /// </summary>
        public PlgSystem() : base() { }

        // returns the version of the core
        public override string getVersion() { return Maintenance.get().getVersion(); }

        /// <summary>
        /// Checks whether this plugin can be legally granted. Every derived class should
        /// also call base.checkLicense. Otherwise the default core license will not be checked
        /// for this plugin.
        /// </summary>
        /// <returns>True if this plugin can be run on this machine, false if not.</returns>
        public override bool checkLicense()
        {
            // This plugin is granted under the "core.plugins" license path.
            return LicenseServer.get().checkLicensePath("core.plugins");
        }

        /// <summary>
        /// Sleeps for a given amount of milliseconds (returns earlier if the script is stopped)
        /// </summary>
        /// <param name="cont">Needed for reacting to script events (kill, pause, resume etc.)</param>
        /// <param name="interval">How many milliseconds</param>
        /// <returns>Void</returns>
        public OVoid sleep(Context cont, OInteger interval)
        {
            int intv = (int)interval.get();
            // Intervals under 500 ms run as one uninterruptible sleep. Longer ones are polled
            // every 5 ms, so a stopped script returns within a few milliseconds instead of waiting
            // out the full interval.
            if (intv < 500)
                Thread.Sleep(intv);
            else
            {
                // This is an absolute deadline in ticks. For example, a TickCount of 1000 with an
                // interval of 2000 waits until 3000.
                int tstart = System.Environment.TickCount + intv;
                while (cont.executor.isRunning() && System.Environment.TickCount < tstart)
                    Thread.Sleep(5);
            }
            return OVoid.getVoid();
        }

        /// <summary>
        /// Shows a message box that displays the message defined in the parameter.
        /// </summary>
        /// <param name="str">The message to be displayed.</param>
        /// <returns>Void</returns>
        public OVoid msgbox(OString str)
        {
            // The script thread is blocked until the user dismisses the box. Stopping the script
            // does not close it.
            MessageBox.Show(str.get());
            return OVoid.getVoid();
        }

        /// <summary>
        /// Shows a message box that displays the message defined in the parameter.
        /// </summary>
        /// <param name="str">The message to be displayed.</param>
        /// <returns>Void</returns>
        public OVoid alert(OString str)
        {
            // This is an alias, kept so scripts can use either name.
            return msgbox(str);
        }

        /// <summary>
        /// Opens an input box, that requests an input string with a message that will be displayed.
        /// </summary>
        /// <param name="cont">Needed for reacting to script events (kill, pause, resume etc.)</param>
        /// <param name="message">The message to be displayed as title.</param>
        /// <returns>The entered string.</returns>
        public OString inputBox(Context cont, OString message)
        {
            // The box is created through the decoupler proxy. poll stays null until the user
            // answers. The loop also ends when the script stops, in which case the returned
            // OString wraps null.
            IPrxSingleInputBox ib = new IPrxSingleInputBox(IPrxSingleInputBox.create());
            ib.setTitle(message.get());
            ib.setVisible(true);
            while (cont.executor.isRunning() && ib.poll() == null)
                Thread.Sleep(100);
            string ret = ib.poll();
            // The box is closed in both cases: after an answer and after the script stops.
            ib.kill();
            return new OString(ret);
        }
        /// <summary>
        /// Opens an input box, that requests an input string.
        /// </summary>
        /// <param name="cont">Needed for reacting to script events (kill, pause, resume etc.)</param>
        /// <returns>The entered string.</returns>
        public OString inputBox(Context cont)
        {
            return inputBox(cont, new OString("Please enter Data:"));
        }

        /// <summary>
        /// Returns the count of milliseconds since last system boot.
        /// </summary>
        /// <returns>How many milliseconds</returns>
        public OInteger militime()
        {
            // The value is a signed 32-bit count and becomes negative after about 24.9 days of
            // uptime.
            return new OInteger(System.Environment.TickCount);
        }

        /// <summary>
        /// Returns the current date and time in german format.
        /// </summary>
        /// <returns>The current date time string.</returns>
        public OString dateTime()
        {
            return new OString(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
        }
        /// <summary>
        /// Returns the current date and time in the format indicated by parameter string.
        /// </summary>
        /// <param name="fmt">The format of the date time string.</param>
        /// <returns>The current date time string.</returns>
        public OString dateTime(OString fmt)
        {
            // The format is passed straight to DateTime.ToString. Single-letter standard formats
            // such as "d" work, and an invalid pattern raises FormatException.
            return new OString(DateTime.Now.ToString(fmt.get()));
        }

        /// <summary>
        /// Returns the current date in the german format.
        /// </summary>
        /// <returns>The current date string.</returns>
        public OString date()
        {
            return new OString(DateTime.Now.ToString("dd.MM.yyyy"));
        }

        /// <summary>
        /// Returns the current time in the german format.
        /// </summary>
        /// <returns>The current time string.</returns>
        public OString time()
        {
            return new OString(DateTime.Now.ToString("HH:mm:ss"));
        }

        /// <summary>
        /// Converts a millisecond DateTime (Ticks) value to A DateTime string in the specified format.
        /// </summary>
        /// <param name="militime">The time in milliseconds.</param>
        /// <param name="fmt">The format of the date time string.</param>
        /// <returns>The formatted date time string.</returns>
        public OString militimeToDateTime(OInteger militime, OString fmt)
        {
            long dtlong = militime.get();
            // DateTime ticks are 100 ns, so 1 ms is 10 000 ticks; for example, 1 500 ms becomes 15
            // 000 000 ticks. Ticks count from the start of year 1. A negative result or one beyond
            // DateTime.MaxValue throws ArgumentOutOfRangeException.
            dtlong *= 10000;
            DateTime dt = new DateTime(dtlong);
            return new OString(dt.ToString(fmt.get()));
        }

        /// <summary>
        /// Exits the current instance of Olcus.
        /// </summary>
        /// <returns>Void</returns>
        public OVoid exit()
        {
            // This only signals the exec manager to kill the program, and the call returns
            // immediately.
            program.getExecManager().signalKill();
            return OVoid.getVoid();
        }

        /// <summary>
        /// Retrieves an environment variable of the operating system.
        /// </summary>
        /// <param name="env">The name of the environment variable.</param>
        /// <returns>The value of the environment variable.</returns>
        public OString getEnvironment(OString env)
        {
            // An unset variable yields null, which is wrapped as it is.
            string str = Environment.GetEnvironmentVariable(env.get());
            return new OString(str);
        }

        /// <summary>
        /// Retrieves a command line argument by its index.
        /// </summary>
        /// <param name="index">Index of parameter 0-..</param>
        /// <returns>A command line argument</returns>
        public OString getCommandLineArg(OInteger index)
        {
            // Entry 0 is the program's own file path, so user arguments start at index 1. The
            // upper bound shown in the message is exclusive.
            string[] args = Environment.GetCommandLineArgs();
            if (index.get() < 0 || index.get() >= args.Length)
                throw new Exception("Argument index " + index.get() + " out of range. (0-" + args.Length + ")");
            return new OString(args[index.get()]);
        }

        /// <summary>
        /// Executes a net send command
        /// </summary>
        /// <returns>a void object</returns>
        public OVoid netSend(OString targetHost, OString message)
        {
            string netexe = "net.exe";
            // Each value is wrapped in quotes with its own quotes removed, so neither value can
            // split into extra net.exe arguments.
            String args = "send \"" + stripQuotes(targetHost.get()) + "\" \"" + stripQuotes(message.get()) + "\"";
            ProcessStartInfo startInfo = new ProcessStartInfo(netexe, args);
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            // UseShellExecute must be false for CreateNoWindow and output redirection to take
            // effect.
            startInfo.UseShellExecute = false;
            using (Process process = Process.Start(startInfo))
            {
                // The call waits at most 10 seconds, then ends the command. A nonzero exit code is
                // reported as failure.
                if (!process.WaitForExit(10000))
                {
                    process.Kill();
                    throw new Exception("Timeout waiting for net send command to finish.");
                }
                if (process.ExitCode != 0)
                    throw new Exception("NET SEND Command failed with exit code " + process.ExitCode);
            }
            return OVoid.getVoid();
        }

        // keeps a value inside its quoted command line argument
        private static string stripQuotes(string value)
        {
            // Null passes through, and string concatenation turns it into an empty quoted
            // argument.
            if (value == null)
                return null;
            return value.Replace("\"", "");
        }

    }
}

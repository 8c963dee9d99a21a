/*
 * Keeps one process-wide orchestrator. The constructor stores itself in a static field that get()
 * hands out, and get() throws until some instance exists. initialize must run first, because it
 * builds the logger, the configuration, the plugin search space and the license check that every
 * later call relies on. parse, through parseInit, tears down any earlier program and stores the
 * new one in prog. runProgram wraps prog in a fresh ExecManager, and pollCompletion drops that
 * manager once it reports completion. debug and stop act on the current manager, and destroy
 * releases program and log together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using bridenex.olcus.core.gui;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.debugger;
using bridenex.olcus.core.executer;
using bridenex.olcus.decoupler;
using bridenex.support;
using bridenex.olcus.core.licensing;

namespace bridenex.olcus.core
{
	/// <summary>
	/// This class is the main access to all the lost jobs of orchestrating the system.
	/// Look at it as an assembly plan for the whole thing.
	/// You simply can load any olcus program and run it with a single command of this
	/// class.
	/// </summary>
	public class Maintenance
	{
		/// <summary>
		/// The last constructed instance wins, so a second construction replaces it for every later
		/// caller of get().
		/// </summary>
		private static Maintenance global=null;
		private string version="refer to assembly.cs";
		private bool isBeta=true;
		private bool isAlpha=false;

		public Logger log=null;
		public Program prog=null;
		public ExecManager execman=null;

		private TextBox txtBox=null;

		private Form parentForm=null;
		private string appname=null;

		private DockPanel globalDockPanel=null;

		public Maintenance()
		{
			// Builds the version text from the assembly version: major.minor, the beta and alpha
			// suffixes in that order, then the build. Version 2.1 build 345 with isBeta set gives
			// "2.1 beta build 345".
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			sb.Append(GetType().Assembly.GetName().Version.Major+".");
			sb.Append(GetType().Assembly.GetName().Version.Minor);

			if (isBeta)
				sb.Append(" beta");

			if (isAlpha)
				sb.Append(" alpha");

			sb.Append(" build ");
			sb.Append(GetType().Assembly.GetName().Version.Build);

			version=sb.ToString();

			global=this;
		}

		public static Maintenance get() 
		{
			if (global==null)
				throw new Exception("Maintenance object not initialized. Please check the coding of your frontend.");
			return global;
		}

		public Logger getLogger() 
		{
			return log;
		}

		public Program getProg()
		{
			return prog;
		}

		public ExecManager getExecManager() 
		{
			return execman;
		}

		public string getVersion() 
		{
			return version;
		}

		public void initialize(Form parent, TextBox txtBox) 
		{
			// started becomes true only once the logger is global. A failure before that point is
			// not logged, since the log may not even exist yet; the log is only closed.
			bool started=false;
			try
			{
				if (parent!=null)
					parent.Text=getApplicationName()+" "+getVersion();

				// create a logger
				log=new Logger();

				// create a config object
				Config cfg=new Config("Olcus");
				// The config is made global here because the license step below reads its path
				// through Config.get().
				cfg.makeGlobal();
				PluginManager.get().setConfig(cfg);
				PluginManager.get().getSearchSpace();
				
				if (null!=txtBox) 
				{
					LogOutToTextBox botLog=new LogOutToTextBox(txtBox);
					log.addOutput(botLog);
					this.txtBox=txtBox;
				}

				parentForm=parent;

				// A second log output writes to a file in the temp folder. It is given the
				// version, a server taken from the "Feedback-Server" config key, and the machine
				// name.
				LogOutPhoneHome hLog=new LogOutPhoneHome(Path.GetTempPath()+"temp.dbg");
				hLog.setApplication(getVersion());
				hLog.setServer(cfg.getValue("Feedback-Server", "http://www.feedback-server.example/feedback.php"));
				hLog.setClient(System.Environment.GetEnvironmentVariable("COMPUTERNAME"));
				log.addOutput(hLog);

				log.log(Logger.CRITICAL, getVersion()+" initialization on "+System.Environment.GetEnvironmentVariable("COMPUTERNAME"));

				log.makeGlobal();

				started=true;

				// This runs after started is set, so a failure here is logged before the log is
				// closed.
				new DecouplerManager(parent);
			}
			catch (Exception exc)
			{
				if (started)
					log.logException(exc);
				if (log!=null)
					log.close();
				// The caller still sees the failure, even though the log is already closed.
				throw exc;
			}

			// check license
			try 
			{
				// create it
				new LicenseServer(Tools.checkCompletePath(Config.get().getValue("License", "license.xml")));
				// check everything
				LicenseServer.get().checkLicensePath("core");
			} 
				// on exceptions, make a Messagebox, log it and exit
			catch (Exception exc) 
			{
				// The license check runs only after the logger is global. On failure it logs,
				// shows the message, closes the log, asks the application to exit and still
				// rethrows.
				log.logException(exc);
				MessageBox.Show(exc.Message, "Licensing Error");
				log.close();
				Application.Exit();
				throw exc;
			}

			log.log(Logger.INFO, getVersion()+" started successfully.");
		}

		/// <summary>
		/// Errors, including a missing program, are logged at INFO and swallowed. If the failure
		/// comes before the manager is built, execman keeps its previous value, which is what
		/// debug() checks to tell whether a run started.
		/// </summary>
		public void runProgram(bool withdebug) 
		{
			if (txtBox!=null)
				txtBox.Clear();

			try
			{
				if (null==prog)
					throw new Exception("Parse a program first, please.");

				if (!withdebug)
					log.log(Logger.INFO, "Starting program "+prog.getName());
				else
					log.log(Logger.INFO, "Debugging program "+prog.getName());

				if (parentForm!=null)
					parentForm.Text="running "+prog.getName();

				execman=new ExecManager(log, prog);
				// The pause mode is set before runProgram is called, so a debug run begins paused.
				if (withdebug)
					execman.changeExecutionMode(Executor.Mode.paused);
				execman.runProgram();
			}
			catch(Exception exc)
			{
				log.log(Logger.INFO, "Exception:"+exc.Message);
				log.log(Logger.INFO, "Stack:"+exc.StackTrace);
			}
		}

		/// <summary>
		/// Called only from pollCompletion once the manager reports done; it restores the title
		/// that runProgram replaced.
		/// </summary>
		private void completeProgram() 
		{
			execman=null;
			log.log(Logger.INFO, "Program terminated normally. "+prog.getName());
			if (parentForm!=null)
				parentForm.Text=getApplicationName()+" "+getVersion();
		}

		/// <summary>
		/// Blocks the caller until pollCompletion reports done. It sleeps 50 ms and pumps window
		/// messages between polls, so a form on this thread keeps responding.
		/// </summary>
		public void pollCompetionWait() 
		{
			while (!pollCompletion()) 
			{
				Thread.Sleep(50);
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Also returns true when nothing was started. The first true after a run clears execman
		/// through completeProgram, so later calls return true at once.
		/// </summary>
		public bool pollCompletion() 
		{
			if (execman==null)
				return true;
			if (execman.pollComplete()) 
			{
				completeProgram();
				return true;
			}
			return false;
		}

		public bool isRunning() 
		{
			if (execman==null)
				return false;
			return execman.isRunning();
		}

		private void launchDebugger() 
		{
			Debugger dbg=new Debugger(execman, true);
			new FormWrapper(dbg, "Olcus.net Debugger").Show();
		}

		private void launchDebuggerDock(DockPanel dp) 
		{
			Debugger dbg=new Debugger(execman, true);
			new DockFormWrapper(dbg, "Olcus.net Debugger").Show(dp, DockState.Document);
		}
			
		/// <summary>
		/// Each parse starts from scratch: the previous program and manager are destroyed, and a
		/// failure while doing so is logged rather than stopping the new parse. The "unsafe" config
		/// value switches the parser to unsafe mode when it reads "true" in any letter case.
		/// </summary>
		public Parser parseInit() 
		{
			Parser pars=null;
			if (txtBox!=null)
				txtBox.Clear();

			try
			{
				destroyProgram();
			}
			catch (Exception exc)
			{
				log.logException(exc);
			}

			pars=null;
			pars=new Parser(log);

			if ("true".Equals(Config.get().getValue("unsafe", "false").ToLower()))
				pars.setUnsafe();

			return pars;
		}

		/// <summary>
		/// Parse errors are only logged. Since parseInit already cleared prog, a failed parse
		/// leaves prog null, and runProgram then refuses to start.
		/// </summary>
		public void parse(string fname)
		{
			Parser pars=parseInit();
			try
			{
				log.log(Logger.INFO, "Parsing ...");
				prog=pars.parseFile(fname);
				log.log(Logger.INFO, "...done:"+prog.getName());
			}
			catch(Exception exc)
			{
				log.log(Logger.INFO, "Exception:"+exc.Message);
			}
		}

		/// <summary>
		/// Unlike the file variant, exceptions here reach the caller. The parser's own program is
		/// named "mainsource" and becomes prog before finalizeProg runs.
		/// </summary>
		public void parse(StreamReader sr)
		{
			Parser pars=parseInit();
			pars.prog.setName("mainsource");
			log.log(Logger.INFO, "Parsing ...");
			pars.parseStream(sr);
			prog=pars.prog;
			pars.finalizeProg();
			log.log(Logger.INFO, "...done:"+prog.getName());
		}

		public void debug()
		{
			debug(null);
		}

		/// <summary>
		/// If nothing runs yet, a paused debug run is started first. The debugger opens only if
		/// that produced a manager: in a floating window when dp is null, otherwise as a document
		/// tab of dp.
		/// </summary>
		public void debug(DockPanel dp)
		{
			if (execman==null)
				runProgram(true);
			if (execman!=null) 
			{
				if (dp==null)
					launchDebugger();
				else
					launchDebuggerDock(dp);
			}
		}
		
		/// <summary>
		/// Kills the executors but keeps execman; pollCompletion clears it once the manager reports
		/// completion.
		/// </summary>
		public void stop()
		{
			if (execman!=null)
				execman.killAll();
		}

		public void destroyProgram() 
		{
			// Both are cleared, so neither a failed parse nor debug() goes on with the old ones.
			if (execman!=null)
			{
				execman.killAll();
				execman=null;
			}

			if (prog!=null)
				prog.destroy();
			prog=null;
		}

		/// <summary>
		/// Any failure during teardown is logged and the log closed. A failure in that logging is
		/// swallowed, so destroy never throws.
		/// </summary>
		public void destroy() 
		{
			try
			{
				destroyProgram();
				if (log!=null)
					log.log(Logger.INFO, "Olcus.Net terminated normally.");

				if (log!=null)
					log.close();
			}
			catch (Exception exc)
			{
				try
				{
					if (log!=null)
						log.logException(exc);
					if (log!=null)
						log.close();
				}
				catch (Exception) {}
			}
		}

		/// <summary>
		/// Takes the title from the entry assembly's AssemblyTitleAttribute and caches it after the
		/// first success. The last matching attribute wins; without one the result is null and the
		/// search repeats on each call.
		/// </summary>
		public string getApplicationName()
		{
			if (null==appname)
			{
				Object[] att=Assembly.GetEntryAssembly().GetCustomAttributes(true);
				foreach(Object o in att)
				{
					if (o.GetType()==typeof(AssemblyTitleAttribute))
						appname=(o as AssemblyTitleAttribute).Title;
				}
			}
			return appname;
		}

		/// <summary>
		/// Does nothing until setDockPanel has supplied a panel.
		/// </summary>
		public void showDockable(DockContent dock)
		{
			if (null!=globalDockPanel)
				dock.Show(globalDockPanel, DockState.Document);
		}

		public void setDockPanel(DockPanel panel) 
		{
			globalDockPanel=panel;
		}

		public License getLicenseServer() 
		{
			return LicenseServer.get();
		}
		
	}
}

/*
 * Runs one parsed program's command list on a dedicated thread, started by execute only after the
 * program passes its safety check. mainLoop fetches the command at instructionPointer, checks
 * breakpoints and executes it. On failure it diverts to the program's error handler or stops;
 * otherwise it applies the current stepping mode and advances. Other threads steer it only through
 * the volatile mode and stop flags, via changeExecutionMode and stop. setExecManager has to be
 * called before execute, because the loop consults the manager for breakpoints, for logging and
 * for its own removal when the thread ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.Variables.Planners;

namespace bridenex.olcus.core.executer
{
	public class Executor
	{
		/// <summary>
		/// this enum describes all possibilities one execution object can run.
		/// </summary>
		public enum Mode 
		{
			none=0,
			normal=1,// normal execution (to the end, full speed)
			paused=2,// pause the execution on the next command
			onestep=3,// execute one command, then switch to pause mode
			stepline=4// execute one line (as often as needed) then switch to pause mode
		};

		private Program prog=null;

		/// <summary>
		/// Volatile because debugger threads write this field while the loop reads it; pauses are
		/// polling waits on it.
		/// </summary>
		private volatile Mode executorMode=Mode.normal;
		private DateTime startTime;
		/// <summary>
		/// Source line at which the last pause ended; stepline mode compares against it.
		/// </summary>
		private int lineBuf=-1;

		/// <summary>
		/// Holds one variable per entry of the program's tempVarsPlan, indexed by each PlanTemp's
		/// place.
		/// </summary>
		private List<OVariable> tempVars=null;
		/// <summary>
		/// Stack of local scopes; the last entry is the current one.
		/// </summary>
		private List<SubLocalSpace> localStack=null;
		private Exception lastError=null;
		private ExecManager execManager=null;
		private Thread myThread=null;

		private Dictionary<string, object> localInternal=null;

		private string exName=null;
		/// <summary>
		/// Index into prog.getCode() of the command about to run.
		/// </summary>
		private int instructionPointer=-1;
		private volatile bool stopped=false;
		private Command cmd=null;
		private Context localContext=null;

		public Executor(Program prog, string name) 
		{
			exName=name;
			this.prog=prog;
			localStack=new List<SubLocalSpace>();
			localInternal=new Dictionary<string, object>();
			initializeTempVars();
		}

		public OVariable getTempVar(PlanTemp pln) 
		{
			return tempVars[pln.getPlace()];
		}

		/// <summary>
		/// Replaces the whole list, so every temp variable is recreated from its plan and earlier
		/// values are dropped.
		/// </summary>
		public void initializeTempVars() 
		{
			tempVars=new List<OVariable>();
			foreach (Plan pln in prog.tempVarsPlan)
				tempVars.Add(OVariable.createByPlan(pln));
		}

		public void execute(int startat)
		{
			if (!prog.isSafe())
				throw new Exception("Program has not been successfully compiled. Please check for uninterpretable code or errors.");
			instructionPointer=startat;
			startTime=DateTime.Now;
			myThread=new Thread(mainLoop);
			myThread.Name="Executor:"+exName;
			myThread.Start();
		}

		public void execute()
		{
			execute(0);
		}

		public void mainLoop() 
		{
			try 
			{
				while (!stopped) 
				{
					cmd=prog.getCode()[instructionPointer];
					checkBreakPoints();
					// execute instruction
					try 
					{
						cmd.execute(this);
					} 
					catch (Exception e) 
					{
						// save Exception
						lastError=e;
						// check if there is a handler
						if (prog.onException==-1) 
						{
							// stop execution and propagate exception
							stopped=true;
							// Failures from reflective calls are unwrapped so that the logged
							// message names the real cause.
							if (e.GetType().Equals(typeof(System.Reflection.TargetInvocationException)))
								e=e.InnerException;
							execManager.log.logException(new OlcusRuntimeException(exName, cmd.lineno, e.Message, e));
							break;
						} 
						else 
						{
							// continue executing from start of error handler
							instructionPointer=prog.onException;
						}
					}
					// handleExecMode runs after every command, so a pause takes effect between
					// commands, never in the middle of one.
					handleExecMode();
					// go to next instruction
					instructionPointer++;

					// is it out of range?
					if (!stopped && (instructionPointer<0 || instructionPointer>=prog.getCode().Count))
						throw new Exception(exName+":Instruction pointer out of Range.");
				}
			}
			catch (Exception e) 
			{
				// This runs on the executor's own thread, where a rethrow would end the process:
				// the error is logged instead.
				execManager.log.logException(e);
			} 
			finally 
			{
				// remove execution from exec manager
				execManager.removeExecutor(this);
				Debug.WriteLine(myThread.Name+" ended.");
			}
		}

		/// <summary>
		/// Blocks in 50 ms steps while paused, and stop() also releases it. After resuming it
		/// records the current line, so a following stepline runs the rest of that line.
		/// </summary>
		public void checkPause() 
		{
			if (executorMode==Mode.paused) 
			{
				while (executorMode==Mode.paused && !stopped)
					Thread.Sleep(50);
				lineBuf=cmd.lineno;
			}
		}

		public void handleExecMode() 
		{
			if (executorMode==Mode.stepline) 
				if (lineBuf!=cmd.lineno)
					executorMode=Mode.paused;

			checkPause();

			// another mode switch that could have been activated after pausing
			if (executorMode==Mode.onestep) 
				executorMode=Mode.paused;
		}

		public void checkBreakPoints() 
		{
			// On a breakpoint the executor pauses before the command executes, unlike the stepping
			// modes, which pause after it.
			if (execManager.checkBreakpoint(cmd))
			{
				executorMode=Mode.paused;
				checkPause();
			}
		}

		public void changeExecutionMode(Mode newMode) 
		{
			executorMode=newMode;
		}

		public Mode getExecutionMode()
		{
			return executorMode;
		}
		public void stop()
		{
			stopped=true;
		}

		public bool isRunning() 
		{
			return !stopped;
		}

		/// <summary>
		/// A jump to index 5 stores 4, so the loop runs command 5 next.
		/// </summary>
		public void setInstructionPoint(int setTo) 
		{
			instructionPointer=setTo-1; // incremented at the cycle's end
		}

		public Context getContext() 
		{
			// Created lazily, once per executor.
			if (localContext==null)
				localContext=new Context(this);
			return localContext;
		}

		public SubLocalSpace createLocalEnviroment()
		{
			SubLocalSpace ret=new SubLocalSpace(this);
			localStack.Add(ret);
			return ret;
		}

		public void removeLastLocalEnviroment()
		{
			if (localStack.Count<1)
				throw new Exception("Enviroment Stack underflow!");
			localStack.RemoveAt(localStack.Count - 1);
		}

		public SubLocalSpace getCurrentLocalEnviroment()
		{
			SubLocalSpace ret=null;
			// Returns null when no scope exists; getLocalVariables returns an empty list in that
			// case instead.
			if (localStack.Count>0)
				ret=localStack[localStack.Count-1];
			return ret;
		}

		public Program getProg()
		{
			return prog;
		}

		public void setExecManager(ExecManager exeMan) 
		{
			execManager=exeMan;
		}

		public ExecManager getExecManager() 
		{
			return execManager;
		}

		public object getLocalInternal(string name) 
		{
			if (!localInternal.ContainsKey(name))
				throw new Exception("Local internal Variable "+name+" could not be found.");
			return localInternal[name];
		}

		public bool existsLocalInternal(string name) 
		{
			return localInternal.ContainsKey(name);
		}

		public void setLocalInternal(string name, object val) 
		{
			// Adds a new name or overwrites an existing one.
			if (localInternal.ContainsKey(name))
				localInternal[name]=val;
			else
				localInternal.Add(name, val);
		}

		public string getLastException() 
		{
			if (lastError==null)
				return null;
			return lastError.Message;
		}

		#region Reporting interface

		public string getName() {
			return exName;
		}

		public int getInstructionPointer() 
		{
			return instructionPointer;
		}

		public List<OVariable> getTemporalVariables() 
		{
			return tempVars;
		}

		public List<OVariable> getLocalVariables() 
		{
			if (localStack.Count==0)
				return new List<OVariable>();
			return getCurrentLocalEnviroment().getLocalVarSpace();
		}

		public Dictionary<string, object> getLocalInternals() 
		{
			return localInternal;
		}

		public Command getCurrentCommand() 
		{
			return cmd;
		}

		public string getMode() 
		{
			// "ended" takes precedence over the mode, since a stopped executor may still hold
			// paused mode.
			if (stopped)
				return "ended";
			return executorMode.ToString();
		}

		public DateTime getElapsedTime() 
		{
			// The tick difference is wrapped in a DateTime, so it must be read as a span: 90
			// seconds reads as 00:01:30 on 1 January of year 1.
			return new DateTime(DateTime.Now.Ticks - startTime.Ticks);
		}

		public DateTime getStartTime() 
		{
			return startTime;
		}

		public Exception getLastExceptionObj()
		{
			return lastError;
		}
		#endregion	
	}
}

using System;
using System.Collections;
using System.Windows.Forms;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.parser;
using bridenex.olcus.plugins;
using bridenex.support;

namespace bridenex.olcus.core
{
    /// <summary>
    /// This is the reference launcher and startpoint for all interpretation activities.
    /// One ExecManager can have multiple executors.
    /// </summary>
    public class ExecManager
    {

        private DateTime startTime;
        /// <summary>
        /// holds the instruction-path-objects of all executors
        /// </summary>
        public ArrayList executors = null;

        /// <summary>
        /// The program object attched to this manager
        /// </summary>
        public Program prog = null;

        public Logger log = null;

        Executor.Mode executorMode = Executor.Mode.normal;

        bool running = false;

        ArrayList breakpoints = new ArrayList();

        /// <summary>
        /// Creates a new exec manager instance for the program.
        /// Only one execmanager per prog instance is possible.
        /// </summary>
        public ExecManager(Logger log, Program prg) {
            // setProgram runs first and throws when the program already has a manager, so a
            // rejected program is never bound to this one.
            setProgram(prg);
            executors = new ArrayList();
            if (log == null)
                this.log = new Logger();
            else
                this.log = log;
        }

        /// <summary>
        /// Exchanges the attached program with this one.
        /// If you want to run multiple programs side by side you will need multiple exec
        /// managers and executors.
        /// Note that one program can only run once in parallel.
        /// </summary>
        /// <param name="prg"></param>
        public void setProgram(Program prg) {
            if (prg.getExecManager()!=null) {
                throw new Exception("Sorry, this Program is already being executed by another Exec Manager. If you want to run Two programs simultaniously "
                    +"you will need to clone the Program object.");
            }
            prg.setExecManager(this);
            prog = prg;
        }

        /// <summary>
        /// creates and attaches an executor for one instruction path in the program.
        /// </summary>
        /// <returns></returns>
        public Executor createExecutor(String name) {
            // Every executor takes the manager's current mode, so one created after a mode change
            // does not fall back to normal. The mode is taken under the list's lock, so a change
            // made meanwhile reaches it through the list.
            Executor ex = new Executor(prog, name);
            ex.setExecManager(this);
            // The executor list is shared with executor threads, so every access to it is locked.
            lock(executors) {
                ex.changeExecutionMode(executorMode);
                executors.Add(ex);
            }
            return ex;
        }

        public void removeExecutor(Executor exec) {
            lock (executors)
                executors.Remove(exec);
        }

        /// <summary>
        /// Starts the program. This will initialize any variables etc. and then create an initial executor for the begin
        /// of the program
        /// </summary>
        public void runProgram() {

            //Instantiate script objects
            prog.preExecutionInit();

            //Start main execution
            Executor exec = createExecutor("MainExec");
            // Start time is taken just before the main executor runs; getElapsedTime measures from
            // here.
            startTime = DateTime.Now;
            running = true;
            // The main executor starts after all script objects exist, because preExecutionInit
            // has created them.
            exec.execute();
        }

        /// <summary>
        /// return the number of executors that are currently running
        /// </summary>
        /// <returns>number of running executors</returns>
        public int getNumOfExecutors() {
            int i = 0;
            lock (executors)
                i = executors.Count;
            return i;
        }

        /// <summary>Checks, if all the executors of this execmanager have completed their work or not.
        /// When the last program-executer has run, the programs postexecution method is invoked and returns true.
        /// If executors ever run simultaniously depends on implementation of the jump- and lanes commands, so judge yourself.
        /// </summary>
        /// <returns>true if last executor has terminated</returns>
        public bool pollComplete() {
            // Completion means only that the executor list is empty, so each executor must remove
            // itself when it ends.
            if (getNumOfExecutors() > 0)
                return false;
            else {
                running = false;
                prog.postExecution();
                //Hibernate if possible
                prog.setExecManager(null);
                return true;
            }
        }

        /// <summary>
        /// Signals the stop property to all executors.
        /// Since the executor might be running at a time when running is being changed to true, stop
        /// forwarding can not take place synchronously.
        /// </summary>
        public void signalKill() {
            running = false;
                ArrayList ex;
            lock (executors)
                ex = (ArrayList)executors.Clone();

            foreach(Executor exec in ex) 
                exec.stop();
        }

        /// <summary>
        /// Tries to stop all executors and waits until they have stopped.
        /// An Exec manager can not be reused, but the underlying program can if it runs on another
        /// exec manager.
        /// </summary>
        public void killAll() {
            signalKill();
            
            // Waits in 100 ms steps and keeps the Windows Forms message loop running so the UI
            // stays responsive and executors that need the UI thread can finish.
            while(!pollComplete()) {
                
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
                
            }
        }

        /// <summary>
        /// The mode is stored for later executors and pushed to existing ones under the lock.
        /// </summary>
        public void changeExecutionMode(Executor.Mode mode) {
            executorMode = mode;
            lock (executors) {                
                foreach (Executor exec in executors) {
                    exec.changeExecutionMode(mode);
                }
            }

        }

        public DateTime getElapsedTime() {
            // The elapsed time is packed into a DateTime counted from year 1, e.g. 90 seconds
            // reads as 00:01:30 on day 1.
            return new DateTime(DateTime.Now.Ticks - startTime.Ticks);
        }

        public DateTime getStartTime() {
            return startTime;
        }

        /// <summary>
        /// returns true when this manager is in running status. It can not be run more em once at a time.
        /// Note that an exec manager should only run for one execution pass. After that it is completly finished.
        /// It can been left whereever it is stopped.
        /// </summary>
        /// <returns></returns>
        public bool isRunning() {
            return running;
        }

        #region breakpoints

        public void createBreakPointForLine(string strName, int lineno) {
            // Breakpoints made here use type 1 and -1 for the unused last field; removeBreakPoint
            // looks them up with the same -1.
            Breakpoint b = new Breakpoint(Breakpoint.byLine, strName, lineno, -1);
            lock (breakpoints)
                breakpoints.Add(b);
        }

        public void removeBreakPoint(Breakpoint bp) {
            lock (breakpoints) 
                breakpoints.Remove(bp);
        }

        public void removeBreakPoint(string strName, int lineNo) {
            Breakpoint foundBp = null;
            lock (breakpoints) {
                foreach (Breakpoint b in breakpoints)
                    if (b.hasThisLine(strName, lineNo, -1)) {
                        foundBp = b;
                        break;
                    }
                // When nothing matched, foundBp stays null and Remove(null) leaves the list
                // unchanged.
                breakpoints.Remove(foundBp);
            }
        }

        public bool checkBreakpoint(Command cmd) {
            // Without breakpoints no check or lock is done, keeping the per-command cost low.
            if (breakpoints.Count == 0)
                return false;
            lock (breakpoints)
            {
                foreach (Breakpoint b in breakpoints)
                    if (b.isRelevant(cmd)) {
                        lock (breakpoints)
                            return true;
                    }
            }
            return false;
        }


        #endregion

        public void displayBreakpoints(ListView lvi) {
            lock (breakpoints)
            {
                // The list view is cleared and refilled while the lock is held, so it shows one
                // consistent set.
                lvi.Items.Clear();
                foreach (Breakpoint bp in breakpoints)
                    lvi.Items.Add(bp.toListViewItem());
            }

        }


    }

}

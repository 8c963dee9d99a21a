using System;
using bridenex.olcus.core.executer;

namespace bridenex.olcus.core
{
	/// <summary>
	/// Execution context giving access to the program and the local internals of an executor.
	/// </summary>
	public class Context
	{

		public Program program = null;
		public Executor executor = null;

		public Context(Executor exec) {
			executor = exec;
			// The program is taken from the executor once; the context keeps it after that.
			program = exec.getProg();
		}

		public Object getLocalInternal(String name) {
			return executor.getLocalInternal(name);
		}

		public bool existsLocalInternal(String name) {
			return executor.existsLocalInternal(name);
		}

		public void setLocalInternal(String name, Object obj) {
			executor.setLocalInternal(name, obj);
		}

        /// <summary>
        /// Gives plugins a context outside a real run; the executor is not registered with any
        /// ExecManager.
        /// </summary>
        public static Context createDummyContext(Program prog) {
            return new Context(new Executor(prog, "dummyexecutor"));
        }
	}
}

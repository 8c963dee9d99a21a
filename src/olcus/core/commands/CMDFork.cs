/*
 * Forks script execution. A new executor named "frk" plus the current executor's name gets a
 * prepared local space, the destination variable reads 1 there and 0 in the caller, and the new
 * executor starts at the next instruction.
 */
using System.Collections.Generic;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.commands
{
	/// <summary>
	/// Description of CMDFork.
	/// </summary>
	public class CMDFork:Command
	{
		Plan dest=null;
		
		public CMDFork(Plan destination)
		{
			this.dest=destination;
			name="fork";
		}
		
		public override void execute (Executor exec)
		{
			Executor forkExec=prog.getExecManager().createExecutor("frk"+exec.getName());
			SubLocalSpace forkSpace=CMDGosub.prepEnviroment(forkExec,1,new List<OVariable>());
			
			OInteger forkVar=(OInteger)dest.retrieveVariable(forkExec);
			forkVar.set(1);
			OInteger descVar=(OInteger)dest.retrieveVariable(exec);
			descVar.set(0);
			forkExec.execute(exec.getInstructionPointer()+1);
		}
	}
}

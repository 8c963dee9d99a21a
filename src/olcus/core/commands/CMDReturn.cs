/*
 * Runs a return command. A non-void value is copied into the current local environment's return
 * variable. Then the executor jumps to the saved return pointer and drops that environment, and it
 * stops when no environment is left.
 */
using System;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.commands
{
    public class CMDReturn : Command
    {
        Plan retval = null;

        public CMDReturn(Plan retval)
        {
            this.retval = retval;
            name = "return";
        }
        #region Command Members

        public void initialize()
        {

        }

        public override void execute(Executor exec)
        {
            SubLocalSpace local = exec.getCurrentLocalEnviroment();
            OVariable var = retval.retrieveVariable(exec);
            if (!var.isVoid())
            {
                // A non-void value with no return variable throws, e.g. when the current context
                // declares no return variable.
                if (null == local.getReturnVar())
                    throw new Exception("No parameters are allowed for Return in this context.");

                OVariable target = local.getReturnVar().retrieveVariable(exec);
                // A void target discards the value without error.
                if (!target.isVoid())
                {
                    target.set(var);

                }
            }
            // The return pointer is read before the environment is removed, because it belongs to
            // the environment being dropped.
            exec.setInstructionPoint(local.getReturnPointer());
            exec.removeLastLocalEnviroment();
            if (exec.getCurrentLocalEnviroment() == null)
                exec.stop();

        }

        #endregion
    }
}

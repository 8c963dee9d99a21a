/*
 * When executed, this script command writes the executor's last exception text into the string
 * variable that its destination plan resolves to.
 */
using bridenex.olcus.core.executer;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables;
using bridenex.olcus.core.Variables.Planners;

namespace bridenex.olcus.core.commands
{
    public class CMDLastError : Command
    {
        private Plan dest = null;

        public CMDLastError(Plan destination)
        {
            dest = destination;
            name = "lastexception";
        }


        public override void execute(Executor exec)
        {
            // The cast throws if the plan resolves to a variable that is not an OString.
            OString dstl = (OString)dest.retrieveVariable(exec);
            dstl.set(exec.getLastException());
        }

    }
}

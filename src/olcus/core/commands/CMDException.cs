/*
 * Script command that evaluates its message plan, converts the value to a string through
 * OString.set, and throws it as an Exception.
 */
using System;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables; 
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables.Planners;


namespace bridenex.olcus.core.commands
{
    public class CMDException:Command
    {
        private Plan msg = null;

        public CMDException(Plan msg)
        {
            this.msg = msg;
            name = "exception";
        }

        public override void execute(Executor exec)
        {
            OString sMsg = new OString();
            sMsg.set(msg.retrieveVariable(exec));
            throw new Exception(sMsg.get());
        }
      
    }
}

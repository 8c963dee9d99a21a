/*
 * Evaluates its condition plan, converts the result to an OBoolean and, when that is false, moves
 * the executor to the stored jump target; when it is true, execution continues in order. The
 * target starts at -1 and is filled in later through setGoto.
 */
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.commands
{
    public class CMDIf : Command
    {
        /// <summary>
        /// -1 marks an unset target, which is what isGotoSet tests.
        /// </summary>
        private int instPointer = -1;
        private Plan decider = null;

        public CMDIf(Plan decider)
        {
            name = "if";
            this.decider = decider;
        }

        public bool isGotoSet()
        {
            return instPointer != -1;
        }
        
        public void setGoto(int instPointer)
        {
            this.instPointer = instPointer;
        }

        public override void execute(Executor exec)
        {
            OBoolean c = new OBoolean();
            c.set(decider.retrieveVariable(exec));
            if (!c.get()) exec.setInstructionPoint(instPointer);
        }

        public override string getDesc(Executor exec)
        {
            return "if (else >#" + instPointer + ")";
        }
    }
}

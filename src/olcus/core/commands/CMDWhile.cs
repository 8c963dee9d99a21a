/*
 * Loop head command: it evaluates its condition plan, converts the result to an OBoolean and jumps
 * to gotoWhenFalse when that is false. It also carries a position supplied at construction,
 * returned by getWendJmpTo. The false target starts at -1 and is set later through setGoto.
 */
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.commands
{
    public class CMDWhile : Command
    {
        /// <summary>
        /// -1 means not yet set, which is what isGotoSet tests.
        /// </summary>
        private int gotoWhenFalse = -1;
        /// <summary>
        /// Stored only; this class never jumps to it, but hands it out through getWendJmpTo.
        /// </summary>
        public int wendJmpToPos = -1;
        private Plan decider = null;

        public CMDWhile(int wendJmpTo, Plan decider)
        {
            this.decider = decider;
            name = "while";
            wendJmpToPos = wendJmpTo;
        }

        public bool isGotoSet()
        {
            return gotoWhenFalse != -1;
        }

        public void setGoto(int instPointer)
        {
            this.gotoWhenFalse = instPointer;
        }

        public int getWendJmpTo()
        {
            return wendJmpToPos;
        }

        public override void execute(Executor exec)
        {
            OBoolean d = new OBoolean();
            d.set(decider.retrieveVariable(exec));
            // A true result does nothing, so execution continues with the loop body.
            if (!d.get()) exec.setInstructionPoint(gotoWhenFalse);
        }

        public override string getDesc(Executor exec)
        {
            return "while (" + decider.getAsString(exec) + ") ->#" + gotoWhenFalse;
        }
    }
}

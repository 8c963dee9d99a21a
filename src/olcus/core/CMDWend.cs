using bridenex.olcus.core.commands;

namespace bridenex.olcus.core
{
    /// <summary>
    /// Closing command of a while loop; jumps back to the loop head so the condition can be
    /// evaluated again.
    /// </summary>
    public class CMDWend : Command
    {
        private int instPointer = -1;

        public CMDWend()
        {
            name = "wend";
        }

        
        /// <summary>
        /// checks the destination for the goto
        /// </summary>
        /// <returns>true when the destination has not been set yet</returns>
        public bool isGotoSet()
        { return (instPointer == -1); }

        /// <summary>
        /// sets the call back to the *WHILE*, where we
        /// can decide if we want to loop again or not
        /// </summary>
        /// <param name="instPointer">the instruction pointer to go to</param>
        public void setGoto(int instPointer)
        { this.instPointer = instPointer; }

        public override void execute(bridenex.olcus.core.executer.Executor exec)
        {
            // Must be given a target through setGoto before it runs, otherwise the jump goes to
            // -1.
            exec.setInstructionPoint(instPointer);
        }

        public override string getDesc(bridenex.olcus.core.executer.Executor exec)
        {
            return "wend -> #" + instPointer;
        }
    }
}

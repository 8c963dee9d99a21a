/*
 * Pairs a label command with its instruction pointer index, exposing the label's name and that
 * position for jumps.
 */
using bridenex.olcus.core.commands;

namespace bridenex.olcus.core
{
    public class Label
    {
        private CMDLabel cmd = null;
        private int ipoint = -1;

        public Label(CMDLabel cm, int ipointer)
        {
            this.cmd = cm;
            this.ipoint = ipointer;            
        }

        public string getName()
        {
            return cmd.getlblName();
        }

        public int getInstructionPointerIndex()
        {
            return ipoint;
        }


    }
}

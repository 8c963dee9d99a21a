/*
 * Else command that, when executed, moves the executor's instruction pointer to a stored jump
 * target; -1 means the target has not been set yet.
 */
using bridenex.olcus.core.executer;

namespace bridenex.olcus.core.commands
{
	/// <summary>
	/// Represents an else command
	/// </summary>
	public class CMDElse: Command
	{

        private int instPointer = -1;

		/// <summary>
		/// Standard Constructor
		/// </summary>
		public CMDElse() {
			name = "else";
        }

        public bool isGotoSet() {
            return instPointer != -1;
        }

        public void setGoto(int instPointer) {
            this.instPointer = instPointer;
        }


		public override void execute(Executor exec) {
            exec.setInstructionPoint(instPointer);
        }
	}
}

/*
 * End command: executing it stops the executor that runs it.
 */
using bridenex.olcus.core.executer;


namespace bridenex.olcus.core.commands
{
    /// <summary>
    /// Represents an end command
    /// </summary>
    public class CMDEnd : Command
    {
        public CMDEnd()
        {
            name = "end";
        }


        public override void execute(Executor exec)
        {
            exec.stop();
        }
    }
}

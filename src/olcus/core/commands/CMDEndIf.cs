/*
 * Command named "endif" whose execute is empty and changes no executor state.
 */
namespace bridenex.olcus.core.commands
{
    public class CMDEndIf : Command
    {
        public CMDEndIf()
        {
            name = "endif";
        }

        public override void execute(bridenex.olcus.core.executer.Executor exec)
        {
        }
    }
}

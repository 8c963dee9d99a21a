/*
 * Base class for every program command. Subclasses implement execute against an Executor. The
 * public fields record the owning program and the command's source location: line text, fragment,
 * stream name, line number and code position. Breakpoint.isRelevant compares lineno, mycodepos and
 * strName with these fields. getDesc falls back to ToString, which yields only the command name
 * unless a subclass overrides it.
 */
using System;
using System.Linq;
using System.Text;

namespace bridenex.olcus.core.commands
{
    /// <summary>
    /// abstract command of a program
    /// </summary>
    public abstract class Command
    {
        public abstract void execute(bridenex.olcus.core.executer.Executor exec);

        public Program prog = null;
        public String line = null;
        public String fragment = null;
        public String strName = null;
        /// <summary>
        /// -1 means the value has not been set yet; setLine and setcodepos fill these in.
        /// </summary>
        public int lineno = -1;
        public int mycodepos = -1;
        public String name = "";

        public Command()
        {
        }

        public void setProgram(Program parent)
        {
            prog = parent;
        }

        public void setLine(int lineNo, String line, String fragment, String name)
        {
            this.line = line;
            this.lineno = lineNo;
            this.strName = name;
            this.fragment = fragment;
        }

        public void setcodepos(int codepos)
        {
            mycodepos = codepos;
        }

        public int getcodepos()
        {
            return mycodepos;
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(name);
            return sb.ToString();
        }

        /// <summary>
        /// Virtual so subclasses can build an executor-dependent description, as CMDWend does with
        /// its jump target.
        /// </summary>
        public virtual String getDesc(bridenex.olcus.core.executer.Executor exec)
        {
            return ToString();
        }
    }
}

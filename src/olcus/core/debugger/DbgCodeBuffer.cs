using System.Collections;
using System.Collections.Generic;
using bridenex.olcus.core.commands;
using bridenex.olcus.core;
using bridenex.olcus.core.executer;
namespace bridenex.olcus.core.debugger
{
    /// <summary>
    /// Provides an easy interface to the code manager to read it. The code buffer converts
    /// the plain text code into streams, so that the GUI can switch streams much easier
    /// (than it would if we used lines).
    /// </summary>
    public class DbgCodeBuffer
    {

        //containing compiled streams to view
        private Hashtable streams = null;
        //line to stream wrapper
        private ArrayList globlines = null;
        //compiled commands of the program
        private List<Command> code = null;
        //the existing program
        private Program prog = null;

        public DbgCodeBuffer(Program prog)
        {
            this.prog = prog;
            this.refreshGlobLines();
        }

        /// <summary>
        /// Rebuilds every table from the program's current code. There is one row per distinct
        /// stream and line pair, in order of first appearance. Several commands compiled from the
        /// same source line share one row, and the breakpoint marker comes from the first of them.
        /// Rows handed out earlier are replaced, not updated.
        /// </summary>
        public void refreshGlobLines()
        {
            streams = new Hashtable();
            globlines = new ArrayList();
            code = prog.getCode();
            foreach (Command cmd in code)
            {
                if (!(streams.ContainsKey(cmd.strName)))
                {
                    streams.Add(cmd.strName, new DbgStream());
                }
                DbgStream ds = (DbgStream)streams[cmd.strName];
                if (!(ds.lines.ContainsKey(cmd.lineno)))
                {
                    System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem();
                    if (prog.execManager.checkBreakpoint(cmd))
                        lvi.Text = "B";
                    else
                        lvi.Text = " ";
                    // The row columns are the breakpoint marker, the stream name, the line number
                    // and the source text.
                    lvi.SubItems.Add(cmd.strName);
                    lvi.SubItems.Add("" + cmd.lineno);
                    lvi.SubItems.Add(cmd.line);

                    // ArrayList.Add returns the new row's index. The third distinct line is stored
                    // as 2, mapping stream and line to the global row.
                    int ns = globlines.Add(lvi);
                    ds.lines.Add(cmd.lineno, ns);
                }
            }
        }

        /// <summary>
        /// The command must come from the code read at the last refresh. An unknown stream or line
        /// makes the lookup fail with an exception.
        /// </summary>
        public int getGlobalLineNo(Command cmd)
        {
            DbgStream ds = (DbgStream)streams[cmd.strName];
            return (int)ds.lines[cmd.lineno];
        }

        /// <summary>
        /// Returns the current global line buffer.
        /// </summary>
        /// <returns>The list of source line items.</returns>
        public ArrayList getGlobalLines()
        {
            return globlines;
        }

        /// <summary>
        /// The table is filled only while the view is empty, so repeated calls do not duplicate
        /// rows.
        /// </summary>
        public void fillSourceTable(Executor exec, System.Windows.Forms.ListView lv)
        {
            if (lv.Items.Count == 0)
            {
                lv.SuspendLayout();
                lv.Columns.Clear();
                lv.Columns.Add("bp", 16, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Columns.Add("stream", 70, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Columns.Add("line", 32, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Columns.Add("code", 640, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Items.Clear();
                foreach (System.Windows.Forms.ListViewItem lvi in globlines)
                {
                    // Rows are copied because a ListViewItem can belong to only one ListView. This
                    // lets the buffer's rows be shown in several views. The copy is built anew:
                    // Mono draws no sub-items of a Clone().
                    System.Windows.Forms.ListViewItem src = new System.Windows.Forms.ListViewItem(new string[] { lvi.Text, lvi.SubItems[1].Text, lvi.SubItems[2].Text, lvi.SubItems[3].Text });
                    lv.Items.Add(src);
                }
                lv.ResumeLayout();
            }
        }

        /// <summary>
        /// Adds one row per compiled command. Tag keeps the command so a selected row can be mapped
        /// back to it. Refreshing the table requires clearing the view first.
        /// </summary>
        public void fillMicroCodeTable(Executor exec, System.Windows.Forms.ListView lv)
        {
            if (lv.Items.Count == 0)
            {
                lv.SuspendLayout();
                lv.Columns.Clear();
                lv.Columns.Add("pos", 32, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Columns.Add("name", 50, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Columns.Add("operators", 128, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Columns.Add("fragment", 640, System.Windows.Forms.HorizontalAlignment.Left);
                lv.Items.Clear();
                foreach (Command cmd in code)
                {
                    System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem();
                    lvi.Tag = cmd;
                    lvi.Text = "#" + cmd.getcodepos();
                    lvi.SubItems.Add(cmd.name);
                    lvi.SubItems.Add(cmd.getDesc(exec));
                    lvi.SubItems.Add(cmd.fragment);
                    lv.Items.Add(lvi);
                }
                lv.ResumeLayout();
            }
        }

    }
}

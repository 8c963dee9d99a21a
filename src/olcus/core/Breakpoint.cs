/*
 * Describes a breakpoint that matches commands either by source line number or by code position
 * within a named stream (strName). isRelevant checks one command against the breakpoint's own
 * kind, while hasThisLine compares all three coordinates at once. initializeListView sets up the
 * three WinForms ListView columns, and toListViewItem fills them in the same order.
 */
using System;

namespace bridenex.olcus.core
{
    public class Breakpoint
    {
        /// <summary>
        /// Kind codes for bType: byLine compares line numbers and byCode compares code positions.
        /// Any other value never matches in isRelevant and yields an empty ListViewItem.
        /// </summary>
        public const int byLine = 1;
        public const int byCode = 2;

        private int bType = 0;
        private String strName = null;
        private int lineNo = 0;
        private int codePos = 0;

        public Breakpoint(int typ,String strName, int lineno, int codepos)
        {
            bType = typ;
            this.strName = strName;
            this.codePos = codepos;
            this.lineNo = lineno;
        }

        /// <summary>
        /// A match needs both the number for this breakpoint's kind and the stream name to equal
        /// the command's. strName must not be null, or Equals throws. For example, a byLine
        /// breakpoint at 12 matches a command with lineno 12 whatever its mycodepos.
        /// </summary>
        public bool isRelevant(bridenex.olcus.core.commands.Command cmd)
        {
            if (bType == byLine)
            {
                if (lineNo == cmd.lineno)
                    if (strName.Equals(cmd.strName)) return true;
            }
            if (bType == byCode)
            {
                if (codePos == cmd.mycodepos)
                    if (strName.Equals(cmd.strName)) return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike isRelevant, this ignores bType and demands that code position, line number and
        /// name all be equal.
        /// </summary>
        public bool hasThisLine(String strName, int lineNo, int codePos)
        {
            if (this.codePos == codePos)
                if (this.lineNo == lineNo)
                    if (this.strName.Equals(strName)) return true;
            return false;
        }

        public static void initializeListView(System.Windows.Forms.ListView lv)
        {
            lv.Columns.Clear();
            lv.Columns.Add("Type", 32, System.Windows.Forms.HorizontalAlignment.Left);
            lv.Columns.Add("Stream", 64, System.Windows.Forms.HorizontalAlignment.Left);
            lv.Columns.Add("Line", 32, System.Windows.Forms.HorizontalAlignment.Left);
        }

        /// <summary>
        /// The subitems follow the column order from initializeListView. For code breakpoints, the
        /// "Line" column shows the code position.
        /// </summary>
        public System.Windows.Forms.ListViewItem toListViewItem()
        {
            System.Windows.Forms.ListViewItem lv = new System.Windows.Forms.ListViewItem();
            if(bType==byLine)
            {
                lv.Text="line";
                lv.SubItems.Add(strName);
                lv.SubItems.Add(""+lineNo);
            }
            if (bType == byCode)
            {
                lv.Text = "code";
                lv.SubItems.Add(strName);
                lv.SubItems.Add("" + codePos);
            }
            return lv;
        }
    }
}

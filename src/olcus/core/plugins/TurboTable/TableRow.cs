/*
 * Stores one table row as a growable list of cell strings plus a modified flag, which starts set
 * and which each setValue sets again.
 */
using System;
using System.Collections.Generic;

namespace bridenex.olcus.core.plugins.TurboTable
{
    public class TableRow
    {
        private List<String> cols = new List<string>();

        private bool changed = true;

        public void setValue(int index, string value)
        {
            // Pads with empty cells so the index exists, e.g. index 3 on two cells adds two.
            while (cols.Count < (index + 1))
            {
                cols.Add("");
            }

            cols[index] = value;
            changed = true;
        }

        public List<String> Cols
        {
            get { return cols; }
            set { cols = value; }
        }

        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }
    }
}

using System;

namespace bridenex.olcus.core
{
    /// <summary>
    /// Helper record used while searching operators in an expression.
    /// </summary>
    public class OpSearchHelp
    {
        public string op = " ";
        public int val = 0;
        /// <summary>
        /// The constructor sets only op, val, mode and useclass, so idx keeps its initial -1.
        /// </summary>
        public int idx = -1;
        public object mode = 0;
        public Type useclass = null;

        public OpSearchHelp(string op, int val, object mode, Type useclass)
        {
            this.op = op;
            this.val = val;
            this.mode = mode;
            this.useclass = useclass;
        }
    }
}

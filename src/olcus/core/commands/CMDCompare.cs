/*
 * Script command that evaluates a comparison or logical operation between two planned operands and
 * stores the outcome in a boolean destination variable.
 */
using System;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables;
using bridenex.olcus.core.Variables.Planners;


namespace bridenex.olcus.core.commands
{
    public class CMDCompare:Command
    {
        public enum Mode { none,equals,unequal,less,greater,lessorequal,greaterorequal,and,or,xor }
        private Mode mode=Mode.none;
        private Plan dest = null ;
        private Plan o1 = null;
        private Plan o2 = null;
        
        public CMDCompare(Plan destination, Plan o1, Plan o2,Mode mode)
        {
            dest = destination;

            this.o1 = o1;
            this.o2 = o2;
            this.mode = mode;
            name = "comp";
        }
        public override void execute(Executor exec)
        {
            // The destination must resolve to an OBoolean; any other variable makes this cast
            // throw.
            OBoolean odest = (OBoolean)dest.retrieveVariable(exec);
            OVariable var1=o1.retrieveVariable(exec);
            OVariable var2=o2.retrieveVariable(exec);
            // The first operand's type governs. When the types differ, a new instance of var1's
            // class is filled from var2, so an OString var1 makes var2 compare as a fresh OString,
            // and the original var2 stays untouched.
            if (!var2.GetType().Equals(var1.GetType())) // attempt a conversion
            {
                OVariable copy = var2;
                var2 = (OVariable)OVariable.instanceClass(var1.GetType());
                var2.set(copy);
            }

            switch (mode)
            {
                case Mode.equals: var1.oEquals(odest,var2); break;
                // Not-equal is computed as equals and then inverted in the destination.
                case Mode.unequal: var1.oEquals(odest, var2); odest.set(!odest.get()); break;
                case Mode.and: var1.and(odest,var2); break;
                case Mode.or: var1.or(odest,var2); break;
                case Mode.xor: var1.xor(odest,var2); break;
                case Mode.less: var1.isLess(odest,var2); break;
                case Mode.greater: var1.isGreater(odest,var2); break;
                case Mode.lessorequal: var1.isLessOrEqual(odest,var2); break;
                case Mode.greaterorequal: var1.isGreaterOrEqual(odest,var2); break;
                // Mode.none, the field's default, ends up here.
                default: throw new Exception("Invalid comp command mode " + mode);
            }

        }
        public override string getDesc(Executor exec)
        {
            // Produces text such as "flag = a < b", with "?" standing in for an unmatched mode.
            string smode="?";
            switch (mode)
            {
                case Mode.equals: smode = "=="; break;
                case Mode.unequal: smode = "<>"; break;
                case Mode.and: smode = "and"; break;
                case Mode.or: smode = "or"; break;
                case Mode.xor: smode = "xor"; break;
                case Mode.less: smode = "<"; break;
                case Mode.greater: smode = ">"; break;
                case Mode.lessorequal: smode = "<="; break;
                case Mode.greaterorequal: smode = ">="; break;
            }
            return this.dest.getAsString(exec) + " = " + o1.getAsString(exec) + " "+smode+" " + o2.getAsString(exec);
        }
      
    }
}

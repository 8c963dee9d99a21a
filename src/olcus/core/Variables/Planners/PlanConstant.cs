using bridenex.olcus.core.variables;
using bridenex.olcus.core.executer;
namespace bridenex.olcus.core.Variables.Planners
{
    /// <summary>
    /// Represents a constant value that is to be retrieved without calculation process.
    /// </summary>
    public class PlanConstant : Plan
    {
        protected bridenex.olcus.core.variables.OVariable varLink = null;

        /// <summary>
        /// The variable is registered in the program's constant table. The returned slot names the
        /// plan, so slot 3 gives "c3".
        /// </summary>
        public PlanConstant(Program prog, bridenex.olcus.core.variables.OVariable var)
        {
            this.prog = prog;
            varLink = var;
            // The plan's type is the runtime type of the given variable, not a declared type.
            typ = var.GetType();
            place = prog.registerConstVar(var);
            name = "c" + place;
        }

        /// <summary>
        /// Retrieves the constant variable contained in this plan.
        /// </summary>
        /// <param name="exec">The executer that requests the variable.</param>
        /// <returns>The constant variable.</returns>
        public override OVariable retrieveVariable(Executor exec)
        {
            // The same instance is returned on every call. A caller that modifies it changes the
            // value seen by every later retrieval.
            return varLink;
        }
        public override string getAsString(Executor exec)
        {
            return name + "(" + varLink.getValueAsString() + ")";
        }
    }
}

using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.Variables.Planners
{
    /// <summary>
    /// A dummy void place holder
    /// </summary>
    public class PlanVoid : Plan
    {
        /// <summary>
        /// Creates a new void instance
        /// </summary>
        public PlanVoid()
            : base()
        {
            // The name and type are fixed, so the placeholder reads as void in listings and type
            // checks.
            this.name = "void";
            this.typ = typeof(OVoid);
        }

        /// <summary>
        /// Returns the global void
        /// </summary>
        /// <returns></returns>
        public override OVariable retrieveVariable(bridenex.olcus.core.executer.Executor exec)
        {
            // The shared OVoid.getVoid() instance is returned, so nothing new is created for each
            // call.
            return OVoid.getVoid();
        }

        /// <summary>
        /// Returns void
        /// </summary>
        /// <param name="exec"></param>
        /// <returns></returns>
        public override string getAsString(bridenex.olcus.core.executer.Executor exec)
        {
            return "void";
        }

        /// <summary>
        /// Returns void
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "void";
        }

    }
}

using bridenex.olcus.core.variables;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.parser;
namespace bridenex.olcus.core.Variables.Planners
{
    /// <summary>
    /// Represents an element of an array that is retrieved by its index.
    /// </summary>
    public class PlanArray : Plan
    {
        private Plan arrayOrigin = null;
        private Plan arrayIndex = null;

        public PlanArray(Program prog, Plan orignated, Plan index)
        {
            // The declared type is always OString, because the real element is only known when the
            // plan is evaluated.
            typ = typeof(bridenex.olcus.core.variables.OString);
            arrayOrigin = orignated;
            arrayIndex = index;
            name = "a" + place;
        }

        public Plan getArrayOrigin()
        {
            return arrayOrigin;
        }
        public Plan getArrayIndex()
        {
            return arrayIndex;
        }

        /// <summary>
        /// Retrieves the array element addressed by the index plan.
        /// </summary>
        /// <param name="exec">The executer that requests the variable.</param>
        /// <returns>The variable in this position.</returns>
        public override OVariable retrieveVariable(Executor exec)
        {
            // The origin is evaluated before the index. The origin must yield an OArray, or the
            // cast throws InvalidCastException.
            OArray arr = (OArray)arrayOrigin.retrieveVariable(exec);
            // The index is requested as an OString, so array elements are always addressed by a
            // string key.
            OString istr = (OString)arrayIndex.retrieveVariable(exec, typeof(OString));
            string index = istr.get();
            OVariable ret = arr.get(index);
            return ret;
        }
        public override string getAsString(Executor exec)
        {
            return name;
        }
    }
}

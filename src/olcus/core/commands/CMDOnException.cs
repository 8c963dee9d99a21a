using System;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.executer;

namespace bridenex.olcus.core.commands
{
    /// <summary>
    /// Defines a command to tell the exec manager to where to continue
    /// in case of an error raised in the script
    /// </summary>
    public class CMDOnException : Command
    {
        /// <summary>
        /// The plan containing the label to jump to.
        /// </summary>
        private Plan target = null;

        /// <summary>
        /// The IDX number of the label. Called as an O(1)
        /// optimization for Planners with PlanConstant.
        /// </summary>
        private int quickIDX = -1;

        /// <summary>
        /// Constructor for the onexception command.
        /// </summary>
        /// <param name="target">the plan to fetch label target from.</param>
        public CMDOnException(Plan target)
        {
            this.target = target;
            this.name = "onexception";
        }

        /// <summary>
        /// Sets the position of the label to quick jump on runtime.
        /// This function is used in loading time of the script before execution.
        /// </summary>
        public void initialize()
        {
            // Only constant targets are resolved at load time, so a missing constant label fails
            // before execution starts. Other targets keep -1 and are resolved on each execution.
            if (target is PlanConstant)
            {
                // Passing null is possible here because PlanConstant ignores the executor.
                quickIDX = getIDXFromLabelName(getName(null));

                if (quickIDX == -1)
                    throw new Exception("The target " + getName(null) + " for this goto command could not be found.");
            }
        }

        /// <summary>
        /// Retrieves the target name from the plan.
        /// </summary>
        /// <param name="exec">The executer context.</param>
        /// <returns>The current or constant name of the label to jump to.</returns>
        public string getName(Executor exec)
        {
            // The target's value is copied into a new OString, which supplies the label name.
            OString tgt = new OString();
            tgt.set(target.retrieveVariable(exec));
            return tgt.get();
        }

        /// <summary>
        /// Retrieves the label by its name and converts it to a IDX (IP Index) number.
        /// </summary>
        /// <param name="name">The name of the label to search for.</param>
        /// <returns>The position in the instruction pointer table.</returns>
        public int getIDXFromLabelName(string name)
        {
            // A return value of -1 signals that no label has this name.
            Label l = prog.getLabelByName(name);
            if (null != l)
            {
                return l.getInstructionPointerIndex();
            }
            else
            {
                return -1;
            }
        }

        public override void execute(Executor exec)
        {
            // The precomputed index is used when available. Otherwise the target is evaluated on
            // every run, so a computed label may differ between executions.
            int idx = quickIDX;
            if (idx == -1)
            {
                idx = getIDXFromLabelName(getName(exec));
            }
            // The error message evaluates the target a second time.
            if (idx == -1)
                throw new Exception("Invalid label name " + getName(exec));

            // This only records the handler position for later errors. No jump happens here.
            prog.setOnException(idx);
        }
    }
}

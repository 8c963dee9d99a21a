/*
 * Plans a variable that is local to a sub. The constructor registers the plan with the sub and
 * keeps the slot it returns. Reading the variable looks it up in the executor's current local
 * environment, so each active call of the sub has its own value.
 */
using System;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.variables;


namespace bridenex.olcus.core.Variables.Planners
{
    public class PlanSubLocal : Plan
    {
        public PlanSubLocal(Program prog, CMDSub sub, String alias, Type typ)
        {
            this.prog = prog;
            // The sub hands back the slot that identifies this variable in each local environment.
            this.place = sub.registerSubLocalVar(this);
            name = alias;
            this.typ = typ;
        }

        #region Plan Members

        public override OVariable retrieveVariable(Executor exec)
        {
            // overrides the default global retrieve
            return exec.getCurrentLocalEnviroment().getLocalVar(this);
        }

        public override String getAsString(Executor exec)
        {
            // Shows "name(invalid)" when there is no executor, no current local environment, or
            // the lookup throws.
            if (exec != null)
                if (exec.getCurrentLocalEnviroment() != null)
                    try
                    {
                        return name + "(" +
                               exec.getCurrentLocalEnviroment().getLocalVar(this).getValueAsString() +
                               ")";
                    }
                    catch (Exception)
                    {
                        return name + "(invalid)";
                    }
            return name + "(invalid)";
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.executer;

namespace bridenex.olcus.core.Variables.Planners
{
    /// <summary>
    /// abstract planning class
    /// </summary>
    public abstract class Plan
    {
        /// <summary>
        /// each *REAL* plan must define this function since most plans are dynamic
        /// </summary>
        /// <param name="exec">therefore a reference to an executer is given</param>
        /// <returns>the variable</returns>
        public abstract OVariable retrieveVariable(Executor exec);

        /// <summary>
        /// The programatic type of the variable
        /// </summary>
        protected System.Type typ=null;

        /// <summary>
        /// Stays -1 until a place is assigned, as PlanGlobal does through registerGlobalVar.
        /// </summary>
        protected int place=-1;

        public Plan()
        {
        }

        /// <summary>
        /// sets the plan place where this variable is
        /// planned to reside at (global)
        /// </summary>
        /// <param name="place">global place</param>
        public void setPlace(int place) {this.place=place;}

        /// <summary>
        /// get the place of the variable, kept in the global
        /// list of programatic variables.
        /// </summary>
        /// <returns></returns>
        public int getPlace()
        {
            return place;
        }

        /// <summary>
        /// sets the name of the plan
        /// </summary>
        /// <param name="name">the name</param>
        public void setName(String name)
        {
            this.name = name;
        }

        /// <summary>
        /// retrieve variable and convert to given type
        /// </summary>
        /// <param name="exec">executer</param>
        /// <param name="typ">target type</param>
        /// <returns></returns>
        public OVariable retrieveVariable(Executor exec,System.Type typ)
        {
            OVariable unconverted = retrieveVariable(exec);
            // Fetches the raw variable first, then converts it to the requested type.
            return OVariable.converter(unconverted,typ);
        }

        /// <summary>
        /// retrieve the programatic type of the variable
        /// </summary>
        /// <returns></returns>
        public System.Type getVarType()
        {
            // Subclasses must set typ in their constructor; asking a plan for its type before that
            // throws.
            if (typ == null) throw new Exception("Plan type has not been initialized.");
            return typ;
        }

        protected Program prog=null;

        /// <summary>
        /// creates a new void planner
        /// </summary>
        /// <returns></returns>
        public static PlanVoid getVoid()
        {
            return new PlanVoid();
        }

        /// <summary>
        /// gets the programatic parameters of the plans given as a list
        /// </summary>
        /// <param name="parameters">the planners</param>
        /// <returns>the array of to-be OVariable types</returns>
        /// 
        public static List<System.Type> oPlanListToTypesArray(List<Plan> parameters)
        {
            List<System.Type> myParamTypes = new List<System.Type>();
            foreach (Plan p in parameters)
            {
                myParamTypes.Add((p).getVarType());
            }
            return myParamTypes;   
        }

        /// <summary>
        /// executes all plans in a list and returns the according variables
        /// </summary>
        /// <param name="exec">executer to use for execution</param>
        /// <param name="parameters">parameters (plans) to lookup</param>
        /// <returns>the variables</returns>
        public static List<OVariable> oPlanListToVariables(Executor exec, List<Plan> parameters)
        {
            List<OVariable> myParamValues = new List<OVariable>();
            foreach (Plan p in parameters)
            {
                OVariable o = p.retrieveVariable(exec);
                myParamValues.Add(o);
            }
            return myParamValues;
        }

        public abstract String getAsString(Executor exec);

        /// <summary>
        /// get the name of the plan
        /// </summary>
        /// <returns></returns>
        public String getName()
        {
            return name;
        }

        protected String name = "anonymous";

        public override String ToString()
        {
            return "'"+name+"'";
        }

        public static String oPlanListToString(Executor exec, List<Plan> oplans)
        {
            StringBuilder sb = new StringBuilder();
                // Joins values with commas and removes the trailing one; an empty list gives "".
                foreach (Plan p in oplans)
                {
                    sb.Append(p.getAsString(exec));
                    sb.Append(",");
                }
                String s = sb.ToString();
                if (s.Length > 0) return s.Substring(0, s.Length - 1);
                else return s;
        }
    }

    /// <summary>
    /// a planner with a reference to a program
    /// </summary>
    public class PlanGlobal : Plan
    {
        protected OVariable varLink=null;

        public PlanGlobal(Program prog, OVariable var,string alias)
        {
            this.prog = prog;
            this.name = alias;
            // The variable carries the name too, for the debugger's variable lists.
            var.setName(alias);
            // Registration happens in the constructor, so every new PlanGlobal adds one entry to
            // the program's global list.
            place=prog.registerGlobalVar(var);
            varLink = var;
            this.typ = var.GetType();
        }

        /// <summary>
        /// retrieves the variable from a executer
        /// </summary>
        /// <param name="exec">exec</param>
        /// <returns></returns>
        public override OVariable retrieveVariable(Executor exec)
        {
            // Always returns the same object regardless of the executor, so all runs share this
            // variable.
            return varLink;
        }

        public override string getAsString(Executor exec)
        {
            return name + "(" + varLink.getValueAsString() + ")";
        }
    }
}

/*
 * Script command that calls a plugin method by reflection with arguments taken from plans. The
 * constructor works out once whether the method takes a leading Context and which argument
 * positions need a type conversion. execute then builds the argument array, converts the flagged
 * positions to the declared parameter types, invokes the method, and stores the result unless the
 * return plan's variable is void.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using bridenex.olcus.core.variables;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.plugins;

using bridenex.olcus.core.pluginmanager;
using bridenex.support;

namespace bridenex.olcus.core.commands
{
    public class CMDMethodWrapper : Command
    {
        private Plugin plg=null;
        private MethodInfo method = null;
        private ParameterInfo[] methParameters = null;
        private List<Plan> parameters = null;
        private Plan retVal = null;
        private bool needsContext = false;
        private bool needsConversion = false;
        private bool[] conversionParts = null;
        public CMDMethodWrapper(Plugin plg, MethodInfo method, List<Plan> parms,Plan returnVal)
            : base()
        {
            name = "call";
            this.plg = plg;
            this.method = method;
            parameters = parms;
            this.retVal = returnVal;

            // A Context is detected only as the first declared parameter.
            if (method.GetParameters().Length > 0)
                if (method.GetParameters()[0].ParameterType.Equals(typeof(Context)))
                    needsContext = true;
            int parmoffset = 0;
            methParameters = method.GetParameters();
            conversionParts = new bool[methParameters.Length];
            
            // timeslot for potential needs of context param
            if (needsContext)
            {
                parmoffset = 1;
                // Slot 0 is filled from exec.getContext() at run time, so it is never converted.
                conversionParts[0] = false ;
            }
            for (int i = 0; i < parms.Count; i++)
            {
                Plan plan = parms[i];
                Type thisParm = plan.getVarType();
                // Plan i maps to method parameter i + parmoffset; with a leading Context, plan 0
                // goes to parameter 1. The plan count must not exceed the remaining declared
                // parameters.
                Type paramDecl = methParameters[i+parmoffset].ParameterType;
                // Types are compared for exact equality, so a subclass of the declared type is
                // also flagged for conversion.
                if (!thisParm.Equals(paramDecl))
                {
                    needsConversion = true;

                    conversionParts[i + parmoffset] = true;;
                }
            }
        }

        public override void execute(bridenex.olcus.core.executer.Executor exec)
        {
            ArrayList param1 = new ArrayList();
            if (needsContext)
                param1.Add(exec.getContext());
            param1.AddRange(Plan.oPlanListToVariables(exec, parameters));
			
			object [] objParams = ClsTools.ArrayListToObjectArray (param1);
            
            if (needsConversion)
            {
                // conversionParts lines up with objParams because both put the Context, if any, at
                // index 0.
                for (int i = 0; i < objParams.Length;i++)
                {
                    if (conversionParts[i]==true)
                    {
                        OVariable variable = (OVariable)objParams[i];
                        // The argument becomes a new instance of the declared type, filled from
                        // the planned variable; the original variable is not passed.
                        OVariable varCopy = (OVariable)OVariable.instanceClass(methParameters[i].ParameterType);
                        varCopy.set(variable);
                        objParams[i] = varCopy;
                     }
                }
            }
			OVariable retVal = null;
			try {
				retVal=(OVariable)(method.Invoke(plg, objParams));
			}
			catch(TargetInvocationException e) {
				// Rethrows the plugin method's own exception instead of the reflection wrapper.
				throw e.InnerException;
			}
			// The result is stored only when the return plan's variable is not void; the variable
			// is looked up again for the assignment.
			if(!this.retVal.retrieveVariable(exec).isVoid())
				this.retVal.retrieveVariable(exec).set(retVal);

        }
        public override string getDesc(Executor exec)
        {
            return plg.getAlias()+"."+method.Name+"("+Plan.oPlanListToString(exec, parameters)+ ")"; 
        }
        
    }
}

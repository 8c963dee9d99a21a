/*
 * Handles the calling side of a subroutine. It resolves the code position of the target sub,
 * builds a fresh local space filled with the argument values, records where to resume and where
 * the result goes, then jumps into the sub body. A constant target is resolved once in initialize
 * and cached in quickIDX, while other targets are resolved on each execute. prepEnviroment is
 * static, so it works without a CMDGosub instance, including with EventParams.
 */
using System;
using System.Collections.Generic ;

using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.executer;

namespace bridenex.olcus.core.commands {
	public class CMDGosub : Command
	{
        private bridenex.olcus.core.Variables.Planners.Plan target = null;
        private bridenex.olcus.core.Variables.Planners.Plan returnVal = null;
        private List<bridenex.olcus.core.Variables.Planners.Plan> parameters = null;
        /// <summary>
        /// Cached code index of the target sub; -1 means unresolved and forces a lookup at execute
        /// time.
        /// </summary>
        private int quickIDX = -1;

		public CMDGosub(Plan target , List<Plan> param) {
            this.target = target;
            this.parameters = param;
            this.name = "gosub";
		}
		public CMDGosub() {
		}

        public void setRetValue(Plan retval) {
            returnVal = retval;
        }

        public void initialize(){
            if(target is PlanConstant){
                // The lookup goes through prog.getSubByName, so this only succeeds once the sub is
                // registered; an unknown constant target fails here rather than at run time.
                quickIDX = this.getIDXFromLabelName(this.getName(null));
                if(quickIDX == -1) throw new Exception("The target "+this.getName(null)+" for this goSub command could not be found.");
           }
        }

        public String getName(Executor exec) {
            OString lab = new OString();
            lab.set(target.retrieveVariable(exec));
            return lab.get();
        }


        public int getIDXFromLabelName(String name) {
            CMDSub sub = prog.getSubByName(name);
            if(null == sub) return -1;
            List<Type> localDecVars = bridenex.olcus.core.Variables.Planners.Plan.oPlanListToTypesArray(sub.getLocalDeclarationVarsPlans ());
            List<Type> myParams = bridenex.olcus.core.Variables.Planners.Plan.oPlanListToTypesArray(this.parameters);
            // Compares the sub's declared parameters, which are the first paramcount local plans,
            // pairwise against the argument plans using OVarConverter compatibility.
            if(!CMDSub.checkExcpectedParameterTypes(myParams, localDecVars)) {
                throw new Exception("Line "+this.lineno+": Incompatible parameter values for GoSub "+name+": sub "+sub.getSubName ()+" ("+
                    bridenex.support.Tools.typesToString(bridenex.olcus.core.Variables.Planners.Plan.oPlanListToTypesArray(sub.getLocalDeclarationVarsPlans ()))+") gosub expects: ("+
                    bridenex.support.Tools.typesToString(bridenex.olcus.core.Variables.Planners.Plan.oPlanListToTypesArray(this.parameters))+")");
            }
            // This is the position of the CMDSub header itself; execute jumps to idx+1, the first
            // line of the body.
            return sub.mycodepos;
        }

		public override void execute(Executor exec)	{
			int idx = this.quickIDX;

			if(idx==-1) {
				idx = this.getIDXFromLabelName(this.getName(exec));
			}
			if(idx==-1) throw new Exception("Invalid sub name "+this.getName(exec));

            List<OVariable> prms = Plan.oPlanListToVariables(exec , this.parameters);          
            SubLocalSpace sls = prepEnviroment(exec,idx,prms);

			// Returning resumes at the command right after this gosub.
			sls.setReturnPointer(this.mycodepos+1);
			sls.setReturnVar(this.returnVal);
			exec.setInstructionPoint(idx+1);
		}

        public static SubLocalSpace prepEnviroment(Executor exec , int cdIDX , bridenex.olcus.plugins.EventParams param) {
            return prepEnviroment(exec , cdIDX , param.getParams());
        }

        public static SubLocalSpace prepEnviroment(Executor exec , int cdIDX , List<OVariable> prms) {
            CMDSub sub = (CMDSub)exec.getProg().getCode()[cdIDX];
            List<Plan> locVars = sub.getLocalVarsPlans();

            SubLocalSpace sls = exec.createLocalEnviroment();
            // The argument count must equal the sub's declared parameter count.
            if(prms.Count!=sub.getParamcount()) throw new Exception("Invalid number of Parameters for this SubRoutine "+prms.Count+" <> "+locVars.Count);
            // Creates one variable per local in declaration order, parameters first. Only the
            // first paramcount are filled, each argument converted to its declared type; for
            // example, with 2 params, 1 extra local and arguments (5, "a"), three variables are
            // created and the third stays as created.
            for(int idx = 0 ; idx < locVars.Count ; idx++){
                Plan locVarP = locVars[idx];
                OVariable lvar = OVariable.createByPlan(locVarP);
                sls.addVariable(lvar);
                if(idx<sub.getParamcount()){ // sub's declaration vars 
                    OVariable prmVal = OVariable.converter(prms[idx] , locVarP.getVarType());			
                    lvar.set(prmVal);
                }
            }
            return sls;
        }
		public override String getDesc(Executor exec)	{
            return ">#" + this.quickIDX + "[" + this.target.getAsString(exec) + "](" + bridenex.olcus.core.Variables.Planners.Plan.oPlanListToString(exec ,  this.parameters)+")";
		}
	}
}

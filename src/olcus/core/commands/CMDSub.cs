/*
 * Holds a subroutine header: its name and the ordered list of local variable plans, whose leading
 * entries are the declared parameters. Locals are added with registerSubLocalVar, and subInitDone
 * fixes the parameter count at the number registered so far, so locals added later count as
 * ordinary locals. Executing the header directly throws, because CMDGosub jumps to the line after
 * it.
 */
using System;
using System.Collections.Generic ;

using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.executer;

namespace bridenex.olcus.core.commands {
	public class CMDSub : Command
	{
        private List<Plan> subLocalVarsPlan = null;
        private String subName = "";
        private int paramcount = 0;

		public CMDSub(String name) {
            subLocalVarsPlan = new List<Plan>();
            subName = name;
            this.name = "sub";
		}

        public String getSubName(){
            return subName;
        }

        public int registerSubLocalVar(PlanSubLocal pln){
            subLocalVarsPlan.Add(pln);
            // Returns the new local's slot index, which matches its position when CMDGosub fills
            // the local space.
            return subLocalVarsPlan.Count-1;
        }

        public void subInitDone() {
            paramcount = subLocalVarsPlan.Count;
        }
        public int getParamcount() {
            return paramcount;
        }

        public List<Plan> getLocalVarsPlans() {
            return this.subLocalVarsPlan;
        }

        public List<Plan> getLocalDeclarationVarsPlans() {
            List<Plan> ret = new List<Plan>();
            for(int i = 0; i < this.paramcount; i++) {
                ret.Add(this.subLocalVarsPlan[i]);
            }
            return ret;
        }

        public static bool checkExcpectedParameterTypes(List<Type> expectedParamTypes, List<Type> paramTypes){
            // A null expected list accepts any arguments.
            if(expectedParamTypes==null) return true;
            //1. check size
            if(paramTypes.Count != expectedParamTypes.Count) return false;
            //2. check types
            for(int i = 0; i < paramTypes.Count; i++) {
                Type expType = expectedParamTypes[i];
                Type havType = paramTypes[i];
                // Types are compatible when OVarConverter allows converting the supplied type to
                // the expected one, not only when they are equal.
                if(!OVarConverter.get().isCompatible(expType , havType)) return false;
            }
            return true;
            
        }

        public override void execute(Executor exec){
            throw new Exception("Sub routine encountered without preceding gosub call. Subs need to be called via GoSub");
        }
	}
}

/*
 * Holds the per-call state of a subroutine: its local variables addressed by position, the code
 * index to return to, and the Plan that receives the return value. getLocalVar indexes the list
 * with the PlanSubLocal's place, so variables have to be added in the order those places were
 * given out.
 */
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.executer {
	public class SubLocalSpace {
		/// <summary>
		/// Stays -1 until setReturnPointer is called.
		/// </summary>
		int returnPointer = -1;
		System.Collections.Generic.List<OVariable> localVariableSpace = null;
		Plan returnVar = null;

		public SubLocalSpace(Executor exec) {
			this.localVariableSpace = new System.Collections.Generic.List<OVariable>();
		}

		public void addVariable(OVariable var) {
			this.localVariableSpace.Add(var);
		}

		public System.Collections.Generic.List<OVariable> getLocalVarSpace() {
			return this.localVariableSpace;
		}

		public OVariable getLocalVar(PlanSubLocal pln) {
			return this.localVariableSpace[pln.getPlace()];
		}

		public void setReturnPointer(int pnt) {
			this.returnPointer = pnt;
		}

		public int getReturnPointer() {
			return this.returnPointer;
		}

		public void setReturnVar(Plan retVar) {
			this.returnVar = retVar;
		}

		public Plan getReturnVar() {
			return this.returnVar;
		}
		
	}
}

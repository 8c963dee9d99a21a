using bridenex.olcus.core.executer;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.Variables.Planners {

	/// <summary>
	/// used to declare a temporary value; return value of functions, etc.
	/// actual implementation is codepos based
	/// </summary>
	public class PlanTemp : Plan {
		
		/// <summary>
		/// declare a new temporary value 
		/// </summary>
		/// <param name="prg">program layout</param>
		/// <param name="typ">type of temporary value</param>
		public PlanTemp(Program prg, System.Type typ) {
			this.prog = prg;
			// The program assigns the slot index; the name "t" + index depends on it, so the slot
			// must be registered before the name is built.
			this.place = this.prog.registerTempVar(this);
			this.typ = typ;
			this.name = "t" + place;	
		}

		/// <summary>
		/// return a temporary variable
		/// </summary>
		/// <param name="exec">executor object</param>
		/// <returns>the variable</returns>
		public override OVariable retrieveVariable(Executor exec) {
			// Each executor holds its own value for this slot, so the plan can be shared.
			return exec.getTempVar(this); 
		}

		/// <summary>
		/// return this as string
		/// </summary>
		/// <param name="exec">executor object</param>
		/// <returns>the value as string</returns>
		public override string getAsString(Executor exec) {
			// Without an executor there is no value, so "(?)" stands in for it.
			if ( null != exec ) 
				return this.name + "(" + exec.getTempVar(this).getValueAsString() + ")";
			return this.name + "(?)";

		}



	}
}

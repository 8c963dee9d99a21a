/*
 * Holds two interpreter commands. CMDSetEvent binds an Event to a subroutine by code position.
 * When its target is a constant, initialize resolves that position once, checks that a CMDSub is
 * there and walks the sub body to warn about writes to globals. Otherwise execute looks the name
 * up at each run, and in both cases the index is handed to the event. CMDCalc evaluates dest = o1
 * op o2. It first converts both operands to the destination's variable class, then copies o1 into
 * the destination and applies add, sub, mul or div with o2 in place.
 */
using System;
using bridenex.olcus.plugins;
using bridenex.olcus.core;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;
using bridenex.support;

namespace bridenex.olcus.core.commands {

	#region subroutines
		
		/// <summary>
		/// Assign an event handler routine
		/// </summary>
		public class CMDSetEvent : Command {
			Plan target = null;
			/// <summary>
			/// -1 means not resolved in advance; execute then resolves the subroutine by name on
			/// every run.
			/// </summary>
			int quickIDX = -1;
			Event targetEvent = null;

			public CMDSetEvent(Plan target, Event trgEvent) {
				this.target = target;
				this.targetEvent = trgEvent;
				this.name = "setevent";
			}

			/// <summary>
			/// Uses prog, so it must be set before this runs. For a non-constant target nothing
			/// happens here and all lookup is left to execute.
			/// </summary>
			public void initialize() {
				if (target is PlanConstant) {
					string name = getName(null);
					quickIDX = getIDXFromLabelName(name);
					if (quickIDX == -1)
						throw new Exception("Target '" + getName(null) + "' for this SetEvent could not be located.");
					Command c = prog.getCode()[quickIDX];
					if (!(c is CMDSub)) throw new Exception("Target found at quickIndex for subroutine was not a subroutine.");
					// checkForGlobals is handed to checkSub as the callback for the sub's body.
					ParseSectionBody.checkSub(prog, c, checkForGlobals, null, null);
				}
			}

			/// <summary>
			/// Raise notice about writes to global variables from within an eventhandler
			/// </summary>
			/// <param name="ccmd">the command to check</param>
			/// <param name="idx">index of command to check (in program)</param>
			/// <param name="ifignore">if true, body stops at this command</param>
			/// <param name="returnFound">true if an return statement was encountered</param>
			/// <param name="flex">a user object</param>
			private void checkForGlobals(Command ccmd, int idx, int ifignore, bool returnFound, Object flex) {
				// Commands after a return are not checked. A global write only logs a warning, so
				// parsing still succeeds.
				if (returnFound)
					return;

				if (ccmd is CMDAssignment) {
					CMDAssignment a = (CMDAssignment)ccmd;
					if (a.dest is PlanGlobal) {
						bridenex.support.Logger.get().log(bridenex.support.Logger.WARNING, "The global Variable '" + a.dest.getName() + "' in line " + ccmd.lineno + " is accessed from a subroutine that handles an event. Events are executed in an asynchronus manner, concurring writes to the variable might result in unexpected behaviour. Please make sure this is intentional.");
					}
				}
			}

			/// <summary>
			/// The target's variable is copied into an OString to get its text. initialize passes
			/// null for exec, and it does so only for a PlanConstant target.
			/// </summary>
			public string getName(Executor exec) {
				OString os = new OString();
				os.set(this.target.retrieveVariable(exec));
				return os.get();
			}

			/// <summary>
			/// Returns -1 when no sub has that name. It throws when the sub's declared parameter
			/// types do not match the event's types. Otherwise it returns the sub's code position.
			/// </summary>
			public int getIDXFromLabelName(string name) {
				CMDSub sub = this.prog.getSubByName(name);
				//check subroutine's parameters against Event
				if (sub == null)
					return -1;

				System.Collections.Generic.List<Type> types = Plan.oPlanListToTypesArray(sub.getLocalDeclarationVarsPlans());
				if (!targetEvent.checkExcpectedParameterTypes(types))
					throw new Exception("Line " + this.lineno + ": Incompatible parameter values for Event " + targetEvent.getName() + ": sub " + name + " (" + Tools.typesToString(Plan.oPlanListToTypesArray(sub.getLocalDeclarationVarsPlans())) + ") event (" + Tools.typesToString(targetEvent.getParameterTypes()) + ")");

				return sub.getcodepos();
			}

			public override void execute(Executor exec) {
				int idx = this.quickIDX;
				if (idx == -1) {
					idx = getIDXFromLabelName(this.getName(exec));
				}

				// Still -1 after the run-time lookup means no subroutine with that name exists.
				if (idx == -1)
					throw new Exception("Invalid subroutine name " + this.getName(exec));

				targetEvent.setCodeIDX(idx);

			}
		}

	#endregion	//#subroutimes

	#region arithmetic
		public class CMDCalc : Command {
			public enum Mode  {
				none,
				add,
				sub,
				mul,
				div
			}
			Plan dest = null;
			Plan o1 = null;
			Plan o2 = null;
			Mode mode = Mode.none;

			public CMDCalc(Plan destination, Plan o1, Plan o2, Mode mode) {
				this.dest = destination;
				this.o1 = o1;
				this.o2 = o2;
				this.mode = mode;
				// The name is the mode's enum name, for example "add" or "div".
				this.name = mode + "";
			}
		
			public override void execute(Executor exec) {
				OVariable varDest = dest.retrieveVariable(exec);
				OVariable var1 = o1.retrieveVariable(exec);
				OVariable var2 = o2.retrieveVariable(exec);
				//coerce variables
				if (!var1.GetType().Equals(varDest.GetType())) {
					OVariable olvar = var1;
					var1 = (OVariable) OVariable.instanceClass(varDest.GetType());
					var1.set(olvar);
				}
				// The second operand is copied as well when it is the destination itself, which
				// the implicit set below would overwrite.
				if (!var2.GetType().Equals(varDest.GetType()) || var2 == varDest) {
					OVariable olvar = var2;
					var2 = (OVariable) OVariable.instanceClass(varDest.GetType());
					var2.set(olvar);
				}

				//implicit set atleast once
				varDest.set(var1);

				// The destination now holds o1, so each case applies o2 to it in place. For x = x
				// + y, x is copied onto itself and then add(y) runs.
				switch (mode) {
					case Mode.add:
						varDest.add(var2);
						break;
					case Mode.sub:
						varDest.sub(var2);
						break;
					case Mode.mul:
						varDest.mul(var2);
						break;
					case Mode.div:
						varDest.div(var2);
						break;
					default:
						// Mode.none, and any other value outside the four operations, fails only
						// when the command runs, not when it is built.
						throw new System.Exception("Invalid calc command mode " + mode);
				}
			}


			public override string getDesc(Executor exec) {
				string op = "?";
				// An unknown mode is shown as "?" in the description.
				switch (mode) {
					case Mode.add:
						op = "+";
						break;
					case Mode.sub:
						op = "-";
						break;
					case Mode.mul:
						op = "*";
						break;
					case Mode.div:
						op = "/";
						break;
				}

				return dest.getAsString(exec) + " = " + o1.getAsString(exec) + op + o2.getAsString(exec);			}
			
		}

		#endregion //arithmetic
	


}

/*
 * Common base for script values. Each subclass overrides the operations it supports; every
 * operation left unoverridden throws an incompatibility error naming both runtime types. Static
 * helpers build variables from a reflected type, from a planner's Plan, or from a literal source
 * string. A variable can also hold a default value that initializeValue copies back in through
 * set.
 */
using System;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.pluginmanager;
using System.Reflection;
using bridenex.olcus.core.parser;

namespace bridenex.olcus.core.variables
{
	/// <summary>
	/// Base class of all script variables.
	/// </summary>
	public abstract class OVariable
	{

		private bool constant = false;

        private String name = "anonymous";

        /// <summary>
        /// Default value copied in by initializeValue; null means no default is applied.
        /// </summary>
        private OVariable initValue = null;

        public OVariable() { }

        /// <summary>
        /// Goes through the subclass's set, so a type that keeps the base set throws here whenever
        /// a default exists.
        /// </summary>
        public void initializeValue() {
            if (initValue != null) {
                set(initValue);
            }
        }

        public void setDefaultValue(OVariable def) {

            initValue = def;

        }

		/// <summary>
		/// acquires the variablename fo the internal class name
        /// </summary>
		public static String getVariableName(Type tp) {
			// Strips one leading "O", so OInteger gives "Integer"; a name without it is returned
			// unchanged.
			if (tp.Name.StartsWith("O") )
				return tp.Name.Substring(1);
			else
				return tp.Name;
		}

        /// <summary>
        /// creates an OVariable by finding the parameterlcss constructor and executing it
        /// </summary>
        public static object instanceClass(Type typ) {
            object ret;
            // Only a parameterless constructor is looked up; a type without one fails here rather
            // than at invoke time.
            ConstructorInfo ci = PluginManager.getConstructor(typ, new Type[0]);
            if (ci == null)
                throw new Exception("No default constructor was found for variable " + typ.Name);
            ret = ci.Invoke(new object[0]);
            if (ret == null)
                throw new Exception("Invoking of the Constructor for Variable " + typ.Name + " has failed.");
            return ret;
        }

        public static bool isValidVariableType(String str) {
            return ParseSectionGlobal.isValidVarType(str);
        }

        /// <summary>
        /// Literal parsing is tried in a fixed order: quoted string, then integer, then float, then
        /// boolean words. For example, "42" gives OInteger 42, "4.5" fails int.Parse and gives an
        /// OFloat, and "On" gives OBoolean true.
        /// </summary>
        public static OVariable convertToVariable(String toVar) {
            toVar = toVar.Trim();
            OVariable cst = null;
            // The surrounding quotes are removed but nothing inside them is unescaped.
            if (toVar.StartsWith("\"") && toVar.EndsWith("\"")) {
                cst = new OString(toVar.Substring(1, toVar.Length - 2));
            } else {
                try {
                    cst = new OInteger(int.Parse(toVar));
                } catch { }
                if (cst == null) {
                    try {
                        cst = new OFloat(OFloat.parse(toVar));
                    } catch { }
                }
                if (cst == null) {
                    // Boolean words are compared case-insensitively, and both true/false and
                    // on/off are accepted.
                    String tov = toVar.ToLower();
                    if ("true".Equals(tov) || "on".Equals(tov)) cst = new OBoolean(true);
                    else if ("false".Equals(tov) || "off".Equals(tov)) cst = new OBoolean(false);
                    else throw new Exception("unable to interpret '" + toVar + "'");
                }
            }
            return cst;
        }

        /// <summary>
        /// creates a new instance of oVariable by finding his class in the hashtable of known types
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        private static OVariable createByType(Type typ) {

            // Guards the cast below, so a non-variable type gets a clear message rather than a
            // cast failure.
            if (!typeof(OVariable).IsAssignableFrom(typ))
                throw new Exception("CreateByType can only accept types inherited from oVariable.");

            return (OVariable)instanceClass(typ);
        }

		/// <summary>
		/// creates a new instance of a varibale using the type and name informatin given in the plan
		/// </summary>
		/// <param name="plan"></param>
		/// <returns></returns>
		public static OVariable createByPlan(Plan plan){
			// The variable's type and name both come from the plan; its value is left at the
			// subclass constructor's default.
			OVariable outp = createByType(plan.getVarType());
			outp.setName(plan.getName());
			return outp;
		}
		
		public bool isConstant() {
			return constant;
		}

		public void setConstant() {
			constant = true;
		}

		public void setName(String name) {
			this.name = name;
		}

		/// <summary>
		/// true if its of the type isVoid
		/// </summary>
		public virtual bool isVoid() {
			return false;
		}

		/// <summary>
		/// Base strength is 0; subclasses may return higher values.
		/// </summary>
		public virtual int strenght() {
			return 0;
		}

		public virtual void set(OVariable source) {
			incompException(source, "conversion");
		}

		/// <summary>
		/// Builds the message from the runtime type names of both operands plus the operation
		/// label.
		/// </summary>
		private void incompException(OVariable var, String op) {
			throw new Exception("Variables "+this.GetType().Name+" and "+var.GetType().Name+" are incompatible for an "+op+" operation.");
		}

		/// <summary>
		/// Any failure in the shared converter is rethrown as a generic message naming the source
		/// and target types; the original exception is not attached.
		/// </summary>
		public static OVariable converter(OVariable source, System.Type typ){
			try {
                return OVarConverter.get().convert(source, typ);                
			} catch (Exception) {
                throw new Exception("Error converting " + source.GetType().Name + " to " + typ.Name);
			}
		}
		
		public String getName() {
			return name;
		}

		public virtual void add(OVariable var) {
			incompException(var, "add");
		}

		public virtual void sub(OVariable var) {
			incompException(var, "sub");
		}

		public virtual void mul(OVariable var) {
			incompException(var, "multiply");
		}

		public virtual void div(OVariable var) {
			incompException(var, "divide");
		}

		public virtual void oEquals(OBoolean result, OVariable var) {
			incompException(var, "equals");
		}

		public virtual void and(OBoolean result, OVariable var) {
			incompException(var, "and");
		}

		public virtual void or(OBoolean result, OVariable var) {
			incompException(var, "or");
		}

		public virtual void xor(OBoolean result, OVariable var) {
			incompException(var, "xor");
		}

		public virtual void not(OBoolean result, OVariable var) {
			incompException(var, "not");
		}

		public virtual void isLess(OBoolean result, OVariable var) {
			incompException(var, "<");
		}

		public virtual void isGreater(OBoolean result, OVariable var) {
			incompException(var, ">");
		}

		public virtual void isLessOrEqual(OBoolean result, OVariable var) {
			incompException(var, "<");
		}

		public virtual void isGreaterOrEqual(OBoolean result, OVariable var) {
			incompException(var, ">");
		}

		public virtual String getValueAsString() {
			return "?";
		}

        /// <summary>
        /// Delegates to getValueAsString, so a subclass overriding only that method also changes
        /// its ToString text.
        /// </summary>
        public override String ToString() {
            return getValueAsString();
        }

	}
}

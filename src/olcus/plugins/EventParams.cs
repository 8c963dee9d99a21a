using System.Collections.Generic;
using bridenex.olcus.core.variables;
using System.Reflection;

namespace bridenex.olcus.plugins
{
    /// <summary>
    /// This is the base class for every implementation of parameters for event messages.
    /// A typical usage should be:
    /// <para>Parameter p = new SomeEventParameter()</para>
    /// <para> some alias = p.parameter1 </para>
    /// <para> some alias2 = p.parameter2 </para>
    /// <para>... directly accessing the objects is a lot easier, faster and more reliable.</para>
    /// </summary>
    public abstract class EventParams {

        public void setParent(Event evt) {
            parent = evt;
        }

        public Event getParent() {
            return parent;
        }
        Event parent = null;

        /// <summary>
        /// Returns every public field in reflection order; a field that is not an OVariable appears
        /// as null.
        /// </summary>
        public List<OVariable> getParams() {
            List<OVariable> ret = new List<OVariable>();
            FieldInfo[] fs = this.GetType().GetFields();
            foreach (FieldInfo f in fs)
                ret.Add(f.GetValue(this) as OVariable);
            return ret;
        }

    }
}

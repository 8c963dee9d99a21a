/*
 * Base for parser plugins that turn one body line into a Plan; setParent links the plugin to its
 * section body parser and fetches the Parser and Program from it.
 */
using System;

using bridenex.olcus.decoupler;
using bridenex.olcus.core.Variables.Planners;


namespace bridenex.olcus.core.parser {
    public abstract class BodyParserPlugin {
        protected Parser pars = null;
        protected ParseSectionBody bodypars = null;
        protected Program prog = null;
        public BodyParserPlugin() { }
        public abstract Plan parse(String line);

        public virtual void init() { }

        public void setParent(ParseSectionBody parent) {
            bodypars = parent;
            if (parent != null) pars = parent.getParser();
            if (null != pars) prog = pars.prog;
        }
    }


}

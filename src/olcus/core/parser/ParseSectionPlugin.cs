using bridenex.olcus.core;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.plugins;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.parser {
	/// <summary>
	/// represents a parser section: 
	/// pars- and exec-Methods are needed by parser and program executer
	/// description methods are needed by help function
	/// plugins of this type can be loaded into the main section
	/// to extend the language functionality
	/// </summary>
	public abstract class ParseSectionPlugin {
		protected string keyword = "none";
		protected Parser pars = null;
		protected Program prog = null;

		public ParseSectionPlugin() {}

		public virtual void init () {}

		public virtual void satisfyCommands () {}

		public string getKeyword() {
			return keyword;
		}

		/// <summary>
		/// The program is taken from the parser, so a null parent leaves the previous program in
		/// place.
		/// </summary>
		public void setParent(Parser parent) {
			this.pars = parent;
			if (null != parent)
				this.prog = parent.prog;
		}

		public Parser getParser() {
			return this.pars;
		}

		/// <summary>
		/// Returns null when the line does not belong to this section, so the parser can try
		/// another.
		/// </summary>
		public abstract Plan parse(string line);
	}
}

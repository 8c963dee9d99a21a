/*
 * Parses the core control-flow and helper statements, appending their commands to the program
 * being built. parse lower-cases the line and dispatches on its keyword. Block ends are matched by
 * scanning the code backwards for the nearest CMDIf, CMDElse or CMDWhile whose jump target is
 * still unset, so nested blocks close innermost first. Each handler returns the Plan the statement
 * stands for: a new temporary for lastexception and fork, the parsed operand for if, while,
 * exception, inc and dec, and the void plan for the rest. Handlers whose checkBraceEnd test fails
 * return null.
 */
using System;
using System.Collections;
using bridenex.olcus.plugins;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.commands;
using bridenex.olcus.core;
using bridenex.support;

namespace bridenex.olcus.core.parser {
	public class BodyParserCoreFunctions : BodyParserPlugin {

		
		public override Plan parse(string line) {
			Plan p = null;

			string ltest = line.ToLower();
			// Keywords are tested as prefixes of the lower-cased line, except else, endif, wend
			// and a bare end, which must match exactly. A line matching none of them returns null.
			if (ltest.StartsWith("end(") || ltest.Equals("end")) {
				prog.addCommand(line, new CMDEnd());
				return Plan.getVoid();
			}

			if (ltest.StartsWith("goto")) {
				return doGoto(line);
			}

			if (ltest.StartsWith("label")) {
				return doLabel(line);
			}

			if (ltest.StartsWith("if")) {
				return doIf(line);
			}

			if (ltest.Equals("else")) {
				return doElse(line);
			}

			if (ltest.Equals("endif")) {
				return doEndIf(line);
			}

			if (ltest.StartsWith("while")) {
				return doWhile(line);
			}

			if (ltest.Equals("wend")) {
				return doWend(line);
			}
			
			if (ltest.StartsWith("fork(")) {
				return doFork(line);
			}

			if (ltest.StartsWith("exception")) {
				return doException(line);
			}

			if (ltest.StartsWith("onexception")) {
				return doOnException(line);
			}

			if (ltest.StartsWith("lastexception")) {
				return doLastException(line);
			}

			if (ltest.StartsWith("inc")) {
				return doInc(line);
			}

			if (ltest.StartsWith("dec")) {
				return doDec(line);
			}			

			return p;
		}

	#region goto, label

		public Plan doGoto(string line) {
			// Returns null instead of throwing when the line fails the brace check.
			if (!pars.checkBraceEnd(line)) return null;
			ArrayList param = Parser.extractParamsArray(Parser.extractParams(line));
			if (param.Count != 1) throw new Exception("Invalid number of parameters");	      
			// The label text is trimmed and lower-cased, the same way doLabel treats the names it
			// registers.
			Plan labelp = this.parseLabel(((string)param[0]).Trim().ToLower());
			prog.addCommand(line, new CMDGoto(labelp));
			return Plan.getVoid();
		}


		public Plan doIf(string line) {
			var parameters = bodypars.parseParameters(Parser.extractParams(line));
			if (parameters.Count != 1)
				throw new Exception("Invalid number of parameters");

			Plan precond = parameters[0];
			var cif = new CMDIf(precond);
			// The if is appended before any inline body, so its position comes before that body.
			this.prog.addCommand(line, cif);
			//workaround - parse inner commands if it is one line
			int indexOpenBrace = bridenex.support.Tools.indexWithQuotes(line, 0, '(');
			int indexCloseBrace = -1;
			if (indexOpenBrace > -1)
				indexCloseBrace = bridenex.support.Tools.indexWithQuotes(line, indexOpenBrace + 1, ')');

			if (indexCloseBrace > -1 && indexCloseBrace < line.Length - 1) {
				string cmdline = line.Substring(indexCloseBrace + 1, line.Length - indexCloseBrace - 1);
				pars.parseLine(cmdline);
				// If the inline body appended anything, a CMDEndIf is added right after it and
				// becomes the if's jump target. If nothing was appended, the if stays open for a
				// later else or endif.
				if (!(prog.getLastCommand() == cif))
					cif.setGoto(prog.addCommand(line, new CMDEndIf()));
			}

			return precond;
		}

		public Plan doElse(string line) {
			int idx = prog.getCode().Count - 1;
			CMDIf lif = null;
			while (idx > -1 && lif == null) {
				if (prog.getCode()[idx].GetType().Equals(typeof (CMDIf))) {
					var listif = (CMDIf) prog.getCode()[idx];
					if (!listif.isGotoSet()) {
						lif = listif;
					}
				}
				idx--;
			}

			if (lif == null) throw new Exception("No preceding IF command could be found.");

			int posElse = prog.addCommand(line, new CMDElse());
			// A false condition jumps to the command after the else. The else's own target is
			// filled in later by doEndIf.
			lif.setGoto(posElse + 1);

			return Plan.getVoid();
		}

		// + EndIf
		public Plan doEndIf(string line) {
			int idx = prog.getCode().Count - 1;
			CMDIf lif = null;
			CMDElse lelse = null;
			// The scan stops at whichever open if or open else is nearest. In if…else…endif, the
			// else is found and closed here; its if already got its target from doElse.
			while (idx > -1 && lif == null && lelse == null) {
				if (prog.getCode()[idx].GetType().Equals(typeof (CMDIf))) {
					var listif = (CMDIf) prog.getCode()[idx];
					if (!listif.isGotoSet()) {
						lif = listif;
					}
				}
				if (prog.getCode()[idx].GetType().Equals(typeof(CMDElse))) {
					var listif = (CMDElse)prog.getCode()[idx];
					if (!listif.isGotoSet()) {
						lelse = listif;
					}
				}
				idx--;
			}

			if (lif == null && lelse == null) throw new Exception("No preceding IF or ELSE command could be found.");

			// Both targets point at the endif itself, whereas doElse targets the position after
			// the else.
			int posEndIf = prog.addCommand(line, new CMDEndIf());
			if (lif != null) lif.setGoto(posEndIf);
			if (lelse != null) lelse.setGoto(posEndIf);

			return Plan.getVoid();
		}

		private Plan doLabel(string line) {
			if (!pars.checkBraceEnd(line)) return null;
			ArrayList param = Parser.extractParamsArray(Parser.extractParams(line));
			if (param.Count != 1) throw new Exception("Invalid number of parameters");	      

			// The label is stored with the current source line number and its unquoted,
			// lower-cased name.
			prog.addLabel(line, pars.curLineNo, Tools.unquote(((string)param[0]).Trim().ToLower()));

			return Plan.getVoid();
		}


	#endregion goto, label

	#region loops
		/////////////////////////////
		public Plan doWhile(string line) {
			if (!pars.checkBraceEnd(line)) return null;
			// This is the code count before the append. With 10 commands already present, startPos
			// is 10.
			int startPos = prog.getCode().Count; //no + 1, because we jump back to 'the follower of the while'; the statement itself does not need to be reevaluated.
			var parameters = bodypars.parseParameters(Parser.extractParams(line));
			if (parameters.Count != 1)
				throw new Exception("Invalid number of parameters");
			Plan precond = parameters[0];
			prog.addCommand(line, new CMDWhile(startPos, precond));
			return precond;

		}

		public Plan doWend(string line) {
			int idx = prog.getCode().Count - 1;
			CMDWhile lwhile = null;
			while (idx > -1 && lwhile == null) {
				if (prog.getCode()[idx].GetType().Equals(typeof (CMDWhile))) {
					CMDWhile listwhile = (CMDWhile) prog.getCode()[idx];
					if (!listwhile.isGotoSet()) {
						lwhile = listwhile;
					}
				}
				idx--;
			}

			if (lwhile == null) throw new Exception("No preceding WHILE command could be found.");

			CMDWend cmdwend = new CMDWend();
			int curwhile = prog.addCommand(line, cmdwend);
			// With a while at 10, a body at 11–14 and the wend at 15, the while's exit target is
			// 16. The wend jumps to whatever position the CMDWhile reports.
			lwhile.setGoto(curwhile + 1);
			cmdwend.setGoto(lwhile.getWendJmpTo());

			return Plan.getVoid();
		}
	#endregion loops


		#region exceptions
		public Plan doException(string line) {
			if (!pars.checkBraceEnd(line)) return null;
			var parameters = bodypars.parseParameters(Parser.extractParams(line));
			if (parameters.Count != 1)
				throw new Exception("Invalid number of parameters");

			Plan msg = parameters[0];
			prog.addCommand(line, new CMDException(msg));

			return msg;
		}
		
		/// <summary>
		/// Any exception from the first parse triggers the quoted retry, so a bare name that does
		/// not parse becomes a string constant. An exception from the retry propagates to the
		/// caller.
		/// </summary>
		public static Plan parseLabel(Parser pars, string line) {
			Plan p = null;

			//might be e.g. a quoted label name, if it's a plan type constant parsing the line as usal would cause it to be evaluated
			//and stored in a temporary variable, causing the jump to jump to the 'transmitted' variable if the label name happens to
			//be the name of a variable (dependent on the variable's type)
			try {
				p = pars.parseLine(line);
			} catch {
				p = pars.parseLine(Tools.quote(line));
			}
			return p;
		}

		public Plan parseLabel(string line) {
			return parseLabel(pars, line);
		}

		public Plan doOnException(string line) {
			if (!pars.checkBraceEnd(line)) return null;
			ArrayList param = Parser.extractParamsArray(Parser.extractParams(line));
			if (param.Count != 1) throw new Exception("Invalid number of parameters");	      
			Plan labelp = this.parseLabel(((string)param[0]).Trim().ToLower());
			prog.addCommand(line, new CMDOnException(labelp));
			return Plan.getVoid();
		}

		/// <summary>
		/// Takes no parameters and skips the brace check.
		/// </summary>
		public Plan doLastException(string line) {
			ArrayList param = Parser.extractParamsArray(Parser.extractParams(line));
			if (param.Count != 0) throw new Exception("Invalid number of parameters");

			// The temporary is filled by CMDLastError when it runs, and returned so the statement
			// can be used as a string value.
			Plan p = new PlanTemp(this.prog, typeof (OString));
			
			prog.addCommand(line, new CMDLastError(p));

			return p;
		}

		#endregion



		public Plan doFork(string line) {
			if (!pars.checkBraceEnd(line)) return null;
			ArrayList param = Parser.extractParamsArray(Parser.extractParams(line));
			if (param.Count != 0) throw new Exception("Invalid number of parameters");

			// The fork's integer result goes into this temporary, which is returned as the
			// statement's value.
			Plan p = new PlanTemp(this.prog, typeof (OInteger));
			
			prog.addCommand(line, new CMDFork(p));

			return p;
		}




		/// <summary>
		/// Shared by inc and dec; returns the operand Plan itself.
		/// </summary>
		public Plan doIncDec(string line, CMDIncDec.Mode mode) {
			if (!pars.checkBraceEnd(line)) return null;
			
			var param = bodypars.parseParameters(Parser.extractParams(line));
			if (param.Count != 1) throw new Exception("Invalid number of parameters");

			Plan var = param[0];
			
			prog.addCommand(line, new CMDIncDec(var, mode));

			return var;
		}

		public Plan doInc(string line) {
			return doIncDec(line, CMDIncDec.Mode.inc);
		}

		public Plan doDec(string line) {
			return doIncDec(line, CMDIncDec.Mode.dec);
		}		
	}
}

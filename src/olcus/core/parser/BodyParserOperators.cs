/*
 * Turns one source line into commands on prog and returns the Plan holding its value. A single '='
 * makes an assignment. Otherwise ultraParse cuts the line into alternating operand strings and
 * operator tokens. solve then repeatedly reduces the tightest-binding leftmost operator into a
 * command whose result lands in a new PlanTemp, which replaces that operator and its operands in
 * the list. Because commands are appended as they are reduced, the generated code evaluates
 * subexpressions in precedence order. Both search helpers rebuild the operator table from
 * getOpSearchHelp on every call.
 */
using System;
using bridenex.support;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;
using System.Collections;
using System.Collections.Generic;

namespace bridenex.olcus.core.parser
{
	public class BodyParserOperators : BodyParserPlugin
	{
		public override Plan parse(string line)
		{
			Plan ret=null;
			// first check for assignments, which are denoted by a single equal sign
			int posA=Tools.indexWithQuotes(line, 0, "=");
			// An '=' directly after '>', '<' or '!' belongs to a comparison, not an assignment.
			if (posA>0 && (line[posA-1]=='>' || line[posA-1]=='<' || line[posA-1]=='!'))
				posA=-1;
			// '==' and a trailing '=' are not assignments either. doAssignment may still return
			// null, and then operator parsing is tried.
			if (posA>-1 && posA+1<line.Length && !line.Substring(posA+1,1).Equals("="))
				ret=doAssignment(line, posA, "=");

			if (ret==null)
				if (findNext(line)!=null)
				{
					ArrayList lst=new ArrayList();
					ultraParse(lst, line);
					return solve(lst);
				}
			// Null when the line has neither an assignment nor an operator.
			return ret;
		}

		public void ultraParse(ArrayList arr, string line) 
		{
			// Searches the lowercased line but splits the original text at the found index, so
			// operand text keeps its case.
			OpSearchHelp osh=findNext(line.ToLower());
			if (osh!=null) 
			{
				// split 
				string[] spl=Tools.splitAtPos(line, osh.idx, osh.op);
				// Only a NOT may have nothing on its left. For "not a and b" the list becomes
				// "not", " a ", "and", " b".
				if ((!"".Equals(spl[0])) || (!osh.useclass.Equals(typeof(CMDNot))))
					arr.Add(spl[0]);
				arr.Add(osh.op);
				// recursively continue
				ultraParse(arr, spl[1]);
			} 
			else 
			{
				arr.Add(line);
			}
		}

		/// <summary>
		/// For that list, NOT binds at 9, above "and" at 7, so it is reduced first. That gives
		/// temp, "and", " b", and the next pass reduces the "and".
		/// </summary>
		public Plan solve(ArrayList arr) 
		{
			OpSearchHelp osh=findNextRelevant(arr);
			if (osh==null)
				throw new Exception("invalid equasion, no operator found.");

			if (osh.useclass.Equals(typeof(CMDNot)))
				return solveNot(osh, arr);
			else
				return solveTwoOp(osh, arr);
		}

		public Plan solveNot(OpSearchHelp op, ArrayList arr) 
		{
			if (op.idx==arr.Count)
				throw new Exception("No right operator found for NOT operation");
			object right=arr[op.idx+1];
			// Built before parsing, so the command text shows the source operand.
			string exprString="not "+right;

			// An operand already reduced into a Plan (a PlanTemp, say) is used as it is. Only raw
			// strings are parsed.
			if (!typeof(Plan).IsAssignableFrom(right.GetType()))
				right=pars.parseLine(right as string);
			Plan rightop=(Plan)right;
			if (rightop is PlanVoid)
				throw new Exception("NOT operator could not be resolved. ("+exprString+")");

			Plan ret=new PlanTemp(prog, typeof(OBoolean));
			prog.addCommand(exprString, new CMDNot(ret, rightop));

			// Removes the operator and its operand and puts the temp at the operator's place; the
			// recursion ends when only the temp is left.
			arr.RemoveRange(op.idx, 2);
			if (arr.Count>0)
			{
				arr.Insert(op.idx, ret);
				return solve(arr);
			}
			else
				return ret;
		}

		public Plan solveTwoOp(OpSearchHelp op, ArrayList arr) 
		{
			if (op.idx-1<0)
				throw new Exception("No left operator found for "+op.op+" operation");
			if (op.idx==arr.Count)
				throw new Exception("No right operator found for "+op.op+" operation");
			object left=arr[op.idx-1];
			object right=arr[op.idx+1];
			string exprString=left + " " + op.op + " " + right;

			if (!typeof(Plan).IsAssignableFrom(left.GetType()))
				left=pars.parseLine(left as string);
			if (!typeof(Plan).IsAssignableFrom(right.GetType()))
				right=pars.parseLine(right as string);			
			Plan leftop=(Plan)left;
			Plan rightop=(Plan)right;

			if (leftop is PlanVoid)
				throw new Exception("Left operator could not be resolved. ("+exprString+")");
			if (rightop is PlanVoid)
				throw new Exception("Right operator could not be resolved. ("+exprString+")");

			Plan ret=doCalc(exprString, leftop, rightop, op.mode, op.useclass);
			ret.setName("tmp"+exprString);

			// Left operand, operator and right operand (three entries from idx-1) collapse into
			// the one temp.
			arr.RemoveRange(op.idx-1, 3);
			if (arr.Count>0)
			{
				arr.Insert(op.idx-1, ret);
				return solve(arr);
			}
			else
				return ret;
		}

		public Plan doCalc(string line, Plan o1, Plan o2, object mode, Type useclass)
		{
			Command c=null;
			Plan ret=null;
			if (useclass.Equals(typeof(CMDCalc)))
			{ // calculate
				// A calculation's result type is the stronger of the two operand types; null from
				// the converter means there is no common type.
				Type target=OVarConverter.get().determineStrongerType(o1,o2);
				if (target==null)
					throw new Exception("The variable Types "+o1.getVarType()+" and "+o2.getVarType()+ " are incompatible.");
				ret=new PlanTemp(prog, target);

				c=new CMDCalc(ret, o1, o2, (CMDCalc.Mode)mode);
			}
			if (useclass.Equals(typeof(CMDCompare)))
			{ // compare
				// Comparisons and the logic operators both yield an OBoolean temp, after checking
				// that the operand types are compatible.
				ret=new PlanTemp(prog, typeof(OBoolean));
				if (!OVarConverter.get().isCompatible(o2,o1))
				{
					throw new Exception("The variable Types "+o1.getVarType()+" and "+o2.getVarType()+ " are incompatible.");
				}

				c=new CMDCompare(ret, o1, o2, (CMDCompare.Mode)mode);
			}
			if (c==null)
				throw new Exception("Unknown useclass "+useclass.Name);
			// The command is appended after those of its operands, so the operands are computed
			// first at run time.
			prog.addCommand(line, c);
			return ret;
		}

		/// <summary>
		/// Only string entries equal to an operator count; Plans from earlier reductions are
		/// skipped. The highest precedence wins, and among equals the leftmost, so "a - b + c"
		/// reduces "-" first and evaluates left to right.
		/// </summary>
		public OpSearchHelp findNextRelevant(ArrayList lst) 
		{
			OpSearchHelp ret=null;
			List<OpSearchHelp> lstOp=getOpSearchHelp();
			foreach (OpSearchHelp e in lstOp) 
			{
				// reset idx
				e.idx=-1;
				for (int i=0; i<lst.Count && e.idx==-1; i++)
				{
					if (!lst[i].GetType().Equals(typeof(string)))
						continue;
					string str=(string)lst[i];

					if (!e.op.Equals(lst[i]))
						continue;

					e.idx=i;
				}
			}

			int low=0;
			int lowIdx=-1;
			foreach (OpSearchHelp e in lstOp) 
			{
				if (e.idx==-1)
					continue;
				if (e.val>low) 
				{
					lowIdx=e.idx;
					low=e.val;
					ret=e;
				}
				if (e.val==low) 
				{
					if (e.idx<lowIdx) 
					{
						lowIdx=e.idx;
						ret=e;
					}
					if (e.idx==lowIdx && e.op.Length>ret.op.Length)
					{
						lowIdx=e.idx;
						ret=e;
					}
					
				}
			}

			return ret;
		}

		/// <summary>
		/// Word operators use the isolated quoted search and symbol operators the plain quoted
		/// search. Either way the earliest position wins.
		/// </summary>
		public OpSearchHelp findNext(string line) 
		{
			OpSearchHelp ret=null;
			List<OpSearchHelp> lst=getOpSearchHelp();
			foreach (OpSearchHelp e in lst) 
			{
				if (Tools.isAlphaNum(e.op))
					e.idx=Tools.indexWithQuotesIsolated(line.ToLower(), 0, e.op);
				else
					e.idx=Tools.indexWithQuotes(line.ToLower(), 0, e.op);
			}

			int low=Int32.MaxValue;
			foreach (OpSearchHelp e in lst) 
			{
				if (e.idx==-1)
					continue;
				if (e.idx<low) 
				{
					low=e.idx;
					ret=e;
				}
				// Ties at one position go to the longer token, whatever the table order. In "a<=b"
				// both "<" and "<=" sit at index 1 and "<=" is chosen; likewise "!=" wins over
				// "!".
				if (e.idx==low && e.op.Length>ret.op.Length)
				{
					low=e.idx;
					ret=e;
				}
			}

			return ret;
		}

		public Plan doAssignment(string line, int idx, string type) 
		{
			string[] tst=Tools.splitAtPos(line, idx, type);
			// A space left of the '=' outside quotes means this is not a plain assignment, as in
			// "x y = 3", and null sends parse back to operator handling. Trim removes the outer
			// spaces, so "x = 3" still passes.
			if (Tools.indexWithQuotes(tst[0].Trim(), 0, " ")!=-1)
				return null;
			Plan to=bodypars.parse(tst[0]);
			Plan from=bodypars.parse(tst[1]);

			if (to is PlanArray)
				return BodyParserArrays.doArrayIndexAssignment(prog, line, to, from);

			prog.addCommand(line, new CMDAssignment(from, to));
			// The target is returned, so the assigned variable stands for the line's value.
			return to;
		}

		/// <summary>
		/// Higher values bind tighter: 10 for * and /, 9 for + - and NOT, 8 for comparisons, 7 for
		/// logic. Because a new list is built on every call, the idx fields can be changed freely.
		/// </summary>
		public List<OpSearchHelp> getOpSearchHelp()
		{
			// Here '^' is exclusive or, not a power. The NOT entries pass mode 0 because solveNot
			// reads no mode. Two-character tokens need no ordering before one-character ones,
			// since findNext settles ties by length.
			List<OpSearchHelp> lstOp=new List<OpSearchHelp>();
			// Multiplication
			lstOp.Add(new OpSearchHelp("*", 10, CMDCalc.Mode.mul, typeof(CMDCalc)));
			// Division
			lstOp.Add(new OpSearchHelp("/", 10, CMDCalc.Mode.div, typeof(CMDCalc)));
			// Addition
			lstOp.Add(new OpSearchHelp("+", 9, CMDCalc.Mode.add, typeof(CMDCalc)));
			// Subtraction
			lstOp.Add(new OpSearchHelp("-", 9, CMDCalc.Mode.sub, typeof(CMDCalc)));
			// ==
			lstOp.Add(new OpSearchHelp("==", 8, CMDCompare.Mode.equals, typeof(CMDCompare)));
			// !=
			lstOp.Add(new OpSearchHelp("!=", 8, CMDCompare.Mode.unequal, typeof(CMDCompare)));
			// <>
			lstOp.Add(new OpSearchHelp("<>", 8, CMDCompare.Mode.unequal, typeof(CMDCompare)));
			// and
			lstOp.Add(new OpSearchHelp("and", 7, CMDCompare.Mode.and, typeof(CMDCompare)));
			// or
			lstOp.Add(new OpSearchHelp("or", 7, CMDCompare.Mode.or, typeof(CMDCompare)));
			// xor
			lstOp.Add(new OpSearchHelp("xor", 7, CMDCompare.Mode.xor, typeof(CMDCompare)));
			// and
			lstOp.Add(new OpSearchHelp("&&", 7, CMDCompare.Mode.and, typeof(CMDCompare)));
			// or
			lstOp.Add(new OpSearchHelp("||", 7, CMDCompare.Mode.or, typeof(CMDCompare)));
			// xor
			lstOp.Add(new OpSearchHelp("^^", 7, CMDCompare.Mode.xor, typeof(CMDCompare)));
			// >=
			lstOp.Add(new OpSearchHelp(">=", 8, CMDCompare.Mode.greaterorequal, typeof(CMDCompare)));
			// <=
			lstOp.Add(new OpSearchHelp("<=", 8, CMDCompare.Mode.lessorequal, typeof(CMDCompare)));
			// and
			lstOp.Add(new OpSearchHelp("&", 7, CMDCompare.Mode.and, typeof(CMDCompare)));
			// or
			lstOp.Add(new OpSearchHelp("|", 7, CMDCompare.Mode.or, typeof(CMDCompare)));
			// xor
			lstOp.Add(new OpSearchHelp("^", 7, CMDCompare.Mode.xor, typeof(CMDCompare)));
			// <
			lstOp.Add(new OpSearchHelp("<", 8, CMDCompare.Mode.less, typeof(CMDCompare)));
			// >
			lstOp.Add(new OpSearchHelp(">", 8, CMDCompare.Mode.greater, typeof(CMDCompare)));
			// not
			lstOp.Add(new OpSearchHelp("not", 9, 0 , typeof(CMDNot)));
			// !
			lstOp.Add(new OpSearchHelp("!", 9, 0 , typeof(CMDNot)));
			return lstOp;
		}
		
	}
}

/*
 * Parser plugin that turns array expressions into plans. "name[index]" becomes a PlanArray.
 * "name.len", "name.remove(i)", "name.contains(i)" and "name.add(i,v)" each append a CMDArray to
 * the program and return a PlanTemp as the expression's value. The array name, the index and the
 * parameters are parsed again through bodypars, so nested expressions go back through the general
 * body parser. A null result means the text is not an array expression here, while exceptions
 * report array syntax that matched but is invalid.
 */
using System;
using System.Collections.Generic;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.commands;
using bridenex.support;

namespace bridenex.olcus.core.parser
{
    public class BodyParserArrays : BodyParserPlugin
    {
        public override Plan parse(string line)
        {
            Plan p = null;
            string phrase = line.ToLower();

            // Brackets are tried first, so "a[b.len]" becomes an index reference whose index
            // "b.len" is parsed recursively.
            if (p == null) p = checkForArrayIndexReferences(line);
            if (p == null) p = checkForArrayCommands(line);

            return p;
        }

        /// <summary>
        /// parses list[index] directives, i.e. arrays
        /// </summary>
        /// <param name="line">line to extract data out of</param>
        /// <returns>plan for array</returns>
        /// <exception cref="System.Exception">when array name is invalid or a reference is invalid</exception>
        public Plan checkForArrayIndexReferences(String line)
        {
            int o = line.IndexOf("[");
            int c = line.IndexOf("]");

            // Uses the first '[' and first ']', and the ']' must be the last character. "a[1]"
            // gives name "a" and index "1", while "a[1]x" and nested "a[b[1]]" return null.
            if (o == -1 || c == -1) return null;
            if (c != line.Length - 1) return null;

            String name = line.Substring(0, o);
            // Names rejected by Tools.isAlphaNum return null here rather than throwing.
            if (!Tools.isAlphaNum(name)) return null;

            String index = line.Substring(o + 1, c - o - 1).Trim();

            Plan arrayObject = bodypars.parse(name);
            Plan refPlan = bodypars.parse(index);

            // Once the bracket syntax has matched, failures throw instead of returning null.
            if(arrayObject==null) throw new Exception("Unknown array name "+name+" before [] syntax");
            if(refPlan==null) throw new Exception("Invalid array index "+index+" for array "+name +"[]");

            // Passes only when the plan's declared type is OArray or a type OArray derives from.
            if (!arrayObject.getVarType().IsAssignableFrom(typeof(OArray)))
            {
                throw new Exception("Referenced variable is not an array. [] parameters can only apply to arrays.");
            }

            PlanArray pl = new PlanArray(prog,arrayObject,refPlan);
            return pl;
        }

        /// <summary>
        /// Accepts only a PlanArray destination. It splits that destination into its origin and
        /// index plans and queues a doAssign CMDArray that writes src there. The returned OString
        /// temp is the expression's value.
        /// </summary>
        public static Plan doArrayIndexAssignment(Program prog, String line, Plan dst, Plan src)
        {
            if (!(dst is PlanArray))
                throw new Exception("Array index assignments can only be done to array indexes");

            PlanArray pla = dst as PlanArray;

            Plan origin = pla.getArrayOrigin();
            Plan index = pla.getArrayIndex();
            Plan ret = new PlanTemp(prog, typeof(OString));
            prog.addCommand(line, new CMDArray(ret, origin, index, src,CMDArray.ArrayCmdType.doAssign));
            return ret;
        }

        public Plan checkForArrayCommands(String line)
        {
            // Splits at the first dot, so "a.add(x.y,1)" gives name "a" and command "add(x.y,1)".
            int start = line.IndexOf(".");
            if (start == -1) return null;

            String name = line.Substring(0, start);
            if (!Tools.isAlphaNum(name)) return null;

            String cmd = line.Substring(start + 1);
            // isArrayCommand tests the prefixes case-sensitively, so only lowercase command words
            // get past this point.
            if (!isArrayCommand(cmd)) return null;

            Plan arr = bodypars.parse(name);
            // A variable that is not an array returns null here, unlike the index syntax, which
            // throws.
            if (!arr.getVarType().IsAssignableFrom(typeof(OArray))) return null;

            // This is a prefix match, so "a.len" and "a.length" both reach doLen.
            if (cmd.ToLower().StartsWith("len"))
                return doLen(line, arr);

            if (cmd.ToLower().StartsWith("remove("))
                return doRemove(cmd, arr);

            if (cmd.ToLower().StartsWith("contains("))
                return doContains(cmd, arr);

            if (cmd.ToLower().StartsWith("add("))
                return doAdd(cmd, arr);

            // Reached when a command word matched without its parenthesis, e.g. "a.add".
            return null;
        }

        public static bool isArrayCommand(String line)
        {
            if (line.StartsWith("len")) return true;
            if (line.StartsWith("contains")) return true;
            if (line.StartsWith("remove")) return true;
            if (line.StartsWith("add")) return true;
            return false;
        }

        /// <summary>
        /// Queues a doLen command with the whole line as its source text. The OInteger temp is
        /// returned as the expression's value.
        /// </summary>
        public Plan doLen(String line, Plan arr)
        {
            Plan ret = new PlanTemp(prog, typeof(OInteger));
            prog.addCommand(line, new CMDArray(ret, arr,CMDArray.ArrayCmdType.doLen));
            return ret;
        }

        public Plan doRemove(String line, Plan arr)
        {
            // Each parameter text becomes a plan through bodypars, and exactly one is required.
            List<Plan> parameters = bodypars.parseParameters(Parser.extractParams(line));
            if (parameters.Count != 1) throw new Exception("Invalid number of parameters, syntax is array.remove(index)");
            Plan ret = new PlanTemp(prog, typeof(OBoolean));
            Plan index = parameters[0];
            // Remove has no value operand, so that slot is null, and the result temp is OBoolean.
            prog.addCommand(line, new CMDArray(ret, arr,index,null, CMDArray.ArrayCmdType.doRemove));
            return ret;
        }

        public Plan doContains(String line, Plan arr)
        {
            List<Plan> parameters = bodypars.parseParameters(Parser.extractParams(line));
            if (parameters.Count != 1) throw new Exception("Invalid number of parameters, syntax is array.contains(index)");
            Plan ret = new PlanTemp(prog, typeof(OBoolean));
            Plan index = parameters[0];
            // Same shape as remove, with the doContains command type.
            prog.addCommand(line, new CMDArray(ret, arr,index,null, CMDArray.ArrayCmdType.doContains));
            return ret;
        }

        public Plan doAdd(String line, Plan arr)
        {
            List<Plan> parameters = bodypars.parseParameters(Parser.extractParams(line));
            if (parameters.Count != 2) throw new Exception("Invalid number of parameters, syntax is add(index, value)");
            Plan ret = new PlanTemp(prog, typeof(OString));
            Plan index = parameters[0];
            Plan value = parameters[1];
            // add(index, value) queues the same doAssign command as an index assignment, with an
            // OString result temp.
            prog.addCommand(line, new CMDArray(ret, arr,index,value, CMDArray.ArrayCmdType.doAssign));
            return ret;
        }
    }
}

/*
 * Recognizes script lines of the form alias.method(args) on a declared plugin object, finds the
 * matching plugin method by reflection, and appends a command that calls it, returning a Plan for
 * the call's result. parse first treats a bare alias as a reference to the plugin itself.
 * Otherwise it splits the line at the dot and brackets, looks the alias up in the declare section,
 * and routes setevent calls to parseSetEvent. getMethod resolves the method, trying exact
 * signatures before scored best fits, each with and without a leading Context parameter. The
 * static helpers build the error texts that list argument and overload types.
 */
using System;
using System.Collections.Generic;
using System.Text;
using bridenex.olcus.core.pluginmanager;
using System.Reflection;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;
using bridenex.support;
using bridenex.olcus.core.commands;
using bridenex.olcus.plugins;
using System.Collections;

namespace bridenex.olcus.core.parser
{
    public class BodyParserFunctions : BodyParserPlugin
    {
        /// <summary>
        /// The declare section, fetched from the parser by getDeclarer on first use and kept for
        /// later calls.
        /// </summary>
        private ParseSectionDeclare declare = null;
        /// <summary>
        /// Analyzes a line for a function statement, if so, will return a Plan
        /// </summary>
        /// <param name="line">The line to be analyzed</param>
        /// <returns>A valid Plan or an exception</returns>
        public override Plan parse(string line)
        {
            //if a plugin Reference is used...
            if (getDeclarer().containsAlias(line.ToLower()))
                return checkPluginReference(line.ToLower());
            //First check for Syntax
            int indexOfPoint = Tools.indexWithQuotes(line, 0, '.');
            // Each search starts after the previous mark. If no dot is found, indexOfPoint is -1
            // and the bracket search starts at 0, but the check below rejects the line anyway.
            // Example: for "srv.open()" the dot is at 3, '(' at 8 and ')' at 9, giving alias
            // "srv", name "open" and empty parameters.
            int indexOfOpenBr = Tools.indexWithQuotes(line, indexOfPoint + 1, '(');
            int indexOfCloseBr = Tools.indexWithQuotes(line, indexOfOpenBr + 1, ')');
            if (indexOfPoint == -1 || indexOfOpenBr == -1 || indexOfCloseBr == -1) return null;

            string alias = line.Substring(0, indexOfPoint);
            string name = line.Substring(indexOfPoint + 1, indexOfOpenBr - indexOfPoint - 1);
            string paras = line.Substring(indexOfOpenBr + 1, indexOfCloseBr - indexOfOpenBr - 1);

            // Returning null rather than throwing means this plugin does not claim the line as a
            // call.
            if (!Tools.isAlphaNum(alias)) return null;
            if (!Tools.isAlphaNum(name)) return null;
            // The comparison is exact and case-sensitive.
            if ("initializer".Equals(name)) throw new Exception("'initializer' is not a valid name for a method.");
            // The closing bracket must be the last character, so any text after the call makes the
            // line not a call.
            if (indexOfCloseBr != (line.Length - 1)) return null;

            //Check for function semantic

            if (!getDeclarer().containsAlias(alias))
            {
                //If its no array just throw an exception
                if (BodyParserArrays.isArrayCommand(name))
                    return null;
                throw new Exception("Unknown Object identifier " + alias);
            }

            Plugin function = getDeclarer().getObjectByAlias(alias);

            // setevent, matched in any case, goes to parseSetEvent, which reads its second
            // argument as code rather than as ordinary parameters.
            if ("setevent".Equals(name.ToLower()))
                return parseSetEvent(line,function,paras);

            // Each argument becomes a Plan, and its type drives overload selection below.
            List<Plan> paraArray = bodypars.parseParameters(paras);

            //Try to find a method with defined name and signature
            MethodInfo mi = BodyParserFunctions.getMethod(function.GetType(),name,paraArray);
            
            
            if (mi == null)
            {
                // There are two error texts: one when no method of that name exists in any case,
                // and one listing the available overloads when the name exists but no signature
                // fits.
                if (!BodyParserFunctions.checkMethodIgnoreCase(function.GetType(), name))
                {
                    throw new Exception("No method '" + name + "' defined in "+function.GetType().Name+" plugin '" + alias + "'");
                }
                else
                {
                    throw new Exception("No valid overload found for method '" + name + "' with parameters (" +
                        BodyParserFunctions.oPlanListTypesToString(paraArray) + ").\r\nAvailable are:\r\n" + BodyParserFunctions.listMethods(function.GetType(), name));
                }
            }

            // The temporary Plan is typed by the chosen method's return type. The command,
            // registered under the source line, receives the plugin, the method, the argument
            // Plans and this result Plan.
            Plan ret = new PlanTemp(prog, mi.ReturnType);
            prog.addCommand(line, new CMDMethodWrapper(function, mi, paraArray, ret));
            return ret;
        }

        /// <summary>
        /// Expects the lower-cased line, already known to the declare section as an alias.
        /// </summary>
        private Plan checkPluginReference(String line)
        {
            Plugin plug = getDeclarer().getObjectByAlias(line);
            OVariable tmp = new OPlugin(plug);
            Plan ret = new PlanConstant(prog, tmp);
            return ret;
        }

        private ParseSectionDeclare getDeclarer()
        {
            if (declare == null)
                declare = (ParseSectionDeclare)pars.getSectionPlugin("declare");
            return declare;
        }

        /// <summary>
        /// Formats arguments for error messages as 'name':Type, space-separated, dropping a leading
        /// O only from script variable types. Example: a Plan x of type OInteger gives 'x':Integer.
        /// </summary>
        public static string oPlanListTypesToString(List<Plan> paras)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Plan pl in paras)
            {
                if (sb.Length > 0) sb.Append(" ");
                string parStr = pl.getVarType().Name;
                if (typeof(OVariable).IsAssignableFrom(pl.getVarType()))
                {
                    if (parStr.StartsWith("O"))
                        parStr = parStr.Substring(1);
                }
                sb.Append("'" + pl.getName() + "':" + parStr);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Lists every overload whose name matches, ignoring case, one per line. Context parameters
        /// are left out of the text, so an overload with a leading Context and one without can
        /// print identically; the found list keeps only the first such line.
        /// </summary>
        public static string listMethods(Type typ, string methodname)
        {
            ArrayList found = new ArrayList();
            StringBuilder ret = new StringBuilder();
            foreach (MethodInfo mi in typ.GetMethods())
            {
                if (mi.Name.ToLower().Equals(methodname.ToLower()))
                {
                    StringBuilder retnew = new StringBuilder();
                    retnew.Append(mi.Name);
                    retnew.Append("(");
                    retnew.Append(methodTypesToString(mi));
                    retnew.Append(")\r\n");
                    if (!found.Contains(retnew.ToString()))
                    {
                        ret.Append(retnew);
                        found.Add(retnew.ToString());
                    }
                }
            }
            return ret.ToString();
        }
        public static bool checkMethodIgnoreCase(Type typ, string methodname)
        {
            foreach (MethodInfo mi in typ.GetMethods())
            {
                if (mi.Name.ToLower().Equals(methodname.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Context parameters are omitted because getMethod supplies them itself. Example:
        /// f(Context c, OInteger n) prints as n:Integer.
        /// </summary>
        public static string methodTypesToString(MethodInfo meth)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ParameterInfo pi in meth.GetParameters())
            {
                if (!pi.ParameterType.Equals(typeof(Context)))
                {
                    if (sb.Length > 0) sb.Append(" ");
                    string parStr = pi.ParameterType.Name;
                    if (typeof(OVariable).IsAssignableFrom(pi.ParameterType))
                    {
                        if (parStr.StartsWith("O"))
                            parStr = parStr.Substring(1);
                    }
                    sb.Append(pi.Name + ":" + parStr);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates a MethodInfo by analyzing the type and name of the method and according to the parameters.
        /// The parameters passed need to correspond to the signature defined in the plugin method definition in the plugin library (DLL)
        /// This is the main method fetching mechanism used!
        /// </summary>
        /// <param name="typ">The class type of the plugin being queried</param>
        /// <param name="name">Method name</param>
        /// <param name="paraArray">The parameters being passed by the olcus code</param>
        /// <returns>A method info object</returns>
        public static MethodInfo getMethod(Type typ, String name, List<Plan> paraArray)
        {
            MethodInfo mi = null;
            //First try without context
            if (mi == null)
            {
                // Pass 1: the argument types must equal the parameter types exactly, in order.
                List<Type> types = Plan.oPlanListToTypesArray(paraArray);
                Type[] typa = ClsTools.typeArrayListToArray(types);
                mi = PluginManager.get().getMethod(typ, name, typa);
            }
            //Second try with context
            if (mi == null)
            {
                // Pass 2: the same exact match, but with Context as an extra first parameter that
                // the script does not write.
                List<Type> types = new List<Type>();
                types.Add(typeof(Context));
                types.AddRange(Plan.oPlanListToTypesArray(paraArray));
                Type[] typa = ClsTools.typeArrayListToArray(types);
                mi = PluginManager.get().getMethod(typ, name, typa);
            }
            //Next (third) try without context
            if (mi == null)
            {
                // Pass 3: a scored match via getBestFit, which also accepts convertible variable
                // types.
                List<Type> types = Plan.oPlanListToTypesArray(paraArray);
                mi = getBestFit(typ, name, types);
            }
            //Lastly try with context
            if (mi == null)
            {
                // Pass 4: a scored match with the leading Context. Any exact match from the first
                // two passes is taken before scoring starts.
                List<Type> types = new List<Type>();
                types.Add(typeof(Context));
                types.AddRange(Plan.oPlanListToTypesArray(paraArray));
                mi = getBestFit(typ, name, types);
            }


            return mi;
        }

        public static MethodInfo getBestFit(Type typ, String name, List<Type> paraArray)
        {
            // The candidates are all methods whose name matches, ignoring case. Only those with as
            // many parameters as supplied types are scored.
            List<MethodInfo> mis = PluginManager.get().getMethods(typ, name);
            int bestMatch = 0;
            MethodInfo bestMatchMi = null;
            foreach (MethodInfo mi in mis)
            {
                int ok = 0;
                if (mi.GetParameters().Length != paraArray.Count)
                    continue;
                bool go = false;
                ParameterInfo[] pis = mi.GetParameters();
                for (int i = 0; i < paraArray.Count; i++)
                {
                    // A Context in the same position on both sides adds 15 and needs no
                    // conversion.
                    if(typeof(Context).Equals(pis[i].ParameterType)&&typeof(Context).Equals(paraArray[i])){
                        ok += 15;
                    }else{
                        // A non-variable parameter type disqualifies the overload unless both
                        // sides are Context, and so does a Context argument against a variable
                        // parameter.
                        if (!typeof(OVariable).IsAssignableFrom(pis[i].ParameterType))
                        {
                            go = true;
                        }
                        else
                        {
                            if (paraArray[i].Equals(typeof(Context))){
                                go = true;
                            }
                            else
                            {
                                // Both types are instantiated so the converter can compare real
                                // variable objects; each must be constructible through
                                // OVariable.instanceClass.
                                OVariable pi = (OVariable)OVariable.instanceClass(pis[i].ParameterType);
                                OVariable pa = (OVariable)OVariable.instanceClass(paraArray[i]);
                                // Example: identical types score 10, plus 5 if compatible; a
                                // merely convertible type scores 5; any other type disqualifies
                                // the overload.
                                if (pi.GetType().Equals(pa.GetType())) ok += 10;
                                if (OVarConverter.get().isCompatible(pa, pi)) ok += 5;
                                else if (!pi.GetType().Equals(pa.GetType())) go = true;
                            }
                        }
                    }
                }
                // The comparison is strict, so on equal scores the first candidate in reflection
                // order stays. A total of 0, as with zero parameters, never selects a method, so
                // parameterless methods are found only by the exact passes.
                if (go || (ok <= bestMatch)) continue;
                bestMatch = ok;
                bestMatchMi = mi;
            }
            return bestMatchMi;
        }

        /// <summary>
        /// Rearranges set event command to accept a set event command that looks like
        /// obj.setevent(eventname,onlanguagesyntax)
        /// </summary>
        /// <param name="line"></param>
        /// <param name="obj"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Plan parseSetEvent(string line,Plugin obj,string parameters)
        {
            // Exactly two raw argument strings are required. The first is trimmed, lower-cased and
            // unquoted before it is looked up as an event on the plugin.
            ArrayList paras = Parser.extractParamsArray(parameters);
            if (paras.Count != 2)
                throw new Exception("Invalid number of Parameters. call is EventName, SubName.");
            String evName = ((String)paras[0]).Trim();
            Event eve = obj.getEvent(Tools.unquote(evName.ToLower()));
            if (null == eve)
                throw new Exception("Plugin-Event '" + evName + "' could not be found for this object.");
            String evPara = ((String)paras[1]).Trim();
            Plan evCode = null;
            // The handler argument is first parsed as an expression. If that throws, the same text
            // is quoted and parsed again, so a bare name is taken as a string literal.
            try
            {
                evCode = pars.parseLine(evPara);
            }
            catch (Exception)
            {
                evCode = pars.parseLine(Tools.quote(evPara));
            }
            // The command is registered under the source line, and the call itself yields a void
            // Plan.
            CMDSetEvent ret = new CMDSetEvent(evCode,eve);
            prog.addCommand(line, ret);
            return Plan.getVoid();
        }
    }
}

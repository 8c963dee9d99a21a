/*
 * Parses the body section of a script into plans and then checks the resulting command list. parse
 * tries, in order, a fully parenthesised expression, each registered body parser plugin, a global
 * variable alias and finally a constant, and it throws if none of them matches. After parsing,
 * satisfyCommands walks the program's code: it initializes jump-style commands, rejects if, else
 * and while commands whose target was never set, and scans each sub for a return. init must run
 * before parse, because it fills the parser list from PluginManager.
 */
using System;
using System.Collections.Generic;
using bridenex.olcus.plugins;
using bridenex.olcus.core.variables;
using bridenex.support;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.parser;
namespace bridenex.olcus.core.parser
{
    public class ParseSectionBody:ParseSectionPlugin 
	{
        private List<BodyParserPlugin> bodyParsers = null;
        private ParseSectionGlobal globalVars = null;
        public ParseSectionBody():base()
		{
			keyword = "body";
		}
        public override void init()
        {
            bodyParsers = new List<BodyParserPlugin>();

            foreach (BodyParserPlugin plug in PluginManager.get().getParserBodyPlugins())
                addPlugin(plug);
        }

        /// <summary>
        /// Any failure is rethrown with the command's script line prefixed, as "Line N: Postcheck
        /// Exception: ...".
        /// </summary>
        public override void satisfyCommands()
        {
            foreach (Command cmd in prog.getCode())
            {
                try
                {
                // Types are matched exactly with GetType().Equals, so subclasses of these commands
                // are not handled here.
                if (cmd.GetType().Equals(typeof(CMDGoto)))
                    (cmd as CMDGoto).initialize();
                if (cmd.GetType().Equals(typeof(CMDGosub)))
                    (cmd as CMDGosub).initialize();
                if (cmd.GetType().Equals(typeof(CMDSetEvent)))
                    (cmd as CMDSetEvent).initialize();
                if (cmd.GetType().Equals(typeof(CMDOnException)))
                    (cmd as CMDOnException).initialize();

                if (cmd.GetType().Equals(typeof(CMDIf)))
                    if (!(cmd as CMDIf).isGotoSet())
                        condException(cmd);
                if (cmd.GetType().Equals(typeof(CMDElse)))
                    if (!(cmd as CMDElse).isGotoSet())
                        condException(cmd);
                if (cmd.GetType().Equals(typeof(CMDWhile)))
                    if (!(cmd as CMDWhile).isGotoSet())
                        condException(cmd);
                    // Each sub is scanned with only an end checker, which logs a warning when no
                    // return is found.
                    if (cmd.GetType().Equals(typeof(CMDSub)))
                        checkSub(prog, cmd, null, new SubEndChecker(checkForReturn),null);
                }
                catch(Exception ex)
                {
                    throw new Exception("Line "+cmd.lineno +": Postcheck Exception: "+ex.Message);
                }
                    
            }
        }
        /// <summary>
        /// Only logs a warning; a sub without a return does not stop parsing.
        /// </summary>
        private void checkForReturn(Command startcmd,int idx, int ifignore, bool returnFound,Object flex)
        {
            if(!returnFound)
                Logger.get().log(Logger.WARNING,"No final return Statement found in sub:"+startcmd.line+" in line "+startcmd.lineno);
        }
        /// <summary>
        /// Scans forward from the command's code position and tracks if/while nesting depth. It
        /// stops at the first CMDEnd at depth zero, at any CMDReturn, or at the end of the code.
        /// subcheck runs for each inspected command, and subendcheck runs once with the final
        /// position, depth and return flag.
        /// </summary>
        public static void checkSub(Program prog,Command cmd,SubChecker subcheck,SubEndChecker subendcheck,Object  flex)
        {
            // A command with lineno 0 is skipped without calling either checker.
            if(cmd.lineno==0)
                return;
            int pos = cmd.mycodepos;
            bool findEnd=false;
            bool returnFound = false;
            int ifcount = 0;
            // A return nested inside an if still stops the scan: for "sub, if, return, endif, end"
            // the loop ends on the return at depth 1 with returnFound true, so no warning is
            // logged.
            while(pos < prog.getCode().Count &&!findEnd &&!returnFound)
            {
                Command inspected = prog.getCode()[pos];
                // The depth is tested before the current command adjusts it, so a CMDEnd inside an
                // if or while does not end the scan.
                if(ifcount==0)
                    if(inspected.GetType().Equals(typeof(CMDEnd)))
                        findEnd=true;

                if (inspected.GetType().Equals(typeof(CMDIf)))
                    ifcount++;
                if(inspected.GetType().Equals(typeof(CMDEndIf)))
                    ifcount--;
                if(inspected.GetType().Equals(typeof(CMDWhile)))
                    ifcount++;
                if(inspected.GetType().Equals(typeof(CMDWend)))
                    ifcount--;
                if(inspected.GetType().Equals(typeof(CMDReturn)))
                    returnFound=true;
               
                if(subcheck!= null)
                    subcheck(inspected,pos,ifcount,returnFound,flex);
                pos++;
            }
            if(subendcheck!=null)
                subendcheck(cmd,pos,ifcount,returnFound,flex);

        }
        public void condException(Command cmd)
        {
            throw new Exception("Line " +cmd.lineno+ ": Unsatisfied " +cmd.name+ " command in line ('" +cmd.line+ "')");
        }
        /**
         *  plug must inherit from setParent() and init()
         */
        private void addPlugin(BodyParserPlugin plug)
        {
            // setParent comes before init, so the plugin already has its parent during
            // initialization.
            plug.setParent(this);
            bodyParsers.Add(plug);
            plug.init();
        }
        public override Plan parse(string line)
        {
            Plan retVal = null;
            string tline = line.Trim();
            // If the first ')' that Tools.indexWithQuotes finds after index 0 is the last
            // character, the outer parentheses are stripped and the inside is parsed: "(a)"
            // qualifies, while "(a)+(b)" does not.
            if (tline.StartsWith("(") && Tools.indexWithQuotes(tline, 1, ")") == tline.Length - 1)
                 return resolveBraces(line);

            // The first plugin that returns a plan wins; later plugins are still iterated but not
            // asked.
            foreach (BodyParserPlugin plg in bodyParsers)
                if (null == retVal)
                    retVal=plg.parse(line);
            
            if (null == retVal)
               retVal = checkGlobal(line);
            if (null == retVal)
                retVal = checkConstant(line);
            if (null == retVal)
				throw new Exception ("Uninterpretable command " + line);

            return retVal;
        }

        private Plan checkConstant(string line)
        {
            bridenex.olcus.core.variables.OVariable var = null;
            try
            {
				// Any conversion failure means the line is not a constant, which leads parse to
				// throw "Uninterpretable command".
				var = bridenex.olcus.core.variables.OVariable.convertToVariable (line);
            }
			catch 
            {
                return null;
            }
            Plan planC = new PlanConstant(prog,var);
            return planC;
        }

        private ParseSectionGlobal getGlobals()
        {
            // The global section is looked up once and cached.
            if (globalVars == null)
                globalVars = pars.getSectionPlugin("global") as ParseSectionGlobal;
            return globalVars;
        }
        private Plan checkGlobal(string line)
        {
            return getGlobals().getVariableByAlias(line.Trim());
        }
        /// <summary>
        /// Splits the argument text with Parser.extractParamsArray and parses each trimmed piece
        /// through parse, keeping their order.
        /// </summary>
        public List<Plan> parseParameters(string parm)
        {
            List<Plan> parameters = new List<Plan>();
            System.Collections.ArrayList strparams = Parser.extractParamsArray(parm);

            foreach(Object oa1 in strparams)
                {
				string a = (string)oa1;
                Plan pl = parse(a.Trim());
                if (pl == null)
                    throw new Exception("Unparseable Parameter '" + a + "'");
                parameters.Add(pl);
            }
            return parameters;
        }
    
        /// <summary>
        /// Drops the first and last characters and parses what remains recursively.
        /// </summary>
        private Plan resolveBraces(string line)
        {
            return parse(line.Substring(1, line.Length-2));
        }
    }
}

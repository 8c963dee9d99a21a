using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.commands;
using System.Reflection;
using bridenex.olcus.plugins;
using System.Windows.Forms;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.licensing;
using bridenex.support;

namespace bridenex.olcus.core.parser
{
    /// <summary>The root Parser class is responsible for the control of the interpretation process.
    /// <para> It initializes the program and then invokes the correct line parsers (varying between different plugins) </para>
    /// <para> It offers finalization-methods and aditional methods on the interpretation process.</para>
    /// </summary>
    public class Parser {
        
        /// <summary>This is the program created by the Parser
        /// </summary>
        public Program prog = null;

        /// <summary>Represents the current line number
        /// </summary>
        public int curLineNo = 0;
        /// <summary>
        /// Name of the file or pseudo-source being parsed; it is the name reported in a
        /// ParsingException and is swapped while an include is parsed.
        /// </summary>
        public String curName = null;

        /// <summary>
        /// Raw text of the line being parsed, kept so it can be inspected while parsing fails.
        /// </summary>
        public String curLine = null;

        /// <summary>A logger object to just log some infos.
        /// </summary>
        public Logger log = null;

        /// <summary>Holds all the loaded plugins of the Plugintype SectionParser
        /// </summary>
        private Hashtable sectionPlugins = null;

        /// <summary>The section parser that handles the lines of the current section
        /// </summary>
        private ParseSectionPlugin currentSectionParser = null;

        /// <summary>Constructor calls the initialize method
        /// </summary>
        /// <param name="log">A logger object to log system events</param>
        public Parser(Logger log) {
            this.log = log;
            // The parser is usable right after construction, because the initializer lines and the
            // licence check run here.
            initialize();
        }

        /// <summary> This method creates a fresh Program object, completly empty of any variables and commands. The method also loads up the commands, which are defined in
        /// the plugins
        /// </summary>
        private void initialize() {
            // Every parser owns exactly one Program, and the program holds a back reference to the
            // parser.
            prog = new Program();
            prog.setParser(this);

            sectionPlugins = new Hashtable();

            // Section plugins must be registered before the first parseLine, because checkSection
            // can only switch to keywords already in the table.
            List<ParseSectionPlugin> ss = PluginManager.get().getParserSectionPlugins();
            foreach (ParseSectionPlugin p in ss)
                addSectionPlugin(p);

            //Olcus has a starting point. The magic 'initializer' of a plugin basically just notifies the tool that this super-plugin is available
            curName = "initializer";
            curLine = "init";
            curLineNo = 0;

            //First the initializer point to force the start at the proper plugin
            parseLine("body");

            //Call the main
            parseLine("gosub(\"olcus.#main\")");
            parseLine("sub(\"olcus.#main\")");

            // The licence check runs after the program skeleton is built; a failure throws out of
            // the constructor, so no parser instance is ever returned.
            LicenseServer.@get().refresh();

            bool lic = LicenseServer.@get().checkLicensePath("core");
            if (!lic)
                throw new Exception("Licensing error");
        }

        /// <summary>Initializes the section parser and adds it to the table of available parsers.
        /// </summary>
        /// <param name="plug"></param>
        private void addSectionPlugin(ParseSectionPlugin plug) {
            plug.setParent(this);
            plug.init();
            // Hashtable.Add throws on a duplicate key, so two section plugins with the same
            // keyword stop initialization. Keys are matched against lower-cased lines, so keywords
            // need to be lower case to be reachable.
            sectionPlugins.Add(plug.getKeyword(), plug);
        }

        /// <summary>
        /// returns a plugin that is registered in the internal hastable. The Name of the plugin is its unique keyword.<para>
        /// Example: getSectionPlugin("function") will return the parser that cares for the decoration of traditional functioncalls</para>
        /// </summary>
        /// <param name="name">the unique Section string</param>
        /// <returns>the requested parser plugin</returns>
        public ParseSectionPlugin getSectionPlugin(String name) {
            if (!sectionPlugins.ContainsKey(name))
                throw new Exception("The Section Parser plugin " + name + " was not found, although it was required by this plugin.");
            return (ParseSectionPlugin)sectionPlugins[name];
        }

        /// <summary>Reads a file from the local filesystem stores the program-lines and calls the parse of each line.
        /// </summary>
        /// <param name="filename">The filename</param>
        /// <exception cref="ParsingException"></exception>
        /// <returns>returns a fully interpretated Program-object which can be given to the executer</returns>
        public Program parseFile(String filename) {
            // Only the file name without directory is kept, for error messages and the program
            // name.
            curName = Path.GetFileName(filename);
            StreamReader inp = null;
            try {
                prog.setName(curName);
                // Uses the system ANSI code page, not UTF-8, so script files must be written in
                // that encoding.
                inp = new StreamReader(filename, System.Text.Encoding.Default);

                parseStream(inp);

                finalizeProg();

            } catch (Exception e1) {

                //Eventually remove the Program again completly, to minimize afterquakes
                try {
                    // On any failure the half-built program is torn down; an error during teardown
                    // is only logged so the original exception still reaches the caller.
                    prog.destroy();
                } catch (Exception e2) {
                    Logger.get().log(Logger.CRITICAL, e2.Message);
                }

                throw e1;
            } finally {
                if (inp != null)
                    inp.Close();
            }

            return prog;
        }


        /// <summary>Parses a stream
        /// </summary>
        /// <param name="inp">the stream</param>
        public void parseStream(StreamReader inp) {
            //Now start interpreting the input
            curLineNo = 0;
            // curLineNo is counted from 1, so the numbers in error messages match the file's own
            // line numbers.
            while ((curLine = inp.ReadLine()) != null) {
                curLineNo++;
                try {
                    parseLine(curLine);
                } catch (Exception e) {
                    System.Diagnostics.Debug.WriteLine("ParseInt:" + e.Message);
                    System.Diagnostics.Debug.WriteLine("ParseInt:" + e.StackTrace);
                    // Plugin calls through reflection wrap their errors in
                    // TargetInvocationException; unwrapping gives the user the real message.
                    if (e.GetType().Equals(typeof(TargetInvocationException)))
                        e = e.InnerException;
                    throw new ParsingException(curName, curLineNo, e.Message, e);
                }
            }
            // Closes the reader passed in, so parseFile's later Close is on an already closed
            // stream and includes do not leave files open.
            inp.Close();
        }
        ///<summary> the finalization takes care of the remaining parser elements after the last line of the parsing has been reached. 
        ///</summary>
        public void finalizeProg() {

            // A last line ending in '_' leaves text in the wrap buffer that would otherwise be
            // lost silently.
            if (lineWrapBuffer != null)
                throw new Exception("Programcode ended with an unsatsfied line end. (last line may not end on '_')");

            // Adds a closing end command when the script has none, so every executor eventually
            // reaches exec.stop().
            if (! prog.getLastCommand().GetType().Equals(typeof(CMDEnd))) {
                curName = "destructor";
                curLine = "end";
                // Line number 0 with the name "destructor" marks the command as generated, not
                // from the script.
                curLineNo = 0;                
                prog.addCommand("end", new CMDEnd());
            }

            //Now we go through all of the commands that were parsed and check if each command has a pointer.
            satisfyCommands();

            // Called after satisfyCommands, so the program is marked ready only once every pointer
            // is resolved.
            prog.setSafe();
            //The prog is now fully parsed and all pointers have been satisfied. Inform prog.
            prog.endParsing();

        }

        /// <summary>Goes through all commands and checks if their pointers are satisfied.
        /// It throws an exception if commands are not saisfied.
        /// This method should be called after all instructions have been parsed.
        /// This methode should not be called before all instructions have been parsed with line.
        /// However it should be noted that sections can use this method during their completion phase (as the ifElse does).
        /// </summary>
        public void satisfyCommands() {

            foreach (ParseSectionPlugin p in sectionPlugins.Values)
            {
                p.satisfyCommands();
            }

        }

        /// <summary>
        /// The parseLine method parses one string describing a single instruction line into the Program. It automatically picks the parser-plugin for this type of instruction (or type of line)
        /// </summary>
        /// <param name="line">the content of just this line</param>
        /// <exception cref="Exception">is thrown if the instruction was not interpretable</exception>
        public Plan parseLine(String line) {            
            // A wrapped continuation is joined with its leading whitespace stripped, e.g. "a(1,_"
            // then "   2)" gives "a(1,2)".
            if (lineWrapBuffer != null)
                line = lineWrapBuffer + line.TrimStart();

            // A trailing '_' continues the line, but only when the line holds no '#': "x = 1 #
            // note_" is not wrapped.
            if (line.EndsWith("_") && line.IndexOf('#')==-1) {
                lineWrapBuffer = line.Substring(0, line.Length - 1);
                return Plan.getVoid();
            }
            lineWrapBuffer = null;

            line = line.Trim();

            // Includes are handled before remark removal, so a '#' inside an include path is kept.
            if (line.ToLower().StartsWith("#include("))
                return doInclude(line);

            line = removeRemark(line);
            line = removeSemicolon(line);

            // Blank lines and lines holding only a remark produce no command.
            if ("".Equals(line))
                return Plan.getVoid();
            // A line equal to a section keyword (any case) only switches the current section and
            // produces no command.
            if (checkSection(line))
                return Plan.getVoid();

            if (null != currentSectionParser)
                return currentSectionParser.parse(line);

            throw new Exception("Instruction " + line + " was not interpretable");
        }

        /// <summary>
        /// This method checks all parser-sections if line matches one of them.
        /// If so, this section becomes the current section, which parses the following lines into the prog variable.
        /// </summary>
        /// <param name="line">String with the current line</param>
        private Boolean checkSection(String line) {
            // Section keywords are matched case-insensitively against the whole trimmed line.
            line = line.ToLower();
            if (!sectionPlugins.ContainsKey(line)) {
                return false;
            }
            currentSectionParser = (ParseSectionPlugin)sectionPlugins[line];
            return true;
        }

        /// <summary>
        /// This method extracts all parameters as a string from the line. So a method like this(a,b) will become "a,b"
        /// </summary>
        /// <param name="line">a method call</param>
        /// <returns>a cslist of parameter-strings</returns>
        public static String extractParams(String line) {
            // The search for '(' starts at index 1, so a line beginning with '(' is not taken as a
            // call. Quoted parentheses are skipped, e.g. print("a(b)") gives "\"a(b)\"".
            int pos = Tools.indexWithQuotes(line, 1, '(');
            int end = Tools.indexWithQuotes(line, pos + 1, ')');
            if (pos == -1 || end == -1)
                throw new Exception("Braces '()' expected.");
            // Returns the text between the first '(' and its first following unquoted ')'; nested
            // calls are cut at the inner ')'.
            return line.Substring(pos + 1, end-pos-1);
        }

        /// <summary>
        /// True only when the first unquoted ')' after the '(' is the last character, so "f(a) b"
        /// returns false.
        /// </summary>
        public Boolean checkBraceEnd(String line) {
            int pos = Tools.indexWithQuotes(line, 1, '(');
            int end = Tools.indexWithQuotes(line, pos + 1, ')');
            return end==(line.Length-1);
        }

        /// <summary>
        /// This method splits a comma separated parameter string into its single parameters, respecting quotes.
        /// </summary>
        /// <param name="line">a cslist of parameters</param>
        /// <returns>a list of parameter-strings</returns>
        public static ArrayList extractParamsArray(String line) {
            return Tools.tokenizeWithQuotes(line, ',');
        }



        /// <summary>
        /// Holds the unfinished part of a wrapped line between parseLine calls; it is null whenever
        /// no wrap is pending.
        /// </summary>
        String lineWrapBuffer = null;

        ///<summary>Checks if line comment statement (#) comes before a line end (semicolon).
        ///</summary>
        ///<returns> Returns a cloned line up to the comment statement.
        ///</returns>
        private String removeRemark(String line) {

            // A '#' inside quotes is not a remark, so "print(\"#1\")" keeps its text.
            int pos = Tools.indexWithQuotes(line, 0, "#");
            if (pos == -1)
                return line;

            return (line.Substring(0, pos)).Trim();
        }

        ///<summary>Removes a semicolon from the line.
        ///</summary>
        ///<returns> a line withput semicolon.
        ///</returns>
        private String removeSemicolon(String line) {
            // Only one trailing semicolon is removed; "a;;" becomes "a;".
            if (line.EndsWith(";"))
                return line.Substring(0, line.Length - 1);
            else
                return line;

        }

        /// <summary>
        /// This mathod right now allows for very simple include-declarations. The programcontent from the include file is 
        /// parsed in the the current part of the program. The include declaration directly pastes the include commands and
        /// should not be used to load sections of a program.
        /// </summary>
        /// <param name="line">input line that holds the include declaration</param>
        /// <exception cref="Exception">is thrown when theincluded file is not avaiable</exception>
        private Plan doInclude(String line) {
            String param = Parser.extractParams(line);
            StreamReader inp = null;
            try {
                // The include path is used as written, so a relative path resolves against the
                // process working directory, not the including file.
                inp = new StreamReader(param, System.Text.Encoding.Default);
            } catch (Exception ex) {
                throw new Exception("Error opening include file '" + param + "'" + ex.Message);
            }

            // File name and line number are saved and restored around the include so later errors
            // in the including file point to the right place.
            int oldLine = curLineNo;
            String oldName = curName;
            
            curName = Path.GetFileName(param);
            // Included lines go to whichever section is current, and a section keyword inside the
            // include stays current after it returns. A failed include closes its file as well.
            try {
                parseStream(inp);
            } finally {
                inp.Close();
                curLineNo = oldLine;
                curName = oldName;
            }
            return Plan.getVoid();

        }

        private bool unSafeMode = false;

        /// <summary>
        /// Unsafe mode can only be switched on; no method here switches it back.
        /// </summary>
        public void setUnsafe() {
            unSafeMode = true;
            log.log(Logger.CRITICAL, "-------------------------------------------------------------------");
            log.log(Logger.CRITICAL, "############# Olcus.Net is entering unsafe mode. ##################");
            log.log(Logger.CRITICAL, "-------------------------------------------------------------------");
            log.log(Logger.CRITICAL, "Olcus will behave normally, and allow the use of unsigned plugins.");
            log.log(Logger.CRITICAL, "There will be no support for Olcus.net running in unsafe mode.");
            log.log(Logger.CRITICAL, "-------------------------------------------------------------------");
           
        }

        public bool isUnsafe() {
            return unSafeMode;
        }
    }

}

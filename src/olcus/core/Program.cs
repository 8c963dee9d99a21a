using System;
using System.Collections.Generic;
using bridenex.olcus.core.commands;
using bridenex.olcus.plugins;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.licensing;
using bridenex.support;

using bridenex.olcus.core.executer;

using bridenex.olcus.core.Variables;
using bridenex.olcus.core.Variables.Planners;

namespace bridenex.olcus.core
{
    /// <summary>
    /// A program in OLCUS programming language
    /// </summary>
    public class Program
    {
        /// <summary>
        /// This stays false until setSafe is called.
        /// </summary>
        private bool safe = false;
        /// <summary>
        /// Name of this program
        /// </summary>
        private string name = null;
        /// <summary>
        /// The parser is kept available to make it possible to add code to the program later on.
        /// </summary>
        private Parser parentParser = null;
        /// <summary>
        /// Code segment
        /// </summary>
        public int onException = -1;

        /// <summary>
        /// Program code
        /// </summary>
        private List<Command> code = null;
        /// <summary>
        /// Used plugins
        /// </summary>
        private List<Plugin> objects = null;
        /// <summary>
        /// List of global variables
        /// </summary>
        public List<OVariable> globalVars = null;
        /// <summary>
        /// List of constants
        /// </summary>
        public List<OVariable> constants = null;

        /// <summary>
        /// List of temporary variables
        /// </summary>
        public List<PlanTemp> tempVarsPlan = null;
        /// <summary>
        /// List of labels used
        /// </summary>
        public Dictionary<string, Label> labels = null;
        /// <summary>
        /// List of subroutines used
        /// </summary>
        public Dictionary<string, CMDSub> subs = null;

        public ExecManager execManager = null;


        /// <summary>
        /// Create a new program
        /// </summary>
        public Program()
        {
            this.code = new List<Command>();
            this.objects = new List<Plugin>();
            this.globalVars = new List<OVariable>();
            this.constants = new List<OVariable>();
            this.tempVarsPlan = new List<PlanTemp>();
            this.labels = new Dictionary<string, Label>();
            this.subs = new Dictionary<string, CMDSub>();
        }


        public void setExecManager(ExecManager execMan)
        {
            this.execManager = execMan;
        }

        public ExecManager getExecManager()
        {
            return this.execManager;
        }

        /// <summary>
        /// Logging is skipped when there is no exec manager or log; the warning uses level 3.
        /// </summary>
        public void doWarning(string warning)
        {
            if (getExecManager() != null)
            {
                if (getExecManager().log != null)
                {
                    getExecManager().log.log(Logger.WARNING, warning);
                }
            }
        }
        
        /// <summary>
        /// Messages are logged at level 4 under the same null guards as warnings.
        /// </summary>
        public void doMessage(string message)
        {
            if (getExecManager() != null)
            {
                if (getExecManager().log != null)
                {
                    getExecManager().log.log(Logger.INFO, message);
                }
            }
        }

        


        /// <summary>
        /// Registeres a new temporary variable
        /// </summary>
        /// <param name="pln"></param>
        /// <returns></returns>
        public int registerTempVar(PlanTemp pln)
        {
            tempVarsPlan.Add(pln);
            // The returned index is the slot the caller uses to refer to this temp variable later.
            return tempVarsPlan.Count-1;
        }
        /// <summary>
        /// Registeres a new constant variable
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        public int registerConstVar(OVariable con)
        {
            constants.Add(con);
            return constants.Count-1;
        }

        /// <summary>
        /// Registers a new global variable
        /// </summary>
        /// <param name="glob"></param>
        /// <returns></returns>
        public int registerGlobalVar(OVariable glob)
        {
            globalVars.Add(glob);
            return globalVars.Count-1;
        }

        /// <summary>
        /// Register a new parser instance, this is necessary to add new lines of code to an existing program
        /// </summary>
        /// <param name="parse"></param>
        public void setParser(Parser parse)
        {
            this.parentParser = parse;
        }

        /// <summary>
        /// This ends the parsing for this program. This is a call back function needed to finish the resize and clean up process.
        /// </summary>
        public void endParsing()
        {
            this.parentParser = null;
        }

        

        /// <summary>
        /// Registers a new command with this program.
        /// This is usually issued by parser plugins to finalize their parsing process.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public int addCommand(String line, Command cmd)
        {
            // Commands can only be added between setParser and endParsing, because the line data
            // comes from the parser.
            if (null == this.parentParser)
                throw new Exception("No parser registered for this program, impossible to add commands without parser");
            cmd.setProgram(this);
            cmd.setLine(parentParser.curLineNo, parentParser.curLine,line,parentParser.curName);
            this.code.Add(cmd);
            int response = this.code.Count - 1;
            // The command keeps its own position in the code list, and labels use it as a jump
            // target.
            cmd.setcodepos(response);
            return response;
        }

        /// <summary>
        /// Adds a label and registeres it.
        /// An existing label with the same name will result in an exception.
        /// </summary>
        /// <param name="label"></param>
        public void addLabel(String line, int lineno,String name)
        {
            // Label names are trimmed and lowercased, so lookups are case-insensitive;
            // getLabelByName applies the same normalisation.
            String nm = name.Trim().ToLower();

            // The duplicate check runs before the label command is added, so a rejected label
            // leaves no command behind.
            if (this.labels.ContainsKey(nm))
                throw new Exception("Dublicate Label name " + nm + " label names need to be unique");

            CMDLabel lb = new CMDLabel(nm);
            int codepos = addCommand(line, lb);
            Label lbl = new Label(lb, codepos);
            this.labels.Add(nm, lbl);
        }

        public Label getLabelByName(String name)
        {
            String nm = name.Trim().ToLower();
            if (!this.labels.ContainsKey(nm))
                return null;
            return this.labels[nm];
        }

        public CMDSub getSubByName(String name)
        {
            String nm = name.Trim().ToLower();
            if (!this.subs.ContainsKey(nm))
                return null;
            return this.subs[nm];
        }

        public void registerSub(CMDSub sub)
        {
            // The name is lowercased but not trimmed, while getSubByName trims its input; an
            // existing key makes Dictionary.Add throw.
            this.subs.Add(sub.getSubName().ToLower(), sub);
        }

        /// <summary>
        /// Registerd an object (plugin instance) with this program
        /// </summary>
        /// <param name="obj"></param>
        public void addObject(Plugin obj)
        {
            this.objects.Add(obj);
        }

        /// <summary>
        /// Return the last command (usually ramp meta command)
        /// </summary>
        /// <returns></returns>
        public Command getLastCommand()
        {
            // This throws when no code has been added yet.
            return code[code.Count-1];
        }

        /// <summary>
        /// Access the code
        /// </summary>
        /// <returns></returns>
        public List<Command> getCode()
        {
            return this.code;
        }

        /// <summary>
        /// Access plugins/objects associated with this program
        /// </summary>
        /// <returns></returns>
        public List<Plugin> getObjects()
        {
            return this.objects;
        }

        /// <summary>
        /// Checks if the current code if save for execution
        /// </summary>
        /// <returns></returns>
        public bool isSafe()
        {
            return safe;
        }

        /// <summary>
        /// Issued from the post execut meta command. Marks the code as safe.
        /// </summary>
        public void setSafe()
        {
            this.safe = true;
        }

        /// <summary>
        /// Set the code position used as a start pointer for the execption triggered stack rewind
        /// </summary>
        /// <param name="codepos"></param>
        public void setOnException(int codepos)
        {
            this.onException = codepos;
        }

        /// <summary>
        /// Sets the name of the program (the script file name essentially)
        /// </summary>
        /// <param name="name"></param>
        public void setName(string name)
        {
            this.name = name;
        }
        /// <summary>
        /// Gets the file name of the program
        /// </summary>
        /// <returns></returns>
        public string getName()
        {
            return name;
        }

        /// <summary>
        /// Initializes all initializable entities prior to an execution cycle.
        /// </summary>
        public void preExecutionInit()
        {
            // Event delegates are cleared after each plugin's init, so handlers left from an
            // earlier run do not fire again.
            foreach (Plugin plg in getObjects())
            {
                plg.init();
                foreach (Event ev in plg.getEvents())
                {
                    ev.clearEventDelegates();
                }
            }
            foreach (OVariable ov in globalVars)
            {
                ov.initializeValue();
            }
        }
        /// <summary>
        /// Is triggered on finishing an execution cycle, safely stops all plugins and returns.
        /// </summary>
        public void postExecution()
        {
            // Every plugin gets preStop before any plugin gets stop; a failure is logged and the
            // loop continues with the other plugins.
            foreach (Plugin plg in getObjects())
            {
                try
                {
                    plg.preStop();
                }
                catch (Exception ex)
                {
                    bridenex.support.Logger.get().log(bridenex.support.Logger.ERROR, "Error in plugin prestop " + plg.GetType().Name + ":" + ex.Message);
                }
            }
            foreach (Plugin plg in getObjects())
            {
                try
                {
                    plg.stop();
                }
                catch (Exception ex)
                {
                    bridenex.support.Logger.get().log(bridenex.support.Logger.ERROR, "Error in plugin stop " + plg.GetType().Name + ":" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Trigger destroy function of all plugins
        /// </summary>
        public void destroy()
        {
            foreach (Plugin plg in getObjects())
            {
                try
                {
                    plg.destroy();
                }
                catch (Exception ex)
                {
                    // This message names the plugin by its alias, while the stop messages use the
                    // type name.
                    bridenex.support.Logger.get().log(bridenex.support.Logger.ERROR, "Error in plugin destroy " + plg.getAlias() + ":" + ex.Message);
                }
            }
        }


        public bool isRunning()
        {
            if (execManager == null)
                return false;
            return execManager.isRunning();
        }
        
    }
}

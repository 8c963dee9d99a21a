/*
 * Parses the declare section, where each line names a plugin instance as alias:plugin[(options)].
 * Every declaration goes through createObject, which creates, checks and registers the plugin and
 * records it in the alias table read by getObjectByAlias and containsAlias. init does the same for
 * the system default plugins, using names passed through PluginManager.removePLG as aliases.
 * Optional arguments in parentheses are parsed with the body section's parameter parser and handed
 * to a matching initializer found by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.plugins;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.variables;
using bridenex.support;

namespace bridenex.olcus.core.parser {
	public class ParseSectionDeclare : ParseSectionPlugin
	{
		/// <summary>
		/// Keys are lower-cased aliases and values are plugin instances; createObject rejects
		/// duplicates.
		/// </summary>
		protected Hashtable objectAliases = null;
		private const String init_methodname="initializer";
        private ParseSectionBody body = null;

		public ParseSectionDeclare() {
			this.keyword  ="declare";
			objectAliases = new Hashtable();
		}
        private ParseSectionBody getBody(){
            if(body==null) body = pars.getSectionPlugin("body") as ParseSectionBody;
            return body;
        }

		///<summary>create all system objects atinterpreter start</summary>
		public override void init() {
            foreach(Type klass in PluginManager.get().getSystemDefaultPlugins()) {
                String klassName = PluginManager.removePLG(klass.Name);
                createObject(klass.Name, klassName.ToLower());
            }
		}

		public override Plan parse(String line) {
			// For "led:Output(3)", mpos is 3 and pos is 10, so alias is "led" and klass is
			// "Output"; without '(' pos is the line length and klass runs to the end.
			int mpos = line.IndexOf(":");
			if(mpos==-1) throw new Exception("Uninterpretable declaration line "+line+" syntax is: alias:plugin[(options)]");
			int pos = line.IndexOf("(");
			if(pos==-1) pos=line.Length;
			
			String alias  = line.Substring(0,mpos).Trim();
			String klass = line.Substring(mpos+1 , pos-mpos-1).Trim();
	
			Plugin obj = createObject(klass,alias);
			// Arguments are handled only after the plugin exists, since the initializer is invoked
			// on that instance.
			if(pos!=line.Length){
                List<Plan> parameters = this.getBody().parseParameters(Parser.extractParams(line));
				this.handleInitializer(obj , parameters);
			}
	
			return Plan.getVoid();
		}

        public bridenex.olcus.plugins.Plugin createObject(String klassname , String alias) {
            alias = alias.ToLower();
            if(objectAliases.ContainsKey(alias)) throw new Exception("The alias "+alias+" is already in use.");

            if(null == PluginManager.get().getFunctionTypeByName(klassname)){
                // The "Plg" prefix is added only when the given name does not resolve to a type and
                // does not already start with "plg" in any case.
                if(!"plg".Equals(klassname.ToLower().Substring(0,3))) klassname = "Plg"+klassname;
            }
            Plugin obj = PluginManager.get().instanceFunctionPluginByName(klassname);

            obj.setProgram(prog);
            obj.setAlias(alias);
            // Skipped in unsafe mode. A failed check throws before the plugin's create and
            // license hooks run, and before it is added to the program or the alias table.
            if(!pars.isUnsafe()) checkSigned(obj);
            // create, creationFinished and checkLicense run in this order; if any throws, the
            // plugin is added neither to the program nor to the alias table.
            obj.create();
            obj.creationFinished();
            obj.checkLicense();

            prog.addObject(obj);
            objectAliases.Add(alias, obj);

            return obj;
        }
        private void checkSigned(Plugin toCheck) {
            if(!Signatures.checkValid(toCheck.GetType()) ){
                throw new Exception("Invalid Signature for Plugin "+toCheck.getAlias()+"("+toCheck.GetType().Name+")");
            }
        }

        public void handleInitializer(bridenex.olcus.plugins.Plugin plg , List<Plan> parms){
			bool hasOnlyList = false;
			// First looks for an initializer matching the argument plans, then for one taking a
			// single ArrayList, which then receives every argument at once.
			System.Reflection.MethodInfo mi =  BodyParserFunctions.getMethod (plg.GetType() , init_methodname , parms);
			if(mi==null){ // search for list initializers
                mi = ClsTools.getMethodIgnoreCase (plg.GetType() , init_methodname , new  Type[] { typeof(System.Collections.ArrayList) } );
				if(null!=mi)hasOnlyList = true;
			}
			if(mi==null){
				// Distinguishes a plugin with no initializer at all from one without an overload
				// for these argument types, listing the available ones.
				if(!BodyParserFunctions.checkMethodIgnoreCase(plg.GetType() , init_methodname)) throw new Exception("The plugin '"+plg.GetType().Name+"' does not suport declaration time initialization.");
				throw new Exception("The plugin '"
					+ plg.GetType().Name
					+ "' does not have a fitting initializer for parameters ("
					+ BodyParserFunctions.oPlanListTypesToString(parms)
					+ ") available are\n"
					+ BodyParserFunctions.listMethods(plg.GetType() , init_methodname));
			}
			if(hasOnlyList){
				// Arguments are resolved with a null executor, here and in the loop below.
				ArrayList oVars = new ArrayList(Plan.oPlanListToVariables(null , parms));
				mi.Invoke(plg , new object[]{oVars});
			}else{
				// prepare parameters
				object[] args=new object[mi.GetParameters().Length];
				System.Reflection.ParameterInfo [] pi = mi.GetParameters();
				for(int i=0;i<pi.Length;i++){
					Plan p = parms[i];
					// Each argument is retrieved as the exact parameter type the reflected method
					// declares.
					OVariable val = p.retrieveVariable(null,pi[i].ParameterType);
					args [i]= val;
				}
				mi.Invoke(plg, args);
			}
		}

		public bridenex.olcus.plugins.Plugin getObjectByAlias(String alias) {
			// Lower-casing matches how createObject stores aliases, so lookups ignore case.
			alias = alias.ToLower();
			if(!objectAliases.ContainsKey(alias)) throw new Exception("No object found by alias "+alias);
			return objectAliases[alias] as bridenex.olcus.plugins.Plugin;
		}
        public bool containsAlias(String name) {
            return objectAliases.ContainsKey(name.ToLower());
        }
	}
}

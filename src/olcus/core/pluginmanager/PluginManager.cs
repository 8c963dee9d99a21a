/*
 * Finds script plugin types by reflection, both in the program's own assembly and in DLLs from the
 * configured plugin directory. It creates instances through their public parameterless
 * constructors and answers case-insensitive lookups of plugins, methods and properties by name.
 * One shared instance is reached through get(); setConfig must run before the first scan, because
 * the plugin directory is read from the config. Only the function plugin list is cached, so the
 * parser, variable-type and unspecific lookups scan again and build fresh instances on every call.
 * Static helpers pick the methods and properties that scripts may use and compare a plugin's
 * property with a freshly built instance of its type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using bridenex.olcus.plugins;
using bridenex.support;
using Microsoft.CSharp;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;

using bridenex.olcus.core.parser;

using bridenex.olcus.core.commands;

using bridenex.olcus.core.plugins;

namespace bridenex.olcus.core.pluginmanager
{
    public class PluginManager
    {
        /// <summary>
        /// Holds one freshly constructed instance per plugin type for isDefaultValue comparisons;
        /// entries are added on demand and never removed.
        /// </summary>
        public static Dictionary<Type,Plugin> defaultValueStore = new Dictionary<Type, Plugin>();
        /// <summary>
        /// Every construction overwrites this, so get() returns the most recently created manager.
        /// </summary>
        private static PluginManager plg = null;
        private List<Type> plugins = null;
        private Config cfg = null;


        public void setConfig(Config cfg)
        {
            this.cfg = cfg;
        }
        public string getSearchSpace()
        {
            // Plugin-Dir defaults to plugins\\ and is appended as is to the application base
            // directory, so it is read as a relative path. cfg must already be set, since it is
            // used here without a check.
            string targDir = System.AppDomain.CurrentDomain.BaseDirectory + cfg.getValue("Plugin-Dir", "plugins\\");
            // The directory is added to the assembly probing path only when no relative search
            // path exists yet.
            if (AppDomain.CurrentDomain.RelativeSearchPath == null)
                AppDomain.CurrentDomain.AppendPrivatePath(targDir);
            return Tools.checkCompletePath(targDir);
        }

        public PluginManager()
        {
            plg = this;
        }
        public static PluginManager get()
        {
            if (plg == null) plg = new PluginManager();
            return plg;
        }

        public List<Type> getFunctionPlugins()
        {
            // The first call scans the assembly and the plugin directory. Later calls return the
            // same list, so DLLs added afterwards are not seen.
            if (plugins == null) plugins = findPlugins(typeof(Plugin));
            return plugins;
        }
        public List<Type> getSystemDefaultPlugins()
        {
            List<Type> ret = new List<Type>();
            foreach (Type typ in PluginManager.get().getFunctionPlugins())
            {
                if (typeof(IPluginInternalMarker).IsAssignableFrom(typ))
                {
                    ret.Add(typ);
                }
            }
            return ret;
        }
        /// <summary>
        /// This methods deletes 'Plg' from the beginning of a name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string removePLG(string name)
        {
            // The check is case-sensitive: "PlgSimpleSocketServer" becomes "SimpleSocketServer",
            // while "plgX" is returned unchanged.
            if (name.StartsWith("Plg")) return name.Substring(3);
            else return name;
        }
        public bool isPlugin(string name)
        {
            if (getFunctionTypeByName(name) != null) return true;
            return false;
        }
        public bool hasMethod(Type typ, string methodName)
        {
            foreach (MethodInfo mi in typ.GetMethods())
            {
                if (mi.Name.ToLower().Equals(methodName.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }
        public bool hasProperty(Type typ, string propertyName)
        {
            String propName = propertyName.ToLower();
            PropertyInfo[] pis = typ.GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if (pi.Name.ToLower().Equals(propName)) return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the first method, in reflection order, whose name matches ignoring case and
        /// whose parameter types equal types exactly; an argument of a subclass type does not
        /// match.
        /// </summary>
        public MethodInfo getMethod(Type typ, string methodName, Type[] types)
        {
            foreach (MethodInfo mi in typ.GetMethods())
            {
                if (mi.Name.ToLower().Equals(methodName.ToLower()))
                {
                    ParameterInfo[] plist = mi.GetParameters();
                    if (plist.Length != types.Length)
                        continue;
                    bool sameParam = true;
                    for (int i = 0; i < plist.Length; i++)
                    {
                        if (!plist[i].ParameterType.Equals(types[i]))
                            sameParam = false;
                    }
                    if (!sameParam)
                        continue;
                    return mi;
                }
            }
            return null;
        }
        public PropertyInfo getProperty(Type typ, string propertyName)
        {
            PropertyInfo[] pis = typ.GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if (pi.Name.ToLower().Equals(propertyName.ToLower())) return pi;
            }
            return null;
        }
        public List<MethodInfo> getMethods(Type typ, string methodName)
        {
            List<MethodInfo> ret = new List<MethodInfo>();
            foreach (MethodInfo mi in typ.GetMethods())
            {
                if (mi.Name.ToLower().Equals(methodName.ToLower()))
                {
                    ret.Add(mi);
                }
            }
            return ret;
        }
        /// <summary>
        /// Uses each element's runtime type, so a null element throws.
        /// </summary>
        public Type[] parameterListToTypes(ArrayList parameters)
        {
            ArrayList ret = new ArrayList();
            foreach (object o in parameters)
            {
                ret.Add(o.GetType());
            }
            return (Type[])ret.ToArray(typeof(Type));
        }
        /// <summary>
        /// Compares simple type names without the namespace, ignoring case. If two plugins share a
        /// name, the first one found wins, and own-assembly types come before DLL types.
        /// </summary>
        public Type getFunctionTypeByName(string name)
        {
            List<Type> plugs = getFunctionPlugins();
            foreach (Type ret in plugs)
            {
                if (ret.Name.ToLower().Equals(name.ToLower()))
                    return ret;
            }
            return null;
        }
        public Plugin instanceFunctionPluginByName(string name)
        {
            Type typ = getFunctionTypeByName(name);
            if (typ == null)
                throw new Exception("Sorry, no plugin by the name of " + name + " could be found.");
            return instanceFunctionPlugin(typ);
        }

        /// <summary>
        /// Only a public instance constructor with no parameters is used. An exception thrown
        /// inside it is rethrown with the original exception as the inner one.
        /// </summary>
        public object instanceClass(Type typ)
        {
            ConstructorInfo cI = getConstructor(typ, new Type[] { });
            if (cI == null)
                throw new Exception("No default constructor was found for plugin " + typ.Name);
            object o = null;
            try
            {
                o = cI.Invoke(new Object[] { });
            }
            catch (Exception ex)
            {
                throw new Exception("Invoking of the Constructor for Plugin " + typ.Name + " has failed.", ex);
            }
            if (o == null)
                throw new Exception("Invoking of the Constructor for Plugin " + typ.Name + " has failed.");
            return o;
        }
        public Plugin instanceFunctionPlugin(Type typ)
        {
            if (!typeof(Plugin).IsAssignableFrom(typ))
                throw new Exception("This method can only be used for classes inherited from the Type Plugin");
            return (Plugin)instanceClass(typ);
        }
        /// <summary>
        /// Requires an exact match of parameter types; returns null when no public instance
        /// constructor fits.
        /// </summary>
        public static ConstructorInfo getConstructor(Type typ, Type[] types)
        {
            return typ.GetConstructor(
                    BindingFlags.Instance | BindingFlags.Public,
                    null,
                    CallingConventions.HasThis,
                    types,
                    null);
        }

        /// <summary>
        /// Own-assembly types are listed first, then each DLL's types; name lookups that take the
        /// first match depend on this order.
        /// </summary>
        private List<Type> findPlugins(Type filterType)
        {
            List<Type> all = new List<Type>();
            Assembly ownAssembly = Assembly.GetAssembly(GetType());
            all.AddRange(ClsTools.extractFromAssembly(ownAssembly, filterType));
            all.AddRange(findDLLs(getSearchSpace(), filterType));
            return all;
        }
        private static List<Type> findDLLs(string searchPath, Type filterType)
        {
            List<Type> all = new List<Type>();
            // Only the top level of the directory is searched, and a missing directory makes
            // GetFiles throw.
            string[] dlls = Directory.GetFiles(searchPath, "*.dll");
            foreach (string dll in dlls)
            {
                List<Type> found = ClsTools.extractFromDLL(dll, filterType);
                all.AddRange(found);
            }
            return all;
        }
        public static List<MethodInfo> getUsableMethods(Type typ)
        {
            List<MethodInfo> ret = new List<MethodInfo>();
            try
            {
                foreach (MethodInfo mi in typ.GetMethods())
                {
                    //An internal method: Return can not be assigned
                    if (!typeof(OVariable).IsAssignableFrom(mi.ReturnType)) continue;
                    // Special-name methods, such as property accessors and operators, are skipped;
                    // properties are reported by getUsableProperties instead.
                    if(mi.IsSpecialName)continue;
                    
                    bool go = true;
                    // Every parameter must be Context or a variable type; a single other parameter
                    // excludes the method.
                    foreach (ParameterInfo pi in mi.GetParameters())
                    {
                        if (!typeof(Context).Equals(pi.ParameterType) && !typeof(OVariable).IsAssignableFrom(pi.ParameterType))
                            go = false;
                    }
                    if (!go)
                        continue;
                    ret.Add(mi);
                }
            }
            catch (Exception ex)
            {
                // A reflection failure is logged as a warning, and the methods collected so far
                // are returned.
                Logger.get().log(Logger.WARNING, "Error fetching usable methods from plugin " + typ.FullName + ":" + ex.Message);
            }
            return ret;
        }
        public static List<PropertyInfo> getUsableProperties(Type typ)
        {
            List<PropertyInfo> ret = new List<PropertyInfo>();
            try
            {
                foreach (PropertyInfo pi in typ.GetProperties())
                {
                    if (!typeof(OVariable).IsAssignableFrom(pi.PropertyType))
                        continue;
                    ret.Add(pi);
                }
            }
            catch (Exception ex)
            {
                Logger.get().log(Logger.WARNING, "Error fetching usable properties from plugin " + typ.FullName + ":" + ex.Message);
            }
            return ret;
        }


        /// <summary>
        /// Scans again and creates a new instance of every found type on each call.
        /// </summary>
        public List<Object> getUnspecificPlugins(Type plugtyp)
        {
            List<System.Type> types = findPlugins(plugtyp);
            List<Object> ret = new List<Object>();
            foreach (Type typ in types)
            {
                ret.Add(instanceClass(typ));
            }
            return ret;
        }
        public List<ParseSectionPlugin> getParserSectionPlugins()
        {
            List<ParseSectionPlugin> ret = new List<ParseSectionPlugin>();
            foreach (object o in getUnspecificPlugins(typeof(ParseSectionPlugin)))
                ret.Add((ParseSectionPlugin)o);
            return ret;
        }
        public List<BodyParserPlugin> getParserBodyPlugins()
        {
            List<BodyParserPlugin> ret = new List<BodyParserPlugin>();
            foreach (object o in getUnspecificPlugins(typeof(BodyParserPlugin)))
                ret.Add((BodyParserPlugin)o);
            return ret;
        }
        public List<System.Type> getParserSectionPluginTypes()
        {
            return findPlugins(typeof(ParseSectionPlugin));
        }
        public List<System.Type> getParserBodyPluginTypes()
        {
            return findPlugins(typeof(BodyParserPlugin));
        }
        public List<System.Type> getVariableTypes()
        {
            return findPlugins(typeof(OVariable));
        }

        /// <summary>
        /// Creates a Signature String for a Type T
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        public string createSignature(Type typ)
        {
            // Joins the type's FullName and GUID with a semicolon.
            return typ.FullName + ";" + typ.GUID;
        }

        public static string getPluginVersion(Type typ)
        {
            if (!typ.IsAssignableFrom(typeof(Plugin)))
            {
                Object inst = get().instanceFunctionPlugin(typ);
                return "(" + ((Plugin)inst).getVersion() + ")";
            }
            else
                return "()";
        }
        /// <summary>
        /// Each call constructs a new plugin instance just to read its events.
        /// </summary>
        public static List<Event> getEvents(Type typ)
        {
            List<Event> ret = new List<Event>();
            if (!typ.IsAssignableFrom(typeof(Plugin)))
            {
                Plugin plug = get().instanceFunctionPlugin(typ);
                foreach (Event e in plug.getEvents())
                    ret.Add(e);
            }
            return ret;
        }
        public static List<String> getEventNames(Type typ)
        {
            List<String> ret = new List<string>();
            foreach (Event e in getEvents(typ))
            {
                ret.Add(e.getName());
            }
            return ret;
        }
        /// <summary>
        /// The reference instance is built once per type and cached. The property is read from both
        /// objects and compared with oEquals, which writes its answer into res. The property must
        /// return a non-null OVariable on the cached instance.
        /// </summary>
        public static bool isDefaultValue(Plugin plug,PropertyInfo pi)
        {
            if (!defaultValueStore.ContainsKey(plug.GetType()))
                defaultValueStore.Add(plug.GetType(), PluginManager.get().instanceFunctionPlugin(plug.GetType()));
            Plugin defplug = defaultValueStore[plug.GetType()];
            OVariable oPlug = pi.GetValue(defplug, null) as OVariable;
            OVariable oDefP = pi.GetValue(plug, null) as OVariable;
            OBoolean res = new OBoolean();
            oPlug.oEquals(res, oDefP);
            return res.get();
        }
    }
}

using System;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

namespace bridenex.support
{
	/// <summary>
	/// This class provides some useful class/reflection Tools.
	/// </summary>
	public class ClsTools
	{
		//we store a list of already warned and skipped dlls in here so we won't warn the user
		//multiple times about the same thing over and over again
		public static ArrayList alreadyWarnedDLLs = new ArrayList();

		public ClsTools()
		{			
		}

		public static Type[] typeArrayListToArray(ArrayList types) {
			return (Type[])types.ToArray(typeof(Type));
		}
		public static Type[] typeArrayListToArray(List<Type> types) {
			return types.ToArray();
		}

		public static object[] ArrayListToObjectArray(ArrayList types) {
			return (object[])types.ToArray(typeof(object));
		}

		

		/// <summary>
		/// Returns the non-abstract types in the file that derive from or implement filterType.
		/// Load failures of other kinds are logged once per filename and yield an empty list.
		/// </summary>
		public static List<Type> extractFromDLL(String filename, Type filterType) {
			// These two files are skipped by a case-sensitive match on the end of the path, before
			// any load is tried.
			if (filename.EndsWith("iowkit.dll")) return new List<Type>(); //we don't open this because it tends to hang the driver.. grr...
			if (filename.EndsWith("vcinet2.dll")) return new List<Type>(); //argh, this hangs aswell...
			List<Type> arr = null;
			Assembly a = null;
			try {							
				a  = Assembly.LoadFile(Path.GetFullPath(filename));
				arr = extractFromAssembly(a,filterType);
			}catch (ReflectionTypeLoadException ex) {
				foreach (Exception e in ex.LoaderExceptions)
					System.Diagnostics.Debug.WriteLine(e.Message);
			}catch(Exception e) {
				// The check is on the exact filename string, so the same file reached through a
				// differently spelled path is warned about again.
				if (!alreadyWarnedDLLs.Contains(filename)) {
					Logger.get().log(Logger.WARNING,"Error Loading PluginDLL "+filename+" "+e.Message);
					alreadyWarnedDLLs.Add(filename);
				}
				arr = new List<Type>();
			}
			return arr;
		}

		/// <summary>
		/// Extracts from an assembly all classes which inherit from specified type filterType
		/// </summary>
		/// <param name="ass">the assembly to scan</param>
		/// <param name="filterType">the type to filter</param>
		/// <returns>A list of all types in the specified assembly which inherit from filterType</returns>
		public static List<Type> extractFromAssembly(Assembly ass, Type filterType) {
			// GetTypes throws ReflectionTypeLoadException if any type cannot be loaded;
			// extractFromDLL handles that case.
			Type[] atypes = ass.GetTypes();				
			List<Type> types = new List<Type>();
			foreach (Type t in atypes) {
				// IsAbstract is true for interfaces too, so only concrete classes and structs can
				// be returned.
				if (t.IsAbstract) continue;
				if (filterType.IsAssignableFrom(t)) {
					// filterType itself passes IsAssignableFrom, so it is excluded here.
					if (filterType.Equals(t)) continue;
					types.Add(t);
				}
			}					
			return types;
		}

		/// <summary>
		/// Returns a MethodInfo instance of the specified method, ignoring Casing and hassling with overloaded methods
		/// 
		/// The method searches for a called "name" or aything that is the same apart from beeing upper/lowercased with a 
		/// signature of "types".. yes, it searches for the same thing with upper/lower cased characters and the service will dispatch it
		/// THIS IS PROBABLY BAD PRACTICE THOUGH...!
		/// </summary>
		/// <param name="typ">Type of the function to look into</param>
		/// <param name="name">Name of the method to find, ignoring lower/unpper character issues</param>
		/// <param name="types">the types the requested method has to understand</param>
		/// <returns></returns>
		public static MethodInfo getMethodIgnoreCase(Type typ, String name, Type[] types) {
			MethodInfo[] minfo = typ.GetMethods();
			foreach(MethodInfo m in minfo) {
				// The first method, in GetMethods order, whose exact spelling has an overload
				// matching types wins. Other spellings are not tried after that.
				if (m.Name.ToLower().Equals(name.ToLower())) {					
					MethodInfo mret =typ.GetMethod(m.Name,types);
					if (null!=mret) {						
						return mret;
					}
				}
			}
			return null;
		}

	}
}

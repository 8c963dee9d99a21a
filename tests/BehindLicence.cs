using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using bridenex.olcus.core;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.plugins;
using bridenex.support;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Olcus.Tests
{
	/// <summary>
	/// Tests begin behind the licence: what Maintenance.initialize sets up before its licence step,
	/// and a Parser built as its constructor builds it, less the licence lines.
	/// </summary>
	public static class BehindLicence
	{
		private static readonly object gate = new object();
		public static StringLogOutput output = null;
		private static Logger log = null;
		private static Config cfg = null;

		/// <summary>Made global again on each call, since a test of the start replaces them.</summary>
		public static void setUp()
		{
			lock (gate)
			{
				if (output == null)
				{
					new Maintenance();
					// where getSearchSpace looks: BaseDirectory + Plugin-Dir
					Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "plugins");
					log = new Logger();
					log.setLoglevel(Logger.DEBUG);
					output = new StringLogOutput();
					log.addOutput(output);
					cfg = new Config("OlcusTests");
					cfg.setValue("Plugin-Dir", "plugins/");
					cfg.setValue("XMLDocPath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xmldocs") + "/");
				}
				log.makeGlobal();
				cfg.makeGlobal();
				PluginManager.get().setConfig(cfg);
				PluginManager.get().getSearchSpace();
			}
		}

		/// <summary>A field of obj's class or of one of its bases.</summary>
		private static FieldInfo field(object obj, string name)
		{
			FieldInfo fi = null;
			for (Type t = obj.GetType(); fi == null && t != null; t = t.BaseType)
				fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return fi;
		}

		/// <summary>The Parser's constructor without its licence lines.</summary>
		public static Parser newParser()
		{
			setUp();
			Parser pars = (Parser)FormatterServices.GetUninitializedObject(typeof(Parser));
			pars.log = Logger.get();
			pars.prog = new Program();
			pars.prog.setParser(pars);
			Hashtable sections = new Hashtable();
			field(pars, "sectionPlugins").SetValue(pars, sections);
			foreach (ParseSectionPlugin p in PluginManager.get().getParserSectionPlugins())
			{
				p.setParent(pars);
				if (p is ParseSectionDeclare)
					declareDefaults((ParseSectionDeclare)p, pars);
				else
					p.init();
				sections.Add(p.getKeyword(), p);
			}
			pars.curName = "initializer";
			pars.curLine = "init";
			pars.curLineNo = 0;
			pars.parseLine("body");
			pars.parseLine("gosub(\"olcus.#main\")");
			pars.parseLine("sub(\"olcus.#main\")");
			return pars;
		}

		/// <summary>ParseSectionDeclare.init as createObject does it, less PlgSystem's licence call.</summary>
		private static void declareDefaults(ParseSectionDeclare decl, Parser pars)
		{
			Hashtable aliases = (Hashtable)field(decl, "objectAliases").GetValue(decl);
			foreach (Type klass in PluginManager.get().getSystemDefaultPlugins())
			{
				string alias = PluginManager.removePLG(klass.Name).ToLower();
				Plugin obj = PluginManager.get().instanceFunctionPluginByName(klass.Name);
				obj.setProgram(pars.prog);
				obj.setAlias(alias);
				obj.create();
				obj.creationFinished();
				if (!(obj is PlgSystem))
					obj.checkLicense();
				if (!pars.isUnsafe() && !Signatures.checkValid(obj.GetType()))
					throw new Exception("Invalid Signature for Plugin " + alias);
				pars.prog.addObject(obj);
				aliases.Add(alias, obj);
			}
		}

		/// <summary>Parses the script text as a file, runs it to completion and returns the log lines it wrote.</summary>
		public static string run(string script, int timeoutMs = 20000)
		{
			return runProgram(parse(script), timeoutMs);
		}

		/// <summary>Parses the script text as a file, as Maintenance.parse does.</summary>
		public static Program parse(string script)
		{
			Parser pars = newParser();
			string file = Path.Combine(Path.GetTempPath(), "olcus_" + Guid.NewGuid().ToString("N") + ".olc");
			File.WriteAllText(file, script, System.Text.Encoding.Default);
			try
			{
				return pars.parseFile(file);
			}
			finally
			{
				File.Delete(file);
			}
		}

		public static string runProgram(Program prog, int timeoutMs = 20000)
		{
			int start = output.mark();
			ExecManager em = new ExecManager(Logger.get(), prog);
			em.runProgram();
			DateTime until = DateTime.Now.AddMilliseconds(timeoutMs);
			while (!em.pollComplete())
			{
				if (DateTime.Now > until)
				{
					em.killAll();
					throw new TimeoutException("program did not complete:\n" + output.since(start));
				}
				System.Threading.Thread.Sleep(20);
			}
			// the program's plugins are torn down, as Maintenance does before the next program
			prog.destroy();
			string got = output.since(start);
			return got;
		}
	}

	/// <summary>Collects the log lines in memory.</summary>
	public class StringLogOutput : LogOutput
	{
		private System.Text.StringBuilder sb = new System.Text.StringBuilder();

		public override void output(int level, string msg)
		{
			lock (sb) sb.Append(msg).Append('\n');
		}

		public override void close()
		{
		}

		public int mark()
		{
			lock (sb) return sb.Length;
		}

		public string since(int mark)
		{
			lock (sb) return sb.ToString(mark, sb.Length - mark);
		}
	}
}

/*
 * Checks the licence refusals. Each case writes a licence XML with one crafted node to a temporary
 * file, loads it through LicenseServer and expects checkLicensePath to throw a given message.
 * Another test clears the server's static hook and expects the Parser to refuse to start. The
 * plugin test emits an unsigned plugin assembly into the plugin folder and expects it to be
 * refused before its create method runs. It then runs the plugin with the parser in unsafe mode,
 * and it restores the configuration and the plugin manager in finally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using bridenex.olcus.core.licensing;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.variables;
using bridenex.support;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>The licence's refusals, on licence files the tests write (none of them valid).</summary>
	public class LicenceTests : IDisposable
	{
		private readonly string file = Path.Combine(Path.GetTempPath(), "olcus_lic_" + Guid.NewGuid().ToString("N") + ".xml");

		public void Dispose()
		{
			File.Delete(file);
		}

		private string refusal(string nodes, string path = "core")
		{
			// The root element stays fixed and only the inner nodes vary, so each case isolates
			// one cause of refusal.
			File.WriteAllText(file, "<License type=\"Olcus\" version=\"1.02\">" + nodes + "</License>");
			Exception e = Assert.ThrowsAny<Exception>(() => new LicenseServer(file).getLicense().checkLicensePath(path));
			return e.Message;
		}

		[Fact]
		public void parserRefusesWithoutLicenceServer()
		{
			// The private static globalHook is cleared by reflection. After setUp, the Parser
			// constructor is still expected to fail with the uninitialised-server message.
			typeof(LicenseServer).GetField("globalHook", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			BehindLicence.setUp();
			Exception e = Assert.ThrowsAny<Exception>(() => new Parser(Logger.get()));
			Assert.Contains("License server not initialized", e.Message);
		}

		[Fact]
		public void refusalsOfLicenceFiles()
		{
			// Each case changes one thing: a node for another path, a foreign key, a lic value the
			// licence code did not produce, and a type 1 node. A missing file fails already in the
			// LicenseServer constructor.
			Assert.Contains("No license node found for 'core'",
				refusal("<licenseNode name=\"other\" type=\"0\" key=\"global\" exp=\"null\" lic=\"x\" />"));
			Assert.Contains("Key value mismatch",
				refusal("<licenseNode name=\"core\" type=\"0\" key=\"somebody-else\" exp=\"null\" lic=\"x\" />"));
			Assert.Contains("License manipulation warning.",
				refusal("<licenseNode name=\"core\" type=\"0\" key=\"global\" exp=\"null\" lic=\"not-made-by-the-licence-code\" />"));
			Assert.Contains("License error for path 'core'",
				refusal("<licenseNode name=\"core\" type=\"1\" key=\"BFEBFBFF000306A9\" exp=\"null\" lic=\"x\" />"));
			Assert.Contains("License file corrupt",
				Assert.ThrowsAny<Exception>(() => new LicenseServer(file + ".missing")).Message);
		}

		/// <summary>A plugin DLL in the plugin folder is refused for its signature, and runs in unsafe mode.</summary>
		[Fact]
		public void externalPluginNeedsSignatureOrUnsafeMode()
		{
			BehindLicence.setUp();
			// The DLL is written into the plugin manager's search folder so that a new
			// PluginManager finds it.
			string dll = Path.Combine(PluginManager.get().getSearchSpace(), "OlcusTestPlugin.dll");
			// the plugin DLL is emitted in this process: PlgGreeter, unsigned, greet(who) returns "hello " + who
			AssemblyBuilder asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("OlcusTestPlugin"),
				AssemblyBuilderAccess.Save, Path.GetDirectoryName(dll));
			// The type derives from Plugin and sits in namespace ext. getSignature returns a fixed
			// string that is not a valid signature.
			TypeBuilder type = asm.DefineDynamicModule("OlcusTestPlugin", "OlcusTestPlugin.dll")
				.DefineType("ext.PlgGreeter", TypeAttributes.Public, typeof(bridenex.olcus.plugins.Plugin));
			type.DefineDefaultConstructor(MethodAttributes.Public);
			ILGenerator il = type.DefineMethod("getSignature", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig,
				typeof(string), Type.EmptyTypes).GetILGenerator();
			il.Emit(OpCodes.Ldstr, "unsigned");
			il.Emit(OpCodes.Ret);
			// create() counts its calls in the static field "created"
			FieldBuilder created = type.DefineField("created", typeof(int), FieldAttributes.Public | FieldAttributes.Static);
			il = type.DefineMethod("create", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig,
				typeof(void), Type.EmptyTypes).GetILGenerator();
			il.Emit(OpCodes.Ldsfld, created);
			il.Emit(OpCodes.Ldc_I4_1);
			il.Emit(OpCodes.Add);
			il.Emit(OpCodes.Stsfld, created);
			il.Emit(OpCodes.Ret);
			// greet loads the literal, reads the argument's text with OString.get, concatenates
			// the two and wraps the result in a new OString, so greet("world") gives hello world.
			il = type.DefineMethod("greet", MethodAttributes.Public, typeof(OString), new[] { typeof(OString) }).GetILGenerator();
			il.Emit(OpCodes.Ldstr, "hello ");
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Callvirt, typeof(OString).GetMethod("get"));
			il.Emit(OpCodes.Call, typeof(string).GetMethod("Concat", new[] { typeof(string), typeof(string) }));
			il.Emit(OpCodes.Newobj, typeof(OString).GetConstructor(new[] { typeof(string) }));
			il.Emit(OpCodes.Ret);
			type.CreateType();
			// The assembly is saved into the directory passed to DefineDynamicAssembly, which is
			// the plugin folder.
			asm.Save("OlcusTestPlugin.dll");
			try
			{
				// A fresh PluginManager is created after the DLL is saved, so the script can
				// declare the greeter by its short name.
				new PluginManager();
				BehindLicence.setUp();
				string script = "declare\ng : Greeter\nbody\nconsole.echo(g.greet(\"world\"))\n";
				Exception e = Assert.ThrowsAny<Exception>(() => BehindLicence.run(script));
				Assert.Contains("Invalid Signature for Plugin g(PlgGreeter)", e.Message);
				// refused before its create hook ran
				Assert.Equal(0, PluginManager.get().getFunctionTypeByName("PlgGreeter").GetField("created").GetValue(null));

				// Unsafe mode is switched on in the configuration. The new parser is made unsafe
				// only when the stored value reads true, ignoring case.
				Config.get().setValue("unsafe", "true");
				Parser pars = BehindLicence.newParser();
				if ("true".Equals(Config.get().getValue("unsafe", "false").ToLower()))
					pars.setUnsafe();
				string file = Path.Combine(Path.GetTempPath(), "olcus_ext_" + Guid.NewGuid().ToString("N") + ".olc");
				File.WriteAllText(file, script);
				// The script is parsed from a file, and the resulting program is then run.
				string log = BehindLicence.runProgram(pars.parseFile(file));
				File.Delete(file);
				Assert.Contains("hello world", log);
			}
			finally
			{
				// Resetting unsafe, deleting the DLL and rebuilding the plugin manager keep the
				// greeter and unsafe mode out of later tests.
				Config.get().setValue("unsafe", "false");
				File.Delete(dll);
				new PluginManager();
				BehindLicence.setUp();
			}
		}
	}
}

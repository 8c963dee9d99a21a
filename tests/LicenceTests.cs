using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using bridenex.olcus.core.licensing;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.pluginmanager;
using bridenex.support;
using Microsoft.CSharp;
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
			File.WriteAllText(file, "<License type=\"Olcus\" version=\"1.02\">" + nodes + "</License>");
			Exception e = Assert.ThrowsAny<Exception>(() => new LicenseServer(file).getLicense().checkLicensePath(path));
			return e.Message;
		}

		[Fact]
		public void parserRefusesWithoutLicenceServer()
		{
			typeof(LicenseServer).GetField("globalHook", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			BehindLicence.setUp();
			Exception e = Assert.ThrowsAny<Exception>(() => new Parser(Logger.get()));
			Assert.Contains("License server not initialized", e.Message);
		}

		[Fact]
		public void refusalsOfLicenceFiles()
		{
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
			string dll = Path.Combine(PluginManager.get().getSearchSpace(), "OlcusTestPlugin.dll");
			CompilerParameters cp = new CompilerParameters(new[] { typeof(bridenex.olcus.plugins.Plugin).Assembly.Location, "System.dll" }, dll);
			CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp,
				"namespace ext { public class PlgGreeter : bridenex.olcus.plugins.Plugin {\n" +
				" public override string getSignature() { return \"unsigned\"; }\n" +
				" public bridenex.olcus.core.variables.OString greet(bridenex.olcus.core.variables.OString who) {\n" +
				"  return new bridenex.olcus.core.variables.OString(\"hello \" + who.get()); } } }\n");
			Assert.Empty(cr.Errors);
			try
			{
				new PluginManager();
				BehindLicence.setUp();
				string script = "declare\ng : Greeter\nbody\nconsole.echo(g.greet(\"world\"))\n";
				Exception e = Assert.ThrowsAny<Exception>(() => BehindLicence.run(script));
				Assert.Contains("Invalid Signature for Plugin g(PlgGreeter)", e.Message);

				Config.get().setValue("unsafe", "true");
				Parser pars = BehindLicence.newParser();
				if ("true".Equals(Config.get().getValue("unsafe", "false").ToLower()))
					pars.setUnsafe();
				string file = Path.Combine(Path.GetTempPath(), "olcus_ext_" + Guid.NewGuid().ToString("N") + ".olc");
				File.WriteAllText(file, script);
				string log = BehindLicence.runProgram(pars.parseFile(file));
				File.Delete(file);
				Assert.Contains("hello world", log);
			}
			finally
			{
				Config.get().setValue("unsafe", "false");
				File.Delete(dll);
				new PluginManager();
				BehindLicence.setUp();
			}
		}
	}
}

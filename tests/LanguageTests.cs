/*
 * Runs small scripts and checks the text they log for each language feature: typed global
 * sections, operator precedence, control flow, subs with locals and recursion, fork, exception
 * handlers, arrays, plugin properties and events, includes and line continuation. Most tests
 * assert on substrings of the returned log. The structural and syntax tests instead expect the run
 * to throw during parsing. One test drives Maintenance directly to show that globals are reset
 * between two runs of one parsed program, and that a destroyed program is refused.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using bridenex.olcus.core;
using bridenex.olcus.core.parser;
using Xunit;

namespace Olcus.Tests
{
	public class LanguageTests
	{
		/// <summary>
		/// Every script test goes through this helper; its result is the text the run logged, which
		/// the assertions search.
		/// </summary>
		private static string run(string script)
		{
			return BehindLicence.run(script);
		}

		[Fact]
		public void sectionsAndTypedGlobals()
		{
			// A global line is name : type with an optional initialiser, and array takes none.
			// Statements start after body.
			string log = run(
				"global\n" +
				"i : integer = 3\n" +
				"l : long = 70000\n" +
				"f : float = 1.5\n" +
				"d : double = 2.25\n" +
				"b : boolean = true\n" +
				"s : string = \"txt\"\n" +
				"a : array\n" +
				"body\n" +
				"console.echo(\"i=\" + i + \" l=\" + l + \" f=\" + f + \" d=\" + d + \" b=\" + b + \" s=\" + s)\n" +
				"i = i + 1\n");
			Assert.Contains("i=3 l=70000 f=1.5 d=2.25 b=true s=txt", log);
		}

		[Fact]
		public void expressionsAndOperators()
		{
			string log = run(
				"global\n" +
				"a : integer = 1\n" +
				"b : integer = 2\n" +
				"c : integer = 4\n" +
				"body\n" +
				"console.echo(\"p=\" + (2 + 3 * 4) + \" q=\" + ((2 + 3) * 4) + \" r=\" + (20 / 4 - 1))\n" +
				"if(c >= 3)\n console.echo(\"ge ok\")\nelse\n console.echo(\"ge wrong\")\nendif\n" +
				"if(a <= 1)\n console.echo(\"le ok\")\nendif\n" +
				"if(a == 1 and b == 2)\n console.echo(\"and ok\")\nendif\n" +
				"if(a == 1 and b == 3)\n console.echo(\"and wrong\")\nendif\n" +
				"if(a == 2 or b == 2)\n console.echo(\"or ok\")\nendif\n" +
				"if(not(a == 2))\n console.echo(\"not ok\")\nendif\n" +
				"if(not b * 0)\n console.echo(\"not product ok\")\nendif\n" +
				"console.echo(\"q=\" + string.left(\"ab\\\"\", 2))\n" +
				"if(a != b)\n console.echo(\"ne ok\")\nendif\n" +
				"inc(a)\n" +
				"dec(c)\n" +
				"console.echo(\"a=\" + a + \" c=\" + c)\n");
			// Traced: 2 + 3 * 4 = 14 shows that multiplication binds first, (2 + 3) * 4 = 20, and
			// 20 / 4 - 1 = 4.
			Assert.Contains("p=14 q=20 r=4", log);
			Assert.Contains("ge ok", log);
			Assert.DoesNotContain("ge wrong", log);
			Assert.Contains("le ok", log);
			Assert.Contains("and ok", log);
			Assert.DoesNotContain("and wrong", log);
			Assert.Contains("or ok", log);
			Assert.Contains("not ok", log);
			// With b = 2 the product b * 0 is 0, and this branch is expected to run.
			Assert.Contains("not product ok", log);
			// The script literal ab\" holds three characters with an escaped quote last, and left
			// of 2 keeps ab.
			Assert.Contains("q=ab", log);
			Assert.Contains("ne ok", log);
			// inc takes a from 1 to 2, and dec takes c from 4 to 3.
			Assert.Contains("a=2 c=3", log);
		}

		[Fact]
		public void ifWhileAndGoto()
		{
			string log = run(
				"global\n" +
				"n : integer = 0\n" +
				"body\n" +
				"while(n < 5)\n inc(n)\nwend\n" +
				"if(n == 5) console.echo(\"one-line\")\n" +
				"goto(skip)\n" +
				"console.echo(\"skipped\")\n" +
				"label(skip)\n" +
				"console.echo(\"n=\" + n)\n");
			// The loop stops at n = 5, so the one-line if form, written without endif, prints.
			Assert.Contains("one-line", log);
			// goto jumps over the echo to the label.
			Assert.DoesNotContain("skipped", log);
			Assert.Contains("n=5", log);
		}

		[Fact]
		public void subsWithParametersLocalsAndRecursion()
		{
			string log = run(
				"global\n" +
				"r : integer = 0\n" +
				"body\n" +
				"r = gosub(\"twice\", 21)\n" +
				"console.echo(\"r=\" + r)\n" +
				"r = gosub(\"fact\", 5)\n" +
				"console.echo(\"fact=\" + r)\n" +
				"end\n" +
				"sub(\"twice\", subn:integer)\n" +
				"new(newt:integer)\n" +
				"newt = subn * 2\n" +
				"return(newt)\n" +
				"sub(\"fact\", n:integer)\n" +
				"new(m:integer)\n" +
				"new(k:integer)\n" +
				"m = 1\n" +
				"if(n > 1)\n" +
				" k = n - 1\n" +
				" m = gosub(\"fact\", k)\n" +
				" m = n * m\n" +
				"endif\n" +
				"return(m)\n");
			// twice returns 21 * 2 = 42. fact recurses down to n = 1 and gives 5 * 4 * 3 * 2 * 1 =
			// 120; that product holds only if m and k made with new stay separate for each call.
			Assert.Contains("r=42", log);
			Assert.Contains("fact=120", log);
		}

		[Fact]
		public void forkRunsASecondExecutor()
		{
			string log = run(
				"global\n" +
				"f : integer = 0\n" +
				"body\n" +
				"f = fork()\n" +
				"if(f == 1)\n console.echo(\"child\")\nelse\n console.echo(\"parent\")\nendif\n");
			// Both branches show in one log, so fork returns 1 in one executor and another value
			// in the other, and both write to the same output.
			Assert.Contains("child", log);
			Assert.Contains("parent", log);
		}

		[Fact]
		public void exceptionsAreCaughtAndReported()
		{
			string log = run(
				"global\n" +
				"msg : string = \"\"\n" +
				"body\n" +
				"onexception(h)\n" +
				"exception(\"boom\")\n" +
				"console.echo(\"not reached\")\n" +
				"end\n" +
				"label(h)\n" +
				"msg = lastexception()\n" +
				"console.echo(\"caught \" + msg)\n");
			// Control passes to the label named in onexception, and lastexception returns the
			// message that was given to exception.
			Assert.Contains("caught boom", log);
			Assert.DoesNotContain("not reached", log);
		}

		[Fact]
		public void decimalStringsReadTheSameInEveryCulture()
		{
			System.Globalization.CultureInfo saved = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
			// DefaultThreadCurrentCulture is the culture new threads start with. German uses a
			// comma as the decimal separator, and the old value is restored in finally so later
			// tests keep their culture.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				string log = run("global\ns : string = \"1.5\"\nf : float = 0\nbody\nf = s\nf = f * 2\nconsole.echo(\"f=\" + f)\n");
				// The string 1.5 must convert as one and a half, so doubling it gives 3. The
				// newline in the expectation rules out any longer number.
				Assert.Contains("f=3\n", log);
			}
			finally
			{
				System.Globalization.CultureInfo.DefaultThreadCurrentCulture = saved;
			}
		}

		[Fact]
		public void uncaughtErrorIsLoggedWithItsLine()
		{
			string log = run(
				"body\n" +
				"console.echo(\"before\")\n" +
				"exception(\"bad thing\")\n" +
				"console.echo(\"after\")\n");
			Assert.Contains("before", log);
			Assert.Contains("MainExec:3 : bad thing", log);
			Assert.DoesNotContain("after", log);
		}

		[Fact]
		public void arraysStoreValues()
		{
			string log = run(
				"global\n" +
				"arr : array\n" +
				"i : integer = 0\n" +
				"body\n" +
				"while(i < 3)\n arr[i] = i\n inc(i)\nwend\n" +
				"console.echo(\"v=\" + arr[0] + arr[1] + arr[2] + \" len=\" + arr.len)\n");
			// The values concatenate after the string prefix and give 012, and len counts the
			// three entries.
			Assert.Contains("v=012 len=3", log);
		}

		[Fact]
		public void globalsAreResetBeforeEachRun()
		{
			Maintenance maint = new Maintenance();
			BehindLicence.setUp();
			maint.log = bridenex.support.Logger.get();
			Parser pars = BehindLicence.newParser();
			// The program is parsed and finalised once, then run twice from the same Maintenance.
			pars.parseStream(new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("global\ni : integer = 3\nbody\nconsole.echo(\"i=\" + i)\ni = i + 10\n"))));
			pars.finalizeProg();
			maint.prog = pars.prog;
			// mark records the current output position, so since returns only what these runs log.
			int mark = BehindLicence.output.mark();
			maint.runProgram(false);
			// Each run completes before the next one starts.
			maint.pollCompetionWait();
			maint.runProgram(false);
			maint.pollCompetionWait();
			string log = BehindLicence.output.since(mark);
			// Splitting on i=3 yields one piece more than there are matches, so exactly two runs
			// printed the initial value. i=13 would mean the second run kept the first run's i +
			// 10.
			Assert.Equal(2, log.Split(new[] { "i=3" }, StringSplitOptions.None).Length - 1);
			Assert.DoesNotContain("i=13", log);
			// a torn-down program is not run again
			maint.destroyProgram();
			maint.runProgram(false);
			// runProgram is not expected to throw here; its refusal is read from the log.
			Assert.Contains("Exception:Parse a program first, please.", BehindLicence.output.since(mark));
		}

		[Fact]
		public void arrayCommands()
		{
			string log = run(
				"global\n" +
				"arr : array\n" +
				"b : boolean = false\n" +
				"n : integer = 0\n" +
				"body\n" +
				"arr.add(\"k\", 7)\n" +
				"arr[\"x\"] = \"y\"\n" +
				"b = arr.contains(\"k\")\n" +
				"console.echo(\"has k \" + b + \" k=\" + arr[\"k\"])\n" +
				"b = arr.remove(\"k\")\n" +
				"b = arr.contains(\"k\")\n" +
				"n = arr.len\n" +
				"console.echo(\"has k \" + b + \" len=\" + n)\n");
			Assert.Contains("has k true k=7", log);
			// remove drops k and leaves only x, so len is 1.
			Assert.Contains("has k false len=1", log);
		}

		[Fact]
		public void pluginCallsPropertiesAndEvents()
		{
			int port;
			// The local peer writes one line, then holds the connection for a second so the client
			// can read it before the close.
			TcpListener peer = SocketTests.listen(out port);
			SocketTests.serve(peer, (r, w) => { w.Write("hello line\n"); Thread.Sleep(1000); });
			try
			{
				// setevent sends the client's getline event to sub online, which stores the line
				// in got. The body polls every 20 ms until the event has fired.
				string log = run(
					"declare\n" +
					"t : TestPlugin\n" +
					"c : PlgSocketClient\n" +
					"global\n" +
					"got : string = \"\"\n" +
					"body\n" +
					"t.Data = 42\n" +
					"got = t.Data\n" +
					"console.echo(\"data=\" + got + \" \" + string.left(\"abcdef\", 3))\n" +
					"got = \"\"\n" +
					"c.setevent(getline, online)\n" +
					"c.Port = " + port + "\n" +
					"c.open()\n" +
					"while(got == \"\")\n" +
					" system.sleep(20)\n" +
					"wend\n" +
					"console.echo(\"got \" + got)\n" +
					"c.close()\n" +
					"end\n" +
					"sub(\"online\", line:string)\n" +
					"got = line\n" +
					"return()\n");
				Assert.Contains("data=42 abc", log);
				Assert.Contains("got hello line", log);
			}
			finally
			{
				// Stopping the listener in finally frees the port even when an assertion fails.
				peer.Stop();
			}
		}

		[Fact]
		public void includeWrapRemarksAndSemicolon()
		{
			// The include file gets a unique temporary name, and the script pulls it in by its
			// absolute path.
			string inc = Path.Combine(Path.GetTempPath(), "olcus_inc_" + Guid.NewGuid().ToString("N") + ".olc");
			File.WriteAllText(inc, "console.echo(\"from include\")\n");
			try
			{
				// The script uses a # remark, a line that ends in _ and continues on the next, a
				// trailing semicolon, and an include.
				string log = run(
					"body\n" +
					"# a remark\n" +
					"console.echo(\"wrapped \" + _\n\"line\");\n" +
					"#include(" + inc + ")\n");
				Assert.Contains("wrapped line", log);
				Assert.Contains("from include", log);
			}
			finally
			{
				File.Delete(inc);
			}
		}

		/// <summary>
		/// Each case must stop the parse: an if or while without its closing keyword, a goto to a
		/// missing label, a repeated label, and an array passed where string.left takes a count.
		/// </summary>
		[Theory]
		[InlineData("body\nif(1 == 1)\nconsole.echo(\"x\")\n")]
		[InlineData("body\nwhile(1 == 1)\nconsole.echo(\"x\")\n")]
		[InlineData("body\ngoto(nowhere)\n")]
		[InlineData("body\nlabel(a)\nlabel(a)\n")]
		[InlineData("global\na : array\nbody\nconsole.echo(string.left(\"abc\", a))\n")]
		public void structuralErrorsStopTheParse(string script)
		{
			Assert.ThrowsAny<Exception>(() => run(script));
		}

		[Fact]
		public void syntaxErrorNamesFileAndLine()
		{
			ParsingException e = Assert.Throws<ParsingException>(() => run("body\nconsole.echo(\"ok\")\nthis is no statement\n"));
			Assert.Contains(".olc", e.Message);
			Assert.Contains("3", e.Message);
		}
	}
}

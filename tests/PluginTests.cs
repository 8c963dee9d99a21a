/*
 * Runs scripts that declare and call the built-in plugins on files in a temporary folder for each
 * test. Covered are the declaration forms and the system, math, string, console, file, array, file
 * writer and reader, logger and test plugins. Most tests check the log the run returns; file tests
 * also read what the scripts wrote. The constructor creates the folder, Dispose deletes it with
 * its contents, and path builds names inside it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>The built-in plugins, called from scripts on real files in a temporary folder.</summary>
	public class PluginTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "olcus_plg_" + Guid.NewGuid().ToString("N"));

		public PluginTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private string path(string name)
		{
			return Path.Combine(dir, name);
		}

		[Fact]
		public void declaringByShortAndFullNameWithInitializers()
		{
			// A plugin can be declared by short name or with the Plg prefix, and an argument in
			// parentheses initialises the instance. Here the reader opens in.txt and its first
			// readLine gives first.
			File.WriteAllText(path("in.txt"), "first\nsecond\n");
			string log = BehindLicence.run(
				"declare\n" +
				"m2 : Math\n" +
				"s2 : PlgString\n" +
				"fr : FileReader(\"" + path("in.txt") + "\")\n" +
				"body\n" +
				"console.echo(\"m2=\" + m2.abs(0 - 3) + \" s2=\" + s2.len(\"abcd\") + \" fr=\" + fr.readLine())\n");
			Assert.Contains("m2=3 s2=4 fr=first", log);
		}

		[Fact]
		public void refusedDeclarations()
		{
			// Scripts use math without declaring it, so the name is already taken and a second
			// declaration is refused.
			Exception dup = Assert.ThrowsAny<Exception>(() => BehindLicence.run("declare\nmath : PlgMath\n"));
			Assert.Contains("already in use", dup.Message);
			Assert.ThrowsAny<Exception>(() => BehindLicence.run("declare\nx : NoSuchPlugin\n"));
		}

		[Fact]
		public void systemFunctions()
		{
			// The stubs folder goes first on PATH, using the ':' separator, so netSend runs a
			// helper from there. The helper is expected to write the host and message to the file
			// named by NET_SEND_LOG.
			string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
			Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
			Environment.SetEnvironmentVariable("NET_SEND_LOG", path("netsend.log"));
			Environment.SetEnvironmentVariable("OLCUS_TEST_ENV", "env-value");
			// A 600 ms sleep is accepted if at least 590 ms passed. system.exit ends the run
			// before the final 2000 ms sleep.
			string log = BehindLicence.run(
				"global\n" +
				"t0 : integer = 0\n" +
				"t1 : integer = 0\n" +
				"body\n" +
				"t0 = system.militime()\n" +
				"system.sleep(600)\n" +
				"t1 = system.militime() - t0\n" +
				"if(t1 >= 590) console.echo(\"slept\")\n" +
				"console.echo(\"env=\" + system.getEnvironment(\"OLCUS_TEST_ENV\"))\n" +
				"console.echo(\"dt=\" + system.dateTime() + \"|\" + system.date() + \"|\" + system.time() + \"|\" + system.dateTime(\"yyyy\"))\n" +
				"console.echo(\"mt=\" + system.militimeToDateTime(3723500, \"HH:mm:ss.fff\"))\n" +
				"console.echo(\"arg0=\" + system.getCommandLineArg(0))\n" +
				"system.netSend(\"host1\", \"hello there\")\n" +
				"system.exit()\n" +
				"system.sleep(2000)\n" +
				"console.echo(\"after exit\")\n");
			Assert.Contains("slept", log);
			Assert.Contains("env=env-value", log);
			// The pattern expects two-digit, two-digit, four-digit dates joined by dots and
			// hh:mm:ss times, and dateTime("yyyy") must give the current year.
			Assert.Matches(@"dt=\d\d\.\d\d\.\d{4} \d\d:\d\d:\d\d\|\d\d\.\d\d\.\d{4}\|\d\d:\d\d:\d\d\|" + DateTime.Now.Year, log);
			// 3723500 ms is 1 h, 2 min and 3.5 s, so HH:mm:ss.fff gives 01:02:03.500.
			Assert.Contains("mt=01:02:03.500", log);
			Assert.Matches(@"arg0=\S+", log);
			Assert.Equal("host1\nhello there\n", File.ReadAllText(path("netsend.log")));
			// The run stops at system.exit, so the last echo never appears.
			Assert.DoesNotContain("after exit", log);
		}

		[Fact]
		public void mathFunctions()
		{
			string log = BehindLicence.run(
				"body\n" +
				"console.echo(\"a=\" + math.abs(0 - 5) + \" max=\" + math.max(3, 9) + \" min=\" + math.min(3, 9) + \" maxInt=\" + math.maxInt() + \" sign=\" + math.sign(0 - 4))\n" +
				"console.echo(\"asin=\" + math.round(math.asin(1.0), 4) + \" atan2=\" + math.round(math.atan2(0.0, 1.0), 4) + \" cos=\" + math.round(math.cos(0.0), 1))\n" +
				"console.echo(\"sqrt=\" + math.sqrt(16.0) + \" pow=\" + math.pow(2.0, 10.0) + \" floor=\" + math.floor(2.7) + \" ceil=\" + math.ceiling(2.1) + \" log10=\" + math.log10(1000.0))\n" +
				"console.echo(\"big=\" + math.bigMul(100000, 100000) + \" rem=\" + math.divRem(17, 5) + \" r=\" + math.round(2.6))\n" +
				"console.echo(\"rnd ok \" + (math.random(10) < 10))\n");
			// maxInt is the largest 32-bit int, and sign of -4 is -1.
			Assert.Contains("a=5 max=9 min=3 maxInt=2147483647 sign=-1", log);
			// asin(1) is pi/2, which rounds to 1.5708 at four places.
			Assert.Contains("asin=1.5708 atan2=1.5708 cos=1", log);
			Assert.Contains("sqrt=4 pow=1024 floor=2 ceil=3 log10=3", log);
			// 100000 * 100000 is 10000000000, beyond the 32-bit range; divRem's value is not
			// checked, only the text before it.
			Assert.Contains("big=10000000000 rem=", log);
			Assert.Contains(" r=3", log);
			Assert.Contains("rnd ok true", log);
		}

		[Fact]
		public void stringFunctions()
		{
			string log = BehindLicence.run(
				"global\n" +
				"parts : array\n" +
				"body\n" +
				"console.echo(string.sub(\"hello\", 1, 3) + \"|\" + string.subByLen(\"hello\", 1, 3) + \"|\" + string.left(\"hello\", 2) + \"|\" + string.right(\"hello\", 2) + \"|\" + string.index(\"hello\", 4))\n" +
				"console.echo(\"\" + string.indexOf(\"hello\", \"ll\") + \"|\" + string.length(\"hello\") + \"|\" + string.intToHex(300))\n" +
				"parts = string.split(\"a,b,c\", \",\")\n" +
				"console.echo(\"split=\" + parts[2] + parts.len)\n" +
				"parts[0] = 1\n" +
				"parts[1] = 171\n" +
				"parts[2] = 16\n" +
				"console.echo(\"hex=\" + string.arrayToHex(parts, \":\"))\n" +
				"console.echo(string.index(\"hello\", 5))\n");
			// sub takes a start and an end index and gives el for 1 to 3. subByLen takes a length
			// and gives ell. index 4 is the last character, o.
			Assert.Contains("el|ell|he|lo|o", log);
			// ll is found at 2, hello has 5 characters, and 300 is 12c in hex.
			Assert.Contains("2|5|12c", log);
			// Splitting a,b,c on the comma gives three parts, with c at index 2.
			Assert.Contains("split=c3", log);
			// 1, 171 and 16 become two-digit lower-case hex joined by the separator: 01:ab:10.
			Assert.Contains("hex=01:ab:10", log);
			// Index 5 is past the last character of hello, so the call is logged as an error.
			Assert.Contains("Invalid string start index 5", log);
		}

		[Fact]
		public void consoleInputReadsStandardInput()
		{
			TextReader saved = Console.In;
			// Console.In is replaced for the run and restored in finally.
			Console.SetIn(new StringReader("typed line\n"));
			try
			{
				string log = BehindLicence.run("body\nconsole.echo(\"in=\" + console.input())\n");
				Assert.Contains("in=typed line", log);
			}
			finally
			{
				Console.SetIn(saved);
			}
		}

		[Fact]
		public void fileFunctions()
		{
			// Because log000.txt exists, createSequencedFileName is expected to return the next
			// number, log001.txt.
			File.WriteAllText(path("log000.txt"), "x");
			File.WriteAllText(path("gone.txt"), "x");
			string log = BehindLicence.run(
				"body\n" +
				"console.echo(\"seq=\" + file.createSequencedFileName(\"" + path("log") + "\"))\n" +
				"console.echo(\"e1=\" + file.exists(\"" + path("gone.txt") + "\"))\n" +
				"file.deleteFile(\"" + path("gone.txt") + "\")\n" +
				"console.echo(\"e2=\" + file.exists(\"" + path("gone.txt") + "\"))\n" +
				"file.deleteFile(\"" + path("gone.txt") + "\")\n");
			Assert.Contains("seq=" + path("log001.txt"), log);
			Assert.Contains("e1=true", log);
			Assert.Contains("e2=false", log);
			// The second delete targets a file that is already gone, and its message is expected
			// in the log.
			Assert.Contains("because it does not exist", log);
		}

		[Fact]
		public void arrayPluginKeepsValues()
		{
			string log = BehindLicence.run(
				"declare\n" +
				"a : Array\n" +
				"global\n" +
				"v : string = \"one\"\n" +
				"body\n" +
				"a.put(\"k\", v)\n" +
				"v = \"two\"\n" +
				"console.echo(\"k=\" + a.pull(\"k\") + \" has=\" + a.exists(\"k\") + a.exists(\"z\"))\n" +
				"a.pull(\"z\")\n");
			// put stores the value, so changing v afterwards leaves k as one. exists gives true
			// and then false.
			Assert.Contains("k=one has=truefalse", log);
			// Pulling a missing key is logged as an error.
			Assert.Contains("The index 'z' does not exist", log);
		}

		[Fact]
		public void fileWriterAndReader()
		{
			string f = path("out.txt");
			File.WriteAllText(f, "old\n");
			BehindLicence.run(
				"declare\n" +
				"fw : PlgFileWriter(\"" + f + "\")\n" +
				"fr : PlgFileReader\n" +
				"global\n" +
				"line : string = \"\"\n" +
				"c : integer = 0\n" +
				"body\n" +
				"fw.write(\"appended\")\n" +
				"fw.setNewLineWindows()\n" +
				"fw.writeLine(\"!\")\n" +
				"fw.close()\n" +
				"fw.createFile(\"" + path("new.txt") + "\")\n" +
				"fw.setNewLineUnix()\n" +
				"fw.writeLine(\"n1\")\n" +
				"fw.close()\n" +
				"fr.open(\"" + f + "\")\n" +
				"c = fr.read()\n" +
				"line = fr.readLine()\n" +
				"console.echo(\"c=\" + c + \" line=\" + line + \" eof=\" + fr.eof())\n" +
				"fr.close()\n");
			// The writer opened on an existing file appends: old is kept, then appended and ! with
			// a Windows line end. createFile then moves the writer to new.txt, which gets Unix
			// line ends.
			Assert.Equal("old\nappended!\r\n", File.ReadAllText(f));
			Assert.Equal("n1\n", File.ReadAllText(path("new.txt")));
			// createFile on a file that already exists is refused and logged.
			string log = BehindLicence.run("declare\nfw : PlgFileWriter\nbody\nfw.createFile(\"" + f + "\")\n");
			Assert.Contains("already exists", log);
		}

		[Fact]
		public void loggerWritesAndRotates()
		{
			string f = path("script.log");
			// Starting with 1 MiB plus a newline makes the logger rotate. The old content is
			// expected in exactly one script.log*.gz archive, under the entry script.log.tmp.
			File.WriteAllText(f, new string('x', 1024 * 1024) + "\n");
			BehindLicence.run(
				"declare\n" +
				"lg : Logger(\"" + f + "\")\n" +
				"body\n" +
				"lg.log(\"rotate now\")\n" +
				"lg.setLevel(4)\n" +
				"lg.log(lg.error(), \"an error\")\n" +
				"lg.log(lg.debug(), \"a debug line\")\n" +
				"lg.log(\"plain info\")\n");
			string text = File.ReadAllText(f);
			Assert.Contains("[info]:rotate now", text);
			// After setLevel(4), the error line is written but the debug line is not.
			Assert.Contains("[error]:an error", text);
			Assert.DoesNotContain("a debug line", text);
			Assert.Contains("[info]:plain info", text);
			// Exactly one archive may match, so the rotation runs once in this test.
			string[] zips = Directory.GetFiles(dir, "script.log*.gz");
			Assert.Single(zips);
			using (ZipFile zip = new ZipFile(zips[0]))
			using (StreamReader r = new StreamReader(zip.GetInputStream(zip.GetEntry("script.log.tmp"))))
				Assert.StartsWith(new string('x', 1024 * 1024) + "\n", r.ReadToEnd());
		}

		[Fact]
		public void testPluginProperties()
		{
			string log = BehindLicence.run(
				"declare\n" +
				"t : TestPlugin\n" +
				"global\n" +
				"s : string = \"\"\n" +
				"d : double = 2.5\n" +
				"body\n" +
				"s = t.Data1\n" +
				"console.echo(\"before \" + s)\n" +
				"t.Data1 = \"changed\"\n" +
				"t.Bool1 = true\n" +
				"t.Doub = d\n" +
				"s = t.Data1\n" +
				"console.echo(\"after \" + s)\n" +
				"s = t.Bool1\n" +
				"console.echo(\"bool \" + s)\n" +
				"s = t.Doub\n" +
				"console.echo(\"doub \" + s)\n");
			// TestPlugin's Data1 starts as Test42. Data1, Bool1 and Doub are then set and read
			// back as strings.
			Assert.Contains("before Test42", log);
			Assert.Contains("after changed", log);
			Assert.Contains("bool true", log);
			Assert.Contains("doub 2.5", log);
		}
	}
}

/*
 * Exercises the Logger and its outputs. The text box and list box outputs are checked for level
 * filtering and trimming, and the console output for filtering too. Phone-home posts logged errors
 * to a feedback server and keeps its file when the post fails, and it is also tested while two
 * executors log at once. The last test round-trips Config, RegistryHelper, the two encryption
 * helpers and XmlTools. Controls are created and read only through Ui.call, and checks poll with
 * Ui.waitFor rather than reading straight after logging.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using bridenex.support;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>The Logger's outputs, the feedback report and the settings.</summary>
	public class LoggingTests
	{
		[Fact]
		public void textBoxAndListBoxShowTheLinesTheirLevelLetsThroughAndTrim()
		{
			Ui.start();
			// The controls and the outputs that wrap them are created on the UI thread.
			TextBox tb = Ui.call(() => new TextBox { Multiline = true });
			ListBox lb = Ui.call(() => new ListBox());
			Logger log = new Logger();
			// With the level at ERROR, both outputs must filter out the warning below.
			log.setLoglevel(Logger.ERROR);
			LogOutToTextBox tbOut = Ui.call(() => new LogOutToTextBox(tb));
			LogOutToListbox lbOut = Ui.call(() => new LogOutToListbox(lb));
			log.addOutput(tbOut);
			log.addOutput(lbOut);
			log.log(Logger.ERROR, "shown error");
			log.log(Logger.WARNING, "hidden warning");
			Ui.waitFor(() => Ui.call(() => lb.Items.Count) == 2);
			// The list box first gets a day header line, then the timestamped entry, so it holds
			// two items.
			Assert.StartsWith("---- new Day:", Ui.call(() => (string)lb.Items[0]));
			Assert.Matches(@"^\d\d:\d\d:\d\d \[error\]:shown error$", Ui.call(() => (string)lb.Items[1]));
			Ui.waitFor(() => Ui.call(() => tb.Text).Contains("shown error"));
			Assert.DoesNotContain("hidden warning", Ui.call(() => tb.Text));

			// with room for 20 lines, an overfull box drops its oldest 2
			typeof(LogOutToTextBox).GetField("maxItems", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(tbOut, 20);
			typeof(LogOutToListbox).GetField("maxItems", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(lbOut, 20);
			for (int i = 0; i < 22; i++)
				log.log(Logger.ERROR, "line " + i);
			Ui.waitFor(() => Ui.call(() => tb.Text).Contains("line 21"));
			log.log(Logger.ERROR, "last line");
			Ui.waitFor(() => Ui.call(() => tb.Text).Contains("last line") && Ui.call(() => lb.Items.Count) == 21);
			string text = Ui.call(() => tb.Text);
			Assert.DoesNotContain("new Day", text);
			Assert.Contains("line 0", text);
			Assert.Contains("last line", text);
			Assert.Equal(21, Ui.call(() => lb.Items.Count));
			Assert.EndsWith("line 2", Ui.call(() => (string)lb.Items[0]));
			Assert.EndsWith("last line", Ui.call(() => (string)lb.Items[20]));
		}

		[Fact]
		public void consoleOutputWritesTheLines()
		{
			// Console.Out is swapped for a StringWriter and restored in finally, so later output
			// goes back to the real console.
			TextWriter saved = Console.Out;
			StringWriter sw = new StringWriter();
			Console.SetOut(sw);
			try
			{
				Logger log = new Logger();
				log.setLoglevel(Logger.INFO);
				log.outputToConsole();
				log.log(Logger.INFO, "to the console");
				// DEBUG is below INFO, so this line must not reach the writer.
				log.log(Logger.DEBUG, "not shown");
			}
			finally
			{
				Console.SetOut(saved);
			}
			Assert.Matches(@"\d\d:\d\d:\d\d \[info\]:to the console", sw.ToString());
			Assert.DoesNotContain("not shown", sw.ToString());
		}

		/// <summary>
		/// The refused start logs its error; on closing the log, phone-home posts it to the
		/// feedback stand-in and deletes its file, or keeps the file when nothing listens.
		/// </summary>
		[Fact]
		public void phoneHomePostsLoggedErrorsToTheFeedbackServer()
		{
			string temp = Path.GetTempPath() + "temp.dbg";
			string store = Path.Combine(Path.GetTempPath(), "olcus_feedback_" + Guid.NewGuid().ToString("N"));
			// Binding port 0 lets the system pick a free port. The listener is stopped again so
			// the server process can bind that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/feedback_server.py"));
			// The feedback server is a script run with python3. It gets the port and the file
			// where it stores the lines posted to it.
			Process server = Process.Start(new ProcessStartInfo("python3", stub + " " + port + " " + store) { UseShellExecute = false });
			Config cfg = new Config("Olcus");
			try
			{
				// Polls until a TCP connect succeeds, which means the server is listening.
				Ui.waitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
				// Removing any earlier temp.dbg means the existence checks below reflect only this
				// run.
				File.Delete(temp);
				cfg.setValue("Feedback-Server", "http://127.0.0.1:" + port + "/feedback.php");
				string title;
				StartTests.refusedStart(out title);
				// After a successful post, the file is gone.
				Assert.False(File.Exists(temp));
				bool found = false;
				// Stored lines that start with l carry an encrypted value after '=', and one of
				// them must decrypt to the corrupt-licence message.
				foreach (string line in File.ReadAllLines(store))
					if (line.StartsWith("l"))
						found |= Encrypter.get().decrypt(line.Substring(line.IndexOf('=') + 1)).Contains("License file corrupt: 'license.xml'");
				Assert.True(found);

				// With the server killed the post fails, so the second refused start must leave
				// the file in place.
				server.Kill();
				server.WaitForExit();
				StartTests.refusedStart(out title);
				Assert.True(File.Exists(temp));
			}
			finally
			{
				if (!server.HasExited)
					server.Kill();
				// The server setting is put back to its default value.
				cfg.setValue("Feedback-Server", "http://www.feedback-server.example/feedback.php");
				File.Delete(temp);
				File.Delete(store);
			}
		}

		/// <summary>Two executors logging at once, with phone-home's file output as the start adds it.</summary>
		[Fact]
		public void forkedExecutorsLogTogetherThroughPhoneHome()
		{
			string dir = Path.Combine(Path.GetTempPath(), "olcus_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			bridenex.olcus.core.Program prog = BehindLicence.parse(
				"global\n" +
				"f : integer = 0\n" +
				"body\n" +
				"f = fork()\n" +
				"gosub(\"loop\")\n" +
				"end\n" +
				"sub(\"loop\")\n" +
				"new(i:integer)\n" +
				"i = 0\n" +
				"while(i < 2000)\n console.echo(\"line \" + i)\n inc(i)\nwend\n" +
				"console.echo(\"done\")\n" +
				"return()\n");
			Logger log = new Logger();
			log.addOutput(BehindLicence.output);
			// A phone-home output writing into this test's own folder sits beside the captured
			// output, and makeGlobal installs this logger for the run.
			log.addOutput(new LogOutPhoneHome(Path.Combine(dir, "temp.dbg")));
			log.makeGlobal();
			try
			{
				// Each executor echoes 2000 lines, so a 120000 ms limit is passed.
				string got = BehindLicence.runProgram(prog, 120000);
				Assert.DoesNotContain("[critical]", got);
				// Both executors must reach done, and the two writing at once must log no critical
				// entry.
				Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(got, @"\]:done\n").Count);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void settingsAndEncryptionRoundTrips()
		{
			string app = "OlcusTestSettings";
			Config first = new Config(app);
			string key = "k" + Guid.NewGuid().ToString("N");
			// An unset key returns the caller's default, both on this instance and on a new one.
			Assert.Equal("default", first.getValue(key, "default"));
			Assert.Equal("default", new Config(app).getValue(key, "other"));
			first.setValue(key, "set");
			// A value set through one Config is read by another created afterwards.
			Assert.Equal("set", new Config(app).getValue(key, "other"));

			RegistryHelper rh = new RegistryHelper(app);
			rh.setBoolean(key + "b", true);
			rh.setPassword(key + "p", "secret");
			RegistryHelper again = new RegistryHelper(app);
			Assert.True(again.getBoolean(key + "b"));
			Assert.Equal("secret", again.getPassword(key + "p"));
			// The raw string under the password key differs from the password, so setPassword
			// stores it transformed.
			Assert.NotEqual("secret", again.getString(key + "p"));
			// Assert.Throws needs exactly Exception here, not a subclass, when the boolean key is
			// missing.
			Assert.Throws<Exception>(() => again.getBoolean(key + "missing"));

			EasyEncryption easy = new EasyEncryption();
			Assert.Equal("some text", easy.decrypt(easy.encrypt("some text")));
			string enc = Encrypter.get().encrypt("log line");
			Assert.NotEqual("log line", enc);
			Assert.Equal("log line", Encrypter.get().decrypt(enc));

			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<root><a>one</a><b/></root>");
			TreeNode tn = XmlTools.xmlToTreeNode(doc);
			// The tree's top node is the document. Its first child is root, shown with a trailing
			// colon and with two children, a and b. The text inside a shows as #text:one.
			Assert.Equal("root:", tn.Nodes[0].Text);
			Assert.Equal(2, tn.Nodes[0].Nodes.Count);
			Assert.Equal("#text:one", tn.Nodes[0].Nodes[0].Nodes[0].Text);
		}
	}
}

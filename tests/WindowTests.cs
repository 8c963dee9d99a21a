/*
 * Tests the windows that scripts open. Each script runs on a pool thread through Ui.runScript,
 * while the test finds its window and works the controls on the UI thread through Ui.call.
 * waitForForm polls the open forms every 50 ms for up to 15 seconds. The Task's result, the
 * console log, is read only after the window has been answered. The input box test also runs a
 * script through Maintenance directly, and the table test adds a loopback peer and temporary files
 * that it checks after the window closes.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using bridenex.olcus.core;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>The windows that scripts open, driven from the test on the UI thread.</summary>
	public class WindowTests
	{
		private static Form waitForForm(Func<Form, bool> match)
		{
			DateTime until = DateTime.Now.AddSeconds(15);
			while (DateTime.Now < until)
			{
				Form[] open = Ui.call(() =>
				{
					// OpenForms is copied on the UI thread, so the loop below does not walk a
					// collection that changes while windows open or close.
					Form[] all = new Form[Application.OpenForms.Count];
					((System.Collections.ICollection)Application.OpenForms).CopyTo(all, 0);
					return all;
				});
				foreach (Form f in open)
					if (Ui.call(() => f.Visible && match(f)))
						return f;
				Thread.Sleep(50);
			}
			// On timeout the message lists the type, title and visibility of every open form.
			string forms = Ui.call(() => { string s = ""; foreach (Form f in Application.OpenForms) s += f.GetType().Name + "/" + f.Text + "/" + f.Visible + "; "; return s; });
			throw new TimeoutException("window did not open: " + forms);
		}

		/// <summary>
		/// Builds a text tree of a control and its children, each level indented two spaces more
		/// than its parent.
		/// </summary>
		private static string dump(Control c, string indent = "")
		{
			StringBuilder sb = new StringBuilder(indent + c.GetType().FullName + " '" + c.Text + "' " + c.Name + "\n");
			foreach (Control ch in c.Controls)
				sb.Append(dump(ch, indent + "  "));
			return sb.ToString();
		}

		[Fact]
		public void inputBoxReturnsTheConfirmedText()
		{
			Ui.start();
			Task<string> run = Ui.runScript(
				"global\n" +
				"s : string = \"\"\n" +
				"body\n" +
				"s = system.inputBox(\"Your name?\")\n" +
				"console.echo(\"typed \" + s)\n");
			SingleInputBox box = (SingleInputBox)waitForForm(f => f is SingleInputBox);
			Assert.Equal("Your name?", Ui.call(() => box.Text));
			Ui.screenshot("/tmp/inputbox.png");
			Ui.call(() =>
			{
				Ui.field<TextBox>(box, "txtBox").Text = "Olcus";
				Ui.field<Button>(box, "button1").PerformClick();
			});
			Assert.Contains("typed Olcus", run.Result);

			// the main window's Stop closes the box and ends the script
			Maintenance maint = new Maintenance();
			maint.log = bridenex.support.Logger.get();
			maint.prog = BehindLicence.parse("body\nsystem.inputBox()\nconsole.echo(\"not reached\")\n");
			// The mark is taken before the run, so only this run's output is checked for the line
			// after the box.
			int mark = BehindLicence.output.mark();
			maint.runProgram(false);
			// An inputBox without a prompt opens with the title "Please enter Data:".
			box = (SingleInputBox)waitForForm(f => f is SingleInputBox && f.Text == "Please enter Data:");
			maint.stop();
			maint.pollCompetionWait();
			maint.destroyProgram();
			Assert.False(Ui.call(() => box.Visible));
			Assert.DoesNotContain("not reached", BehindLicence.output.since(mark));
		}

		[Fact]
		public void messageBoxWaitsUntilClosed()
		{
			Ui.start();
			Task<string> run = Ui.runScript(
				"body\n" +
				"system.msgbox(\"Hello box\")\n" +
				"console.echo(\"after box\")\n");
			Form box = waitForForm(f => f.GetType().Name.Contains("MessageBox"));
			// After half a second the script must still be waiting, which shows that msgbox blocks
			// until the box closes.
			Thread.Sleep(500);
			Assert.False(run.IsCompleted);
			Ui.screenshot("/tmp/msgbox.png");
			// The box is closed through its own Invoke, on the thread that owns it.
			box.Invoke((Action)(() => box.Close()));
			Assert.Contains("after box", run.Result);
		}

		[Fact]
		public void fileRequestersReturnTheChosenPathOrEmpty()
		{
			string chosen = System.IO.Path.GetTempFileName();
			Ui.start();
			Task<string> run = Ui.runScript(
				"global\n" +
				"s : string = \"\"\n" +
				"body\n" +
				"s = file.fileOpenDialog(\"Pick one\")\n" +
				"console.echo(\"open [\" + s + \"]\")\n" +
				"s = file.fileSaveDialog(\"Save as\")\n" +
				"console.echo(\"save [\" + s + \"]\")\n");
			Form open = waitForForm(f => f.Text == "Pick one");
			Ui.screenshot("/tmp/filedlg.png");
			Ui.call(() =>
			{
				foreach (Control c in open.Controls)
					if (c is ComboBox && c.Text == "openFileDialog1")
						c.Text = chosen;
				foreach (Control c in open.Controls)
					if (c is Button && c.Text == "Open")
						((Button)c).PerformClick();
			});
			Form save = waitForForm(f => f.Text == "Save as");
			Ui.call(() =>
			{
				foreach (Control c in save.Controls)
					if (c is Button && c.Text == "Cancel")
						((Button)c).PerformClick();
			});
			string log = run.Result;
			System.IO.File.Delete(chosen);
			Assert.Contains("open [" + chosen + "]", log);
			Assert.Contains("save []", log);
		}

		[Fact]
		public void tableWindowShowsSavesAndRaisesItsEvents()
		{
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "olcus_table_" + Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(dir);
			string csv = System.IO.Path.Combine(dir, "t.csv"), fwFile = System.IO.Path.Combine(dir, "fw.csv");
			string auto = System.IO.Path.Combine(dir, "auto.csv"), evFile = System.IO.Path.Combine(dir, "ev.csv");
			System.Net.Sockets.TcpListener peer = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			peer.Start();
			int port = ((System.Net.IPEndPoint)peer.LocalEndpoint).Port;
			Thread server = new Thread(() =>
			{
				try
				{
					using (System.Net.Sockets.TcpClient c = peer.AcceptTcpClient())
					{
						// The peer sends two lines, then holds the connection for three seconds,
						// longer than the script's one-second wait before saving.
						byte[] lines = Encoding.ASCII.GetBytes("first\nsecond\n");
						c.GetStream().Write(lines, 0, lines.Length);
						Thread.Sleep(3000);
					}
				}
				catch (Exception) {}
			});
			server.IsBackground = true;
			server.Start();
			Ui.start();
			Task<string> run = Ui.runScript(
				"declare\n" +
				"t : PlgTurboTable(\"name\", \"value\")\n" +
				"ev : TurboTable\n" +
				"c : PlgSocketClient\n" +
				"fw : PlgFileWriter\n" +
				"global\n" +
				"closed : integer = 0\n" +
				"body\n" +
				"t.setevent(windowClosed, onclose)\n" +
				"t.setTitle(\"My table\")\n" +
				"t.addColumn(\"extra\")\n" +
				"t.addRow()\n" +
				"t.setValue(\"name\", \"a\")\n" +
				"t.setValue(1, \"1\")\n" +
				"t.addRow()\n" +
				"t.setValue(\"name\", \"b\")\n" +
				"t.setValue(\"value\", \"2\")\n" +
				"t.setRow(0)\n" +
				"t.setValue(\"extra\", \"x\")\n" +
				"t.setColSize(0, 80)\n" +
				"t.setColAlign(\"value\", 2)\n" +
				"t.autoSizeCol(\"extra\")\n" +
				"t.autoSize()\n" +
				"t.setFocusLastLine(true)\n" +
				"t.saveToFile(\"" + csv + "\")\n" +
				"t.saveToFile(\"" + csv + "\")\n" +
				"fw.createFile(\"" + fwFile + "\")\n" +
				"t.saveTableToFileWriter(fw)\n" +
				"t.setRow(1)\n" +
				"t.saveRowToFileWriter(fw)\n" +
				"fw.close()\n" +
				"onexception(badinterval)\n" +
				"t.activateAutosave(\"" + auto + "\", 0)\n" +
				"label(badinterval)\n" +
				"console.echo(\"autosave refused: \" + lastexception())\n" +
				"t.activateAutosave(\"" + auto + "\", 100)\n" +
				"system.sleep(400)\n" +
				"t.deactivateAutosave()\n" +
				"onexception(badpath)\n" +
				"t.activateAutosave(\"" + dir + "/none/auto.csv\", 100)\n" +
				"system.sleep(400)\n" +
				"t.deactivateAutosave()\n" +
				"label(badpath)\n" +
				"ev.connectEvent(c.getline)\n" +
				"c.open(\"127.0.0.1\", " + port + ")\n" +
				"system.sleep(1000)\n" +
				"ev.saveToFile(\"" + evFile + "\")\n" +
				"c.close()\n" +
				"console.echo(\"saved\")\n" +
				"while(closed == 0)\n system.sleep(50)\nwend\n" +
				"console.echo(\"window closed\")\n" +
				"end\n" +
				"sub(\"onclose\")\n" +
				"closed = 1\n" +
				"return()\n");
			bridenex.olcus.core.GfxTurboTable table = (bridenex.olcus.core.GfxTurboTable)waitForForm(f => f.Text == "My table");
			DateTime until = DateTime.Now.AddSeconds(15);
			// Waits up to 15 seconds for the event table's file, written near the script's end,
			// then half a second more before reading the table.
			while (!System.IO.File.Exists(evFile) && DateTime.Now < until)
				Thread.Sleep(100);
			Thread.Sleep(500);
			ListView lv = Ui.field<ListView>(table, "listView1");
			Assert.Equal(3, Ui.call(() => lv.Columns.Count));
			// Row 0 reads a, 1, x: setValue(1, ...) filled the value column by index, and extra
			// was set after setRow(0) moved back to the first row.
			Assert.Equal("a|1|x", Ui.call(() => lv.Items[0].SubItems[0].Text + "|" + lv.Items[0].SubItems[1].Text + "|" + lv.Items[0].SubItems[2].Text));
			Ui.screenshot("/tmp/table.png");
			// Closing the table raises windowClosed, whose handler sets closed, so the script's
			// wait loop ends and run.Result returns.
			Ui.call(() => table.Close());
			string log = run.Result;
			peer.Stop();
			Assert.Contains("window closed", log);
			// The refusal of interval 0 must carry some message other than the one of a
			// reflection-wrapped exception.
			Assert.DoesNotContain("autosave refused: Exception has been thrown by the target", log);
			Assert.Contains("autosave refused: ", log);
			// a failed autosave tick is logged, and the window goes on
			Assert.Contains("[critical]:Could not find a part of the path", log);
			Assert.Equal("name;value;extra\na;1;x\nb;2\n", System.IO.File.ReadAllText(csv));
			// The second saveToFile to the same path keeps the previous file as .bak, and both
			// saves wrote the same table; row b has no extra value, so its line has two fields.
			Assert.Equal("name;value;extra\na;1;x\nb;2\n", System.IO.File.ReadAllText(csv + ".bak"));
			// The file writer ends lines with CRLF, and row b appears twice: once in the table and
			// once more from saveRowToFileWriter.
			Assert.Equal("name;value;extra\r\na;1;x\r\nb;2\r\nb;2\r\n", System.IO.File.ReadAllText(fwFile));
			Assert.Equal("name;value;extra\na;1;x\nb;2\n", System.IO.File.ReadAllText(auto));
			// The event table has one column named line, and each line the socket received became
			// a row.
			Assert.Equal("line\nfirst\nsecond\n", System.IO.File.ReadAllText(evFile));
			System.IO.Directory.Delete(dir, true);
		}
	}
}

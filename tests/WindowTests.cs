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
					Form[] all = new Form[Application.OpenForms.Count];
					((System.Collections.ICollection)Application.OpenForms).CopyTo(all, 0);
					return all;
				});
				foreach (Form f in open)
					if (Ui.call(() => f.Visible && match(f)))
						return f;
				Thread.Sleep(50);
			}
			throw new TimeoutException("window did not open");
		}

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

			// a stopped script closes the box and ends
			run = Ui.runScript(
				"global\n" +
				"f : integer = 0\n" +
				"s : string = \"\"\n" +
				"body\n" +
				"f = fork()\n" +
				"if(f == 1)\n system.sleep(1500)\n system.exit()\nelse\n s = system.inputBox()\n console.echo(\"not reached\")\nendif\n");
			box = (SingleInputBox)waitForForm(f => f is SingleInputBox);
			Assert.DoesNotContain("not reached", run.Result);
			Assert.False(Ui.call(() => box.Visible));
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
			Thread.Sleep(500);
			Assert.False(run.IsCompleted);
			Ui.screenshot("/tmp/msgbox.png");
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
	}
}

/*
 * Drives the debugger window on a paused program, clicking its buttons and menu items and reading
 * its list views by private field name. Every control access goes through Ui.call on the UI
 * thread. Each action is followed by Ui.waitFor, because the executor moves on its own thread. The
 * checks go in order: stepping by line, a breakpoint, the globals list, one microcode step, and
 * stop, which must end the run and remove the executor's tab.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using bridenex.olcus.core;
using bridenex.olcus.core.debugger;
using bridenex.olcus.core.gui;
using bridenex.support;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>The debugger window on a paused run, driven through its controls.</summary>
	public class DebuggerTests
	{
		[Fact]
		public void stepBreakpointVariablesAndStop()
		{
			Ui.start();
			BehindLicence.setUp();
			// Maintenance is built without initialize, and only the log and the parsed program are
			// set, so the licence step never runs.
			Maintenance maint = new Maintenance();
			maint.log = Logger.get();
			maint.prog = BehindLicence.parse(
				"global\n" +
				"i : integer = 0\n" +
				"body\n" +
				"i = 1\n" +
				"i = 2\n" +
				"i = 3\n" +
				"i = 4\n" +
				"console.echo(\"done \" + i)\n");
			// debug opens forms, so it is called on the UI thread.
			Ui.call(() => maint.debug());
			FormWrapper wrapper = null;
			// The debugger appears as a FormWrapper among the open forms and is told apart by its
			// title.
			Ui.waitFor(() => Ui.call(() =>
			{
				foreach (Form f in Application.OpenForms)
					if (f is FormWrapper && f.Text == "Olcus.net Debugger")
						wrapper = (FormWrapper)f;
				return wrapper != null;
			}));
			Debugger dbg = (Debugger)wrapper.getWrappedControl();
			TabControl execs = Ui.field<TabControl>(dbg, "tabExecs");
			Ui.waitFor(() => Ui.call(() => execs.TabPages.Count) == 1);
			Assert.Contains(maint.prog.getName(), Ui.call(() => Ui.field<System.Windows.Forms.Label>(dbg, "lblName").Text));
			DbgThread thread = Ui.call(() => (DbgThread)execs.TabPages[0].Tag);
			ListView source = Ui.field<ListView>(thread, "lvwSourceCode");
			// Column 2 of the selected source row holds the current line number; when nothing is
			// selected, the empty string is returned.
			Func<string> currentLine = () => Ui.call(() => source.SelectedItems.Count > 0 ? source.SelectedItems[0].SubItems[2].Text : "");

			// step one line at a time until line 4 is current, then once more
			for (int n = 0; n < 10 && currentLine() != "4"; n++)
			{
				Ui.call(() => Ui.field<Button>(dbg, "cmdStep").PerformClick());
				Thread.Sleep(400);
			}
			Assert.Equal("4", currentLine());
			Ui.call(() => Ui.field<Button>(dbg, "cmdStep").PerformClick());
			Ui.waitFor(() => currentLine() == "5");
			Assert.Equal("5", currentLine());

			// a breakpoint in line 7 stops the run there, before i = 4
			Ui.call(() =>
			{
				ContextMenuStrip menu = Ui.field<ContextMenuStrip>(thread, "contextMenuStrip1");
				foreach (ListViewItem item in source.Items)
					if (item.SubItems[2].Text == "7")
						menu.Tag = item;
				Ui.field<ToolStripMenuItem>(thread, "addBreakpointToolStripMenuItem").PerformClick();
				Ui.field<Button>(dbg, "cmdPlay").PerformClick();
			});
			Ui.waitFor(() => currentLine() == "7");
			Assert.Equal("7", currentLine());
			Assert.Equal(1, Ui.call(() => Ui.field<ListView>(dbg, "lvwBreakPoints").Items.Count));
			ListView globals = Ui.field<ListView>(dbg, "lvwGlobals");
			Ui.waitFor(() => Ui.call(() => globals.Items.Count > 0 && globals.Items[0].SubItems[2].Text == "3"));
			Assert.Equal("i=3", Ui.call(() => globals.Items[0].SubItems[1].Text + "=" + globals.Items[0].SubItems[2].Text));
			Ui.screenshot("/tmp/debugger.png");

			// one command forward
			ListView micro = Ui.field<ListView>(thread, "lvwMicroCode");
			// this program only goes forward: the current command is the last one marked
			Func<int> currentCommand = () => Ui.call(() =>
			{
				int last = -1;
				foreach (ListViewItem item in micro.Items)
					if (item.Selected)
						last = item.Index;
				return last;
			});
			// Only the index is compared, so the step must move the last selected command on by
			// exactly one.
			int before = currentCommand();
			Ui.call(() => Ui.field<Button>(dbg, "cmdMicroStep").PerformClick());
			Ui.waitFor(() => currentCommand() == before + 1);
			Assert.Equal(before + 1, currentCommand());

			Ui.call(() => Ui.field<Button>(dbg, "cmdStop").PerformClick());
			// Stop must let pollCompletion report an ended run before the tab count is checked.
			Ui.waitFor(() => maint.pollCompletion());
			Assert.True(maint.pollCompletion());
			// the ended executor's tab goes
			Ui.waitFor(() => Ui.call(() => execs.TabPages.Count) == 0);
			Assert.Equal(0, Ui.call(() => execs.TabPages.Count));
			Ui.call(() => wrapper.Close());
			// Frees the program's plugins so that later tests start clean.
			maint.destroyProgram();
		}
	}
}

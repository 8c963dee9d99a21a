using System;
using System.Drawing;
using System.Windows.Forms;
using bridenex.olcus.core;
using bridenex.olcus.core.gui;

namespace bridenex.olcus
{
	/// <summary>
	/// The start: a main window with the log and a menu, driving Maintenance.
	/// </summary>
	public class OlcusMain : Form
	{
		private Maintenance maint=null;
		private TextBox txtLog=new TextBox();
		private Timer pollTimer=new Timer();

		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new OlcusMain());
		}

		public OlcusMain()
		{
			ClientSize=new Size(760, 480);
			txtLog.Multiline=true;
			txtLog.ReadOnly=true;
			txtLog.ScrollBars=ScrollBars.Both;
			txtLog.Dock=DockStyle.Fill;
			Controls.Add(txtLog);

			MenuStrip menu=new MenuStrip();
			ToolStripMenuItem file=new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&Open...", null, delegate { openProgram(); });
			file.DropDownItems.Add("&Run", null, delegate { runProgram(); });
			file.DropDownItems.Add("&Debug", null, delegate { maint.debug(); pollTimer.Start(); });
			file.DropDownItems.Add("&Stop", null, delegate { maint.stop(); });
			file.DropDownItems.Add("&Plugins...", null, delegate { new FormWrapper(new DlgPluginManagement(), "Plugins").Show(); });
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			menu.Items.Add(file);
			Controls.Add(menu);
			MainMenuStrip=menu;

			pollTimer.Interval=100;
			pollTimer.Tick+=delegate { if (maint.pollCompletion()) pollTimer.Stop(); };
		}

		/// <summary>
		/// Maintenance builds the decoupler on this form, so it starts once the handle exists.
		/// A refused licence has shown its box and ended the application already.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			maint=new Maintenance();
			try
			{
				maint.initialize(this, txtLog);
			}
			catch (Exception)
			{
				maint=null;
				Close();
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (maint!=null)
				maint.destroy();
			base.OnFormClosed(e);
		}

		private void openProgram()
		{
			OpenFileDialog dlg=new OpenFileDialog();
			if (dlg.ShowDialog(this)==DialogResult.OK)
				maint.parse(dlg.FileName);
		}

		private void runProgram()
		{
			maint.runProgram(false);
			pollTimer.Start();
		}
	}
}

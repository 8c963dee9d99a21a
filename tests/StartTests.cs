using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using bridenex.olcus.core;
using Xunit;

namespace Olcus.Tests
{
	public class StartTests
	{
		/// <summary>Without a licence file the start refuses with the box's message.</summary>
		[Fact]
		public void startRefusesWithoutLicenceFile()
		{
			Assert.False(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "license.xml"));
			string boxTitle;
			Exception refused = refusedStart(out boxTitle);
			Assert.Equal("License file corrupt: 'license.xml'", refused.Message);
			Assert.Equal("Licensing Error", boxTitle);
		}

		/// <summary>
		/// Runs Maintenance.initialize as the start does, on a UI thread; its licence box is modal,
		/// so a timer inside the box's loop closes it.
		/// </summary>
		public static Exception refusedStart(out string boxTitle)
		{
			Exception refused = null;
			string title = null;
			Thread ui = new Thread(() =>
			{
				System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
				closer.Interval = 200;
				closer.Tick += delegate
				{
					Form[] open = new Form[Application.OpenForms.Count];
					((System.Collections.ICollection)Application.OpenForms).CopyTo(open, 0);
					foreach (Form f in open)
						if (f.Text == "Licensing Error")
						{
							title = f.Text;
							f.Close();
						}
				};
				closer.Start();
				try
				{
					// No parent form: the test host has no entry assembly for the title.
					new Maintenance().initialize(null, new TextBox());
				}
				catch (Exception e)
				{
					refused = e;
				}
				closer.Stop();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Assert.True(ui.Join(60000), "the licence box was not closed");
			Assert.NotNull(refused);
			boxTitle = title;
			return refused;
		}

		/// <summary>The forms load their images and icons from the embedded resources.</summary>
		[Fact]
		public void formsConstructWithTheirResources()
		{
			Assert.NotNull(new bridenex.olcus.plugins.PlgString().getIcon());
			Assert.NotNull(new bridenex.olcus.core.gui.FormWrapper(new TextBox(), "t").Icon);
			Assert.NotNull(new bridenex.olcus.core.gui.DockFormWrapper(new TextBox(), "t").Icon);
			Assert.NotNull(new bridenex.olcus.core.gui.DlgPluginManagement());
			Assert.NotNull(new bridenex.olcus.core.GfxTurboTable());
		}

		/// <summary>A two-line script parsed behind the licence and run: its echo is in the log.</summary>
		[Fact]
		public void scriptRunsAndEchoes()
		{
			string log = BehindLicence.run("body\nconsole.echo(\"hello \" + \"world\")\n");
			Assert.Contains("hello world", log);
		}
	}
}

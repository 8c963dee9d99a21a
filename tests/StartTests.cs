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
			Exception refused = null;
			string boxText = null;
			Thread ui = new Thread(() =>
			{
				Form main = new Form();
				IntPtr handle = main.Handle;
				// The licence box is modal: a timer inside its loop reads and closes it.
				System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
				closer.Interval = 200;
				closer.Tick += delegate
				{
					Form[] open = new Form[Application.OpenForms.Count];
					((System.Collections.ICollection)Application.OpenForms).CopyTo(open, 0);
					foreach (Form f in open)
						if (f != main && f.Text == "Licensing Error")
						{
							boxText = f.Text;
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
			Assert.Equal("License file corrupt: 'license.xml'", refused.Message);
			Assert.NotNull(boxText);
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

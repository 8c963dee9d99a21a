/*
 * Checks that each help generator writes the plugin reference in its own format (plain text,
 * markup, OpenDocument zip and RTF) into one temporary file, and that the plugin management dialog
 * lists the loaded plugins with their members. The constructor sets up licensing and builds the
 * expected manual heading from the running version, so every test compares against the same title.
 * Dispose deletes the file after each test. The dialog test creates and reads controls only
 * through Ui.call and waits with Ui.waitFor.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using bridenex.olcus.core;
using bridenex.olcus.core.DocumentationTools;
using bridenex.olcus.core.gui;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>The plugin references written from the real plugins and the compiler's XML documentation.</summary>
	public class HelpTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own GUID-named path.
		/// No extension is added because each generator writes its own format into it.
		/// </summary>
		private readonly string file = Path.Combine(Path.GetTempPath(), "olcus_ref_" + Guid.NewGuid().ToString("N"));
		private readonly string title;

		public HelpTests()
		{
			BehindLicence.setUp();
			// The version is read at run time, so the expected heading follows whichever version
			// is running.
			title = "Olcus " + new Maintenance().getVersion() + " Plugin Reference Manual";
		}

		public void Dispose()
		{
			File.Delete(file);
		}

		[Fact]
		public void textReference()
		{
			new StrHelpGenerator().saveReference(file);
			string text = File.ReadAllText(file);
			Assert.Contains(title, text);
			Assert.Contains("PlgSystem", text);
			Assert.Contains("Sleeps for a given amount of milliseconds", text);
			// The text generator writes this line for members without help data, and at least one
			// such member is expected.
			Assert.Contains("No help data available!", text);
		}

		[Fact]
		public void markupReference()
		{
			new MarkupHelpGenerator().saveReference(file);
			string text = File.ReadAllText(file);
			Assert.Contains(title, text);
			Assert.Contains("PlgMath", text);
			Assert.Contains("Sleeps for a given amount of milliseconds", text);
		}

		[Fact]
		public void openDocumentReference()
		{
			new ODTHelpGenerator().saveReference(file);
			using (ZipFile zip = new ZipFile(file))
			{
				// OpenDocument requires the uncompressed mimetype entry to come first in the
				// archive.
				Assert.Equal("mimetype", zip[0].Name);
				Assert.Equal(CompressionMethod.Stored, zip[0].CompressionMethod);
				// plain zip entries: OpenDocument readers refuse Zip64 ones
				foreach (ZipEntry e in zip)
					Assert.True(e.Version <= 20, e.Name);
				Assert.NotNull(zip.GetEntry("META-INF/manifest.xml"));
				string content;
				using (StreamReader r = new StreamReader(zip.GetInputStream(zip.GetEntry("content.xml"))))
					content = r.ReadToEnd();
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				// LoadXml throws on malformed XML, so the test fails if content.xml is not
				// well-formed.
				doc.LoadXml(content);
				Assert.Contains("text:outline-level=\"1\">" + title + "</text:h>", content);
				Assert.Contains("Plugin PlgSystem Version:", content);
				Assert.Contains("fo:font-weight=\"bold\"", content);
				Assert.Contains("fo:font-style=\"italic\"", content);
				Assert.Contains("Sleeps for a given amount of milliseconds", content);
			}
		}

		[Fact]
		public void richTextReference()
		{
			new RTFHelpGenerator().saveReference(file);
			string text = File.ReadAllText(file);
			Assert.StartsWith("{\\rtf1", text);
			Assert.Contains("{\\fs60 " + title + "}", text);
			Assert.Contains("{\\b sleep(", text);
			// The signature is split into RTF groups: the parameter name in italics, then the type
			// between separate parenthesis groups.
			Assert.Contains("{\\i timestamp}{  (}{ Integer}{ ) : }", text);
			Assert.Contains("Sleeps for a given amount of milliseconds", text);
		}

		[Fact]
		public void pluginDialogListsThePlugins()
		{
			Ui.start();
			TreeView tree = Ui.call(() =>
			{
				DlgPluginManagement dlg = new DlgPluginManagement();
				new FormWrapper(dlg, "Plugins").Show();
				return Ui.field<TreeView>(dlg, "treePlugins");
			});
			// Polls until the tree has at least one node, instead of reading it straight after
			// Show.
			Ui.waitFor(() => Ui.call(() => tree.Nodes.Count) > 0);
			Ui.screenshot("/tmp/plugins.png");
			string all = Ui.call(() =>
			{
				StringBuilder sb = new StringBuilder();
				foreach (TreeNode n in tree.Nodes)
				{
					sb.Append(n.Text).Append('\n');
					foreach (TreeNode c in n.Nodes)
						sb.Append("  ").Append(c.Text).Append('\n');
				}
				// The form is closed in the same UI call that reads the tree, before any assertion
				// can fail.
				tree.FindForm().Close();
				return sb.ToString();
			});
			Assert.Contains("PlgSystem\n", all);
			Assert.Contains("  Method sleep(", all);
			Assert.Contains("TestPlugin\n  Property Data\n", all);
			Assert.Contains("  event getline", all.ToLower());
		}
	}
}

/*
 * A panel that lists the function plugins in a tree, lets the user pick another plugin folder and
 * writes a quick reference of the plugins to a file. The host calls doFormInit through
 * IFormInitializer, and that call fills the tree. The reference button stays disabled until the
 * first fill. The button opens a context menu with two entries. Each entry hands a generator's
 * saveReference method to createReference, which asks for a file name and shows a marquee bar
 * while the save runs on the UI thread.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using bridenex.olcus.core;
using bridenex.olcus.core.gui;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.DocumentationTools;
using bridenex.support;


namespace bridenex.olcus.core.gui
{
  using Label = System.Windows.Forms.Label;
  /// <summary>
  /// Description of DlgPluginManagement.
  /// </summary>
  public class DlgPluginManagement : UserControl, IFormInitializer
  {
    private Label       label1;
    private GroupBox    groupBox1;
    private TreeView    treePlugins;
    private Button      cmdBrowsePath;
    private TextBox     txtPluginPath;
    private Button      cmdShowPlugins;
    private Button      cmdCreateQuickReference;
    private SaveFileDialog  saveFileDialog1;
    private ProgressBar progressBar1;
    private Label       lblWait;
    
    private object allPlugins = new object();
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem textDocumentToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem openOfficeDocumentToolStripMenuItem;
    private System.ComponentModel.IContainer components;        
        
    public DlgPluginManagement()
    {
      //
      // The InitializeComponent() call is required for Windows Forms designer support.
      //
      InitializeComponent();      
      cmdBrowsePath.Click += delegate { browsePluginPath(); };
      // The menu opens just under the button, offset down by the button's height.
      cmdCreateQuickReference.Click += delegate { contextMenuStrip1.Show(cmdCreateQuickReference, 0, cmdCreateQuickReference.Height); };
      // Passing saveReference as a delegate keeps createReference independent of the output
      // format; a new generator is built for each click.
      textDocumentToolStripMenuItem.Click += delegate { createReference(new StrHelpGenerator().saveReference); };
      openOfficeDocumentToolStripMenuItem.Click += delegate { createReference(new ODTHelpGenerator().saveReference); };
    }

    /// <summary>
    /// Shows the plugin folder and every plugin with its properties, methods and events.
    /// </summary>
    private void showPlugins()
    {
      txtPluginPath.Text = PluginManager.get().getSearchSpace();
      // Clearing first keeps repeated calls, such as the one after a folder change, from adding
      // duplicate nodes.
      treePlugins.Nodes.Clear();
      // Each top node is a plugin type. Its children are the properties and methods that
      // PluginManager reports as usable, then the event names, with method parameter types
      // rendered by BodyParserFunctions.
      foreach (System.Type typ in PluginManager.get().getFunctionPlugins())
      {
        TreeNode plugin = treePlugins.Nodes.Add(typ.Name);
        foreach (System.Reflection.PropertyInfo pi in PluginManager.getUsableProperties(typ))
          plugin.Nodes.Add("Property " + pi.Name);
        foreach (System.Reflection.MethodInfo mi in PluginManager.getUsableMethods(typ))
          plugin.Nodes.Add("Method " + mi.Name + "(" + BodyParserFunctions.methodTypesToString(mi) + ")");
        foreach (string evt in PluginManager.getEventNames(typ))
          plugin.Nodes.Add("Event " + evt);
      }
      // The reference button is enabled only once the tree has been filled.
      cmdCreateQuickReference.Enabled = true;
    }

    /// <summary>
    /// Another plugin folder is kept in the config; a new plugin manager reads it.
    /// </summary>
    private void browsePluginPath()
    {
      FolderBrowserDialog dlg = new FolderBrowserDialog();
      // The browser opens at the folder currently shown in the text box.
      dlg.SelectedPath = txtPluginPath.Text;
      if (dlg.ShowDialog(this) != DialogResult.OK)
        return;
      // The setting is relative to the application's folder.
      System.Uri appDir = new System.Uri(System.AppDomain.CurrentDomain.BaseDirectory);
      // The trailing slash keeps the stored path in directory form. For example, a base of C:/app/
      // and a chosen C:/app/plugins give plugins/. Unescaping stores characters such as spaces
      // literally rather than as %20.
      Config.get().setValue("Plugin-Dir", System.Uri.UnescapeDataString(appDir.MakeRelativeUri(new System.Uri(dlg.SelectedPath + "/")).ToString()));
      // A new PluginManager gets the updated config before the tree is refilled.
      new PluginManager().setConfig(Config.get());
      showPlugins();
    }

    private void createReference(System.Action<string> saveReference)
    {
      // Cancelling the file dialog leaves the panel unchanged.
      if (saveFileDialog1.ShowDialog(this) != DialogResult.OK)
        return;
      progressBar1.Style = ProgressBarStyle.Marquee;
      progressBar1.Visible = true;
      // Refresh forces a repaint now; the save blocks the UI thread, so the bar would otherwise
      // not show until the save ends.
      Refresh();
      try
      {
        saveReference(saveFileDialog1.FileName);
      }
      finally
      {
        // The finally block hides the bar even when the save throws, and the exception still
        // propagates.
        progressBar1.Visible = false;
      }
    }
    
    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        if(components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }
		#region Designer generated code
    void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgPluginManagement));
      label1 = new System.Windows.Forms.Label();
      cmdBrowsePath = new System.Windows.Forms.Button();
      txtPluginPath = new System.Windows.Forms.TextBox();
      groupBox1 = new System.Windows.Forms.GroupBox();
      cmdCreateQuickReference = new System.Windows.Forms.Button();
      cmdShowPlugins = new System.Windows.Forms.Button();
      this.treePlugins = new System.Windows.Forms.TreeView();
      this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
      this.progressBar1 = new System.Windows.Forms.ProgressBar();
      this.lblWait = new System.Windows.Forms.Label();
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.textDocumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.openOfficeDocumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      groupBox1.SuspendLayout();
      this.contextMenuStrip1.SuspendLayout();
      SuspendLayout();
      // 
      // label1
      // 
      label1.Location = new System.Drawing.Point(8, 12);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(60, 12);
      label1.TabIndex = 10;
      label1.Text = "PluginDir";
      // 
      // cmdBrowsePath
      // 
      cmdBrowsePath.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
      cmdBrowsePath.Location = new System.Drawing.Point(364, 4);
      cmdBrowsePath.Name = "cmdBrowsePath";
      cmdBrowsePath.Size = new System.Drawing.Size(28, 23);
      cmdBrowsePath.TabIndex = 9;
      cmdBrowsePath.Text = "...";
      // 
      // txtPluginPath
      // 
      txtPluginPath.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
      txtPluginPath.Location = new System.Drawing.Point(72, 8);
      txtPluginPath.Name = "txtPluginPath";
      txtPluginPath.Size = new System.Drawing.Size(288, 20);
      txtPluginPath.TabIndex = 8;
      txtPluginPath.Text = "...";
      // 
      // groupBox1
      // 
      groupBox1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right));
      groupBox1.Controls.Add(cmdCreateQuickReference);
      groupBox1.Controls.Add(cmdShowPlugins);
      groupBox1.Location = new System.Drawing.Point(400, 12);
      groupBox1.Name = "groupBox1";
      groupBox1.Size = new System.Drawing.Size(128, 208);
      groupBox1.TabIndex = 11;
      groupBox1.TabStop = false;
      groupBox1.Text = "Plugins";
      // 
      // cmdCreateQuickReference
      // 
      this.cmdCreateQuickReference.Enabled = false;
      this.cmdCreateQuickReference.Image = ((Image)(resources.GetObject("cmdCreateQuickReference.Image")));
      this.cmdCreateQuickReference.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.cmdCreateQuickReference.Location = new System.Drawing.Point(6, 20);
      this.cmdCreateQuickReference.Name = "cmdCreateQuickReference";
      this.cmdCreateQuickReference.Size = new System.Drawing.Size(116, 23);
      this.cmdCreateQuickReference.TabIndex = 1;
      this.cmdCreateQuickReference.Text = "Create Reference";
      this.cmdCreateQuickReference.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.cmdCreateQuickReference.UseVisualStyleBackColor = true;
      // 
      // cmdShowPlugins
      // 
      this.cmdShowPlugins.Image = ((Image)(resources.GetObject("cmdShowPlugins.Image")));
      this.cmdShowPlugins.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.cmdShowPlugins.Location = new System.Drawing.Point(4, 179);
      this.cmdShowPlugins.Name = "cmdShowPlugins";
      this.cmdShowPlugins.Size = new System.Drawing.Size(118, 23);
      this.cmdShowPlugins.TabIndex = 0;
      this.cmdShowPlugins.Text = "Refresh";
      this.cmdShowPlugins.Visible = false;
      // 
      // treePlugins
      // 
      this.treePlugins.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.treePlugins.Location = new System.Drawing.Point(8, 32);
      this.treePlugins.Name = "treePlugins";
      this.treePlugins.Size = new System.Drawing.Size(384, 161);
      this.treePlugins.TabIndex = 12;
      // 
      // progressBar1
      // 
      this.progressBar1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.progressBar1.Location = new System.Drawing.Point(8, 212);
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Size = new System.Drawing.Size(384, 17);
      this.progressBar1.TabIndex = 13;
      this.progressBar1.Visible = false;
      // 
      // lblWait
      // 
      this.lblWait.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
      this.lblWait.BackColor = System.Drawing.Color.Transparent;
      this.lblWait.Location = new System.Drawing.Point(8, 196);
      this.lblWait.Name = "lblWait";
      this.lblWait.Size = new System.Drawing.Size(384, 13);
      this.lblWait.TabIndex = 14;
      this.lblWait.Text = "label2";
      this.lblWait.Visible = false;
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.textDocumentToolStripMenuItem,
            this.openOfficeDocumentToolStripMenuItem});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new System.Drawing.Size(198, 48);
      // 
      // textDocumentToolStripMenuItem
      // 
      this.textDocumentToolStripMenuItem.Name = "textDocumentToolStripMenuItem";
      this.textDocumentToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
      this.textDocumentToolStripMenuItem.Text = "Text Document";
      // 
      // openOfficeDocumentToolStripMenuItem
      // 
      this.openOfficeDocumentToolStripMenuItem.Name = "openOfficeDocumentToolStripMenuItem";
      this.openOfficeDocumentToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
      this.openOfficeDocumentToolStripMenuItem.Text = "Open Office Document";
      // 
      // DlgPluginManagement
      // 
      this.Controls.Add(this.lblWait);
      this.Controls.Add(this.progressBar1);
      this.Controls.Add(this.treePlugins);
      this.Controls.Add(groupBox1);
      this.Controls.Add(label1);
      this.Controls.Add(cmdBrowsePath);
      this.Controls.Add(txtPluginPath);
      this.Name = "DlgPluginManagement";
      this.Size = new System.Drawing.Size(536, 232);
      groupBox1.ResumeLayout(false);
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
		#endregion

		#region Handling of IFormInitializer

		public void doFormInit()
		{
      // The tree is filled first. Pending messages are then pumped twice around a half-second
      // sleep so the panel paints before control returns; the sleep blocks the UI thread.
      showPlugins();
      Refresh();
      System.Windows.Forms.Application.DoEvents();
      System.Threading.Thread.Sleep( 500 );
      System.Windows.Forms.Application.DoEvents();      
		}

		public void doFormClose() {}

		#endregion
  }
}

/*
 * Shows a PlgTurboTable's columns and rows in a dockable list view. After showYourself starts a
 * 250 ms timer, each tick checks the parent's TableChanged flag and copies columns and then
 * changed rows into the view, locking the parent's Cols and Rows lists while it reads them. The
 * save button and an optional autosave timer write the table through parent.saveToFile. Closing
 * the window raises the parent's close event.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.plugins.TurboTable;
using bridenex.support;
using bridenex.olcus.plugins;
using WeifenLuo.WinFormsUI.Docking;

namespace bridenex.olcus.core
{
	public class GfxTurboTable : DockContent
	{   
		private ListViewNoFlicker listView1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private ToolStrip toolStrip1;
        private ToolStripButton saveButton;

        /// <summary>
        /// Checked only in showYourself, so setDockMode must come before that call to have any
        /// effect.
        /// </summary>
        private bool dockMode = true;
        private ToolStripContainer toolStripContainer1;
        private Timer tmrAutosave;
        private Timer tmrUpdate;

        /// <summary>
        /// Set only by the second constructor; the Closing handler tests it for null, while the
        /// update and save paths use it directly.
        /// </summary>
        private PlgTurboTable parent = null;
        /// <summary>
        /// kill sets this to true just before it calls Close.
        /// </summary>
        public bool closeable = false;

		public GfxTurboTable()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so all controls exist before the parent is
        /// stored.
        /// </summary>
        public GfxTurboTable(PlgTurboTable parentTable) : this()
        {
            parent = parentTable;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GfxTurboTable));
            this.listView1 = new bridenex.olcus.core.plugins.TurboTable.ListViewNoFlicker();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.saveButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.tmrAutosave = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(580, 369);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveButton});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(35, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // saveButton
            // 
            this.saveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveButton.Image = ((System.Drawing.Image)(resources.GetObject("saveButton.Image")));
            this.saveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(23, 22);
            this.saveButton.Text = "Save table to file";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.listView1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(580, 369);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(580, 394);
            this.toolStripContainer1.TabIndex = 2;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // tmrAutosave
            // 
            this.tmrAutosave.Tick += new System.EventHandler(this.tmrAutosave_Tick);
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Interval = 250;
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
            // 
            // GfxTurboTable
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(580, 394);
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "GfxTurboTable";
            this.TabText = "Fast Table";
            this.Text = "Fast Table";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.GfxTable_Closing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

        public void setTitle(string title)
        {
            // TabText labels the dock tab and Text the window caption; both are set so they agree.
            TabText = title;
            Text = title;
        }

        private void updateCols()
        {
            lock (parent.Cols)
            {
                if (parent.ColsChanged)
                {
                    // Columns are rebuilt from scratch, and only when the parent reports a column
                    // change.
                    listView1.Columns.Clear();
                    foreach (bridenex.olcus.core.plugins.TurboTable.TableColumn tc in parent.Cols)
                    {
                        // Align 1 and any value outside 1 to 3 give Left, 2 gives Right and 3
                        // gives Center, so for example Align 0 yields Left.
                        HorizontalAlignment al = HorizontalAlignment.Left;
                        if (tc.Align == 1) al = HorizontalAlignment.Left;
                        if (tc.Align == 2) al = HorizontalAlignment.Right;
                        if (tc.Align == 3) al = HorizontalAlignment.Center;
                        listView1.Columns.Add(tc.Name, tc.Width, al);
                    }
                    // A second pass re-applies each width: a width of 0 or more is used as given,
                    // and a negative one such as -1 sizes the column to its header text.
                    for (int i = 0; i < parent.Cols.Count; i++)
                    {
                        if (parent.Cols[i].Width >= 0) listView1.Columns[i].Width = parent.Cols[i].Width;
                        else listView1.Columns[i].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                }
                // The flag is cleared inside the lock, even when no rebuild happened.
                parent.ColsChanged = false;
            }
        }

        /// <summary>
        /// Requires that item i already exists, which updateRows guarantees. For example, a row
        /// with 3 cells and an item with 1 subitem gets 2 empty subitems before all 3 texts are
        /// set. Subitems beyond the row's cell count keep their old text.
        /// </summary>
        private void updateRow(int i)
        {
            bridenex.olcus.core.plugins.TurboTable.TableRow tr = parent.Rows[i];
            ListViewItem li = listView1.Items[i];
            while (li.SubItems.Count < tr.Cols.Count) li.SubItems.Add("");
            for (int j = 0; j < tr.Cols.Count; j++)
            {
                li.SubItems[j].Text = tr.Cols[j];
            }
            // Clearing the flag lets later ticks skip this row until the parent marks it again.
            tr.Changed = false;
        }

        private void updateRows()
        {
            lock (parent.Rows)
            {
                // A change in count is what later triggers scrolling to the last line.
                bool needsLastUpdate = listView1.Items.Count != parent.Rows.Count;
                // If rows were removed, all items are dropped and recreated, and every row is
                // filled again, changed or not.
                bool rebuilt = listView1.Items.Count > parent.Rows.Count;
                if (rebuilt) listView1.Items.Clear();
                // Appends empty items for new rows; for example, 5 items and 8 rows add 3. Unless
                // a rebuild happened, they are filled only if their row's Changed flag is set.
                while (listView1.Items.Count < parent.Rows.Count)
                {
                    ListViewItem lvi = new ListViewItem();
                    listView1.Items.Add(lvi);
                }
                for (int i = 0; i < parent.Rows.Count; i++)
                {
                    if (rebuilt || parent.Rows[i].Changed) updateRow(i);
                }
                // Scrolls only when the item count changed, and only if the parent asks to keep
                // the last line in view.
                if(needsLastUpdate && parent.focusLastLine && listView1.Items.Count > 0) listView1.EnsureVisible(listView1.Items.Count - 1);
            }
        }

        private void updateTable()
        {
            // Returns before any locking or redraw when the parent reports no change; this method
            // never resets TableChanged.
            if (!parent.TableChanged) return;
            // Suspends repainting so that the column and row updates draw once, at EndUpdate.
            listView1.BeginUpdate();
            // Columns come first so that row subitems line up with the current column set.
            updateCols();
            updateRows();
            listView1.EndUpdate();
        }

        public void showYourself()
        {
            if (dockMode) Maintenance.get().showDockable(this);
            Visible = true;
            // The Windows Forms timer ticks on the UI thread, so updateTable can touch the list
            // view directly.
            tmrUpdate.Interval = 250;
            tmrUpdate.Enabled = true;
        }

        public void clear()
        {
            // ListView.Clear drops columns as well as items; items come back on a later update,
            // but columns return only when ColsChanged is set.
            listView1.Clear();
        }

        public void kill()
        {
            Visible = false;
            closeable = true;
            // Close raises Closing, which in turn raises the parent's close event.
            Close();
        }

        public bool myIsDisposed()
        {
            return IsDisposed;
        }

        private void GfxTable_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (parent != null) parent.raiseCloseEvent();
        }

        public void setDockMode(bool mode)
        {
            dockMode = mode;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog SFD = new SaveFileDialog();
            SFD.Title = "Please select the destination for the table file";
            SFD.RestoreDirectory = true;
            SFD.Filter = "Text files (*.csv)|*.csv|All files (*.*)|*.*";
            if (SFD.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Save errors are logged and shown to the user instead of escaping the click
                    // handler.
                    parent.saveToFile(SFD.FileName);
                }
                catch (Exception ex)
                {
                    Logger.get().logException(ex);
                    MessageBox.Show("Error saving file:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Null means autosave is off; the tick and deactivate paths both check it.
        /// </summary>
        private string autoSaveFileName = null;
        public void activateAutoSave(string filename, int intervals)
        {
            // The timer is stopped while the interval changes and then restarted, so the first
            // save comes a full interval from now; the interval is in milliseconds and must be at
            // least 1.
            tmrAutosave.Enabled = false;
            tmrAutosave.Interval = intervals;
            autoSaveFileName = filename;
            tmrAutosave.Enabled = true;
        }

        public void deactivateAutoSave()
        {
            tmrAutosave.Enabled = false;
            if (autoSaveFileName != null)
            {
                // Does one last save when autosave was active; unlike the tick handler, an
                // exception here reaches the caller.
                parent.saveToFile(autoSaveFileName);
            }
            autoSaveFileName = null;
        }

        private void tmrAutosave_Tick(object sender, EventArgs e)
        {
            // A failed save is logged; it must not escape the timer's handler on every tick.
            try
            {
                if(autoSaveFileName != null) parent.saveToFile(autoSaveFileName);
            }
            catch (Exception ex)
            {
                Logger.get().logException(ex);
            }
        }

        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            updateTable();
        }
    }
}

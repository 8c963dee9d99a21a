/*
 * A Windows Forms control that shows one executor's state inside the debugger: its source and
 * micro code listings, its variable tables and a status strip. The parent debugger's code buffer
 * fills both code lists and maps the current command to a source row, while static helpers on
 * Debugger fill the variable tables. updateView is the refresh entry point. It redraws code,
 * markers and visible variables only when the instruction pointer moved or the executor is in
 * normal mode, then always refreshes the status labels. Right-clicking a source row opens a menu
 * that adds or removes a breakpoint through the executor's manager and redraws the listing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using bridenex.olcus.core.executer;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.commands;
using System.Drawing;
using System.Threading;
using System.Runtime.CompilerServices;

namespace bridenex.olcus.core.debugger
{
    using Label = System.Windows.Forms.Label;
    /// <summary>
    /// displays gui for currently selected thread
    /// i.e. displays code, variables and evtl. state of the executer
    /// </summary>
    public class DbgThread : System.Windows.Forms.UserControl
    {
        Debugger parent = null;
        Executor exec = null;
        /// <summary>
        /// updateStatusPanel writes the start time label only while this is false.
        /// </summary>
        bool isStartTimeSet = false;
        /// <summary>
        /// Instruction pointer seen at the last updateView refresh. It starts at -1, so the first
        /// call refreshes as long as the pointer is a valid index.
        /// </summary>
        int lastMicroCodePos = -1;

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private Panel pnlBottom;
        private TabControl tabPnlCode;
        private TabPage tabSource;
        private ListView lvwSourceCode;
        private TabPage tabMicroCode;
        private ListView lvwMicroCode;
        private Panel pnlVars;
        private TabControl tabPnlVars;
        private ListView lvwConstants;
        private ListView lvwAll;
        private ListView lvwGlobals;
        private ListView lvwTemps;
        private ListView lvwLocals;
        private ListView lvwInternal;
        private Splitter splitter1;
        private Panel pnlTheCode;
        private TabPage tabVarAll;
        private TabPage tabVarConstants;
        private TabPage tabVarTemps;
        private TabPage tabVarLocals;
        private TabPage tabVarInternal;
        private TabPage tabVarGlobals;
        private Label lblStartTime;
        private Label lblInProgress;
        private Label lblStatus;
        private Label lblLastException;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem addBreakpointToolStripMenuItem;
        private ToolStripMenuItem removeBreakpointToolStripMenuItem;
        /// <summary>
        /// Resize arms this one-second timer, and its tick disables it again, so each arming nudges
        /// the splitter once.
        /// </summary>
        private System.Windows.Forms.Timer tmrDirtyWorkaround;

        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="dbg">parent debugger</param>
        /// <param name="exec">executer to use.</param>
        public DbgThread(Debugger dbg, Executor exec)
        {
            // The controls must exist before the Tags are set and the views are filled below.
            InitializeComponent();

            parent = dbg;
            this.exec = exec;

            // prepare listview size
            lvwConstants.Tag = -1;
            lvwGlobals.Tag = -1;
            lvwAll.Tag = -1;
            lvwInternal.Tag = -1;
            lvwTemps.Tag = -1;
            lvwLocals.Tag = -1;

            // With global set to true, every variable tab is filled, not only the selected one.
            updateCodeDisplay();
            updateVariableDisplay(true);
        }

        /// <summary>
        /// update displayed source and microcode
        /// </summary>
        public void updateCodeDisplay()
        {         
            // The parent's code buffer is handed this executor and fills both listings from it.
            parent.getCodeBuf().fillSourceTable(exec, lvwSourceCode);
            parent.getCodeBuf().fillMicroCodeTable(exec, lvwMicroCode);
        }


        /// <summary>
        /// update all variable displays
        /// </summary>
        /// <param name="global">is this is a global update?</param>
        public void updateVariableDisplay(bool global)
        {
            // Constants are refilled only on a global update, even when their tab is selected. The
            // other tables refill on a global update or when their own tab is the selected one.
            if (global)
                Debugger.pumpVarListToTable(exec.getProg().constants, lvwConstants, true);
            if (global || tabPnlVars.SelectedTab == tabVarGlobals)
                Debugger.pumpVarListToTable(exec.getProg().globalVars, lvwGlobals, true);
            if (global || tabPnlVars.SelectedTab == tabVarTemps)
                Debugger.pumpVarListToTable(exec.getTemporalVariables(), lvwTemps, true);
            if (global || tabPnlVars.SelectedTab == tabVarLocals)
                Debugger.pumpVarListToTable(exec.getLocalVariables(), lvwLocals, true);
            if (global || tabPnlVars.SelectedTab == tabVarInternal)
                fillInternalVars(exec, lvwInternal);
            if (global || tabPnlVars.SelectedTab == tabVarAll)
            {
                Debugger.pumpVarListToTable(exec.getProg().constants, lvwAll, true);
                Debugger.pumpVarListToTable(exec.getProg().globalVars, lvwAll, false);
                Debugger.pumpVarListToTable(exec.getTemporalVariables(), lvwAll, false);
                Debugger.pumpVarListToTable(exec.getLocalVariables(), lvwAll, false);
            }

        }

        /// <summary>
        /// fill list view from Dictionary
        /// </summary>
        /// <param name="exec">importer variable dictionary</param>
        /// <param name="lv">list view to exit to</param>
        public static void fillInternalVars(bridenex.olcus.core.executer.Executor exec, ListView lv)
        {
            // The view is rebuilt from scratch on each call: columns and rows are cleared, and
            // layout stays suspended until all rows are in.
            lv.SuspendLayout();
            lv.Columns.Clear();
            lv.Columns.Add("id", 128, HorizontalAlignment.Left);
            lv.Columns.Add("value", 256, HorizontalAlignment.Left);
            lv.Items.Clear();
            // An empty map shows a single placeholder row, and the loop below then adds nothing.
            if (exec.getLocalInternals().Count == 0)
            {
                lv.Items.Add(new ListViewItem("Empty"));
            }

            foreach (string s in exec.getLocalInternals().Keys)
            {
                ListViewItem lvItem = new ListViewItem(s);
                // The Tag keeps the raw value object, while the second column shows its ToString
                // text.
                lvItem.Tag = exec.getLocalInternals()[s];
                lvItem.SubItems.Add(exec.getLocalInternals()[s].ToString());
                lv.Items.Add(lvItem);
            }
            lv.ResumeLayout();
        }

        /// <summary>
        /// perform an auto update of all components
        /// </summary>
        public void updateView()
        {
            // In normal mode the refresh runs on every call. In other modes it runs only when the
            // pointer moved; a pointer of 7 after a previous 7 skips it.
            if (exec.getInstructionPointer() != lastMicroCodePos || exec.getExecutionMode() == Executor.Mode.normal)
            {
                // update displayed code
                lastMicroCodePos = exec.getInstructionPointer();
                updateCodeDisplay();
                updateCodePositions();
                updateVariableDisplay(false);
            }

            // Elapsed time changes between calls, so the labels are refreshed even when the code
            // did not move.
            updateStatusPanel();
        }

        /// <summary>
        /// update all items in the status panel
        /// </summary>
        private void updateStatusPanel()
        {
            if (!isStartTimeSet)
            {
                lblStartTime.Text = "Start Time : " + exec.getStartTime().ToLongTimeString();
            }
            lblInProgress.Text = "In Progress for : " + (exec.getElapsedTime().ToLongTimeString());
            lblStatus.Text = "Status: " + exec.getMode();
            // The label turns red once an exception object exists and is not set back when that
            // object is later null.
            if (exec.getLastExceptionObj() != null)
            {
                lblLastException.Text = exec.getLastException();
                lblLastException.ForeColor = Color.Red;
            }
        }

    /// <summary>
    /// set markers for current execution
    /// </summary>
        public void updateCodePositions()
        {
            // The pointer is used directly as a row index, so the micro code list must have a row
            // at that index. updateView fills the list just before calling this.
            int i = exec.getInstructionPointer();
            if (!lvwMicroCode.Items[i].Selected)
                lvwMicroCode.Items[i].Selected = true;
            // and now in global 
            Command cmd = exec.getCurrentCommand();
            // With no current command, only the micro code marker moves. Otherwise the code buffer
            // maps the command to its row in the source listing.
            if (cmd != null)
            {
                i = parent.getCodeBuf().getGlobalLineNo(cmd);
                if (!lvwSourceCode.Items[i].Selected)
                    lvwSourceCode.Items[i].Selected = true;
            }
        }

        /// <summary>
        /// getter for executer
        /// </summary>
        /// <returns>executer instance</returns>
        public Executor getExec()
        {
            return exec;
        }

        #region Designer Code
        /// <summary>
        /// Disposes the container that holds the context menu and the timer when disposing
        /// explicitly, then lets the base control release its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if( disposing )
			{				
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the layout: a status group docked on top; below it, the code tabs fill the left
		/// side and the variable tabs dock right behind a splitter. The handlers wired here drive
		/// the refresh paths.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblLastException = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblInProgress = new System.Windows.Forms.Label();
            this.lblStartTime = new System.Windows.Forms.Label();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlTheCode = new System.Windows.Forms.Panel();
            this.tabPnlCode = new System.Windows.Forms.TabControl();
            this.tabSource = new System.Windows.Forms.TabPage();
            this.lvwSourceCode = new System.Windows.Forms.ListView();
            this.tabMicroCode = new System.Windows.Forms.TabPage();
            this.lvwMicroCode = new System.Windows.Forms.ListView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlVars = new System.Windows.Forms.Panel();
            this.tabPnlVars = new System.Windows.Forms.TabControl();
            this.tabVarAll = new System.Windows.Forms.TabPage();
            this.lvwAll = new System.Windows.Forms.ListView();
            this.tabVarConstants = new System.Windows.Forms.TabPage();
            this.lvwConstants = new System.Windows.Forms.ListView();
            this.tabVarTemps = new System.Windows.Forms.TabPage();
            this.lvwTemps = new System.Windows.Forms.ListView();
            this.tabVarLocals = new System.Windows.Forms.TabPage();
            this.lvwLocals = new System.Windows.Forms.ListView();
            this.tabVarInternal = new System.Windows.Forms.TabPage();
            this.lvwInternal = new System.Windows.Forms.ListView();
            this.tabVarGlobals = new System.Windows.Forms.TabPage();
            this.lvwGlobals = new System.Windows.Forms.ListView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrDirtyWorkaround = new System.Windows.Forms.Timer(this.components);
            this.groupBox1.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlTheCode.SuspendLayout();
            this.tabPnlCode.SuspendLayout();
            this.tabSource.SuspendLayout();
            this.tabMicroCode.SuspendLayout();
            this.pnlVars.SuspendLayout();
            this.tabPnlVars.SuspendLayout();
            this.tabVarAll.SuspendLayout();
            this.tabVarConstants.SuspendLayout();
            this.tabVarTemps.SuspendLayout();
            this.tabVarLocals.SuspendLayout();
            this.tabVarInternal.SuspendLayout();
            this.tabVarGlobals.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblLastException);
            this.groupBox1.Controls.Add(this.lblStatus);
            this.groupBox1.Controls.Add(this.lblInProgress);
            this.groupBox1.Controls.Add(this.lblStartTime);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1024, 36);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Status";
            // 
            // lblLastException
            // 
            this.lblLastException.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLastException.Location = new System.Drawing.Point(384, 16);
            this.lblLastException.Name = "lblLastException";
            this.lblLastException.Size = new System.Drawing.Size(632, 16);
            this.lblLastException.TabIndex = 3;
            this.lblLastException.Text = "Last Exception: none.";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(256, 16);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(124, 16);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "Status:";
            // 
            // lblInProgress
            // 
            this.lblInProgress.Location = new System.Drawing.Point(120, 16);
            this.lblInProgress.Name = "lblInProgress";
            this.lblInProgress.Size = new System.Drawing.Size(132, 16);
            this.lblInProgress.TabIndex = 1;
            this.lblInProgress.Text = "In Progress:";
            // 
            // lblStartTime
            // 
            this.lblStartTime.Location = new System.Drawing.Point(4, 16);
            this.lblStartTime.Name = "lblStartTime";
            this.lblStartTime.Size = new System.Drawing.Size(112, 16);
            this.lblStartTime.TabIndex = 0;
            this.lblStartTime.Text = "Start Time:";
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.pnlTheCode);
            this.pnlBottom.Controls.Add(this.splitter1);
            this.pnlBottom.Controls.Add(this.pnlVars);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBottom.Location = new System.Drawing.Point(0, 36);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(1024, 432);
            this.pnlBottom.TabIndex = 4;
            // 
            // pnlTheCode
            // 
            this.pnlTheCode.Controls.Add(this.tabPnlCode);
            this.pnlTheCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTheCode.Location = new System.Drawing.Point(0, 0);
            this.pnlTheCode.Name = "pnlTheCode";
            this.pnlTheCode.Size = new System.Drawing.Size(661, 432);
            this.pnlTheCode.TabIndex = 4;
            // 
            // tabPnlCode
            // 
            this.tabPnlCode.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabPnlCode.Controls.Add(this.tabSource);
            this.tabPnlCode.Controls.Add(this.tabMicroCode);
            this.tabPnlCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPnlCode.ItemSize = new System.Drawing.Size(74, 18);
            this.tabPnlCode.Location = new System.Drawing.Point(0, 0);
            this.tabPnlCode.Multiline = true;
            this.tabPnlCode.Name = "tabPnlCode";
            this.tabPnlCode.SelectedIndex = 0;
            this.tabPnlCode.Size = new System.Drawing.Size(661, 432);
            this.tabPnlCode.TabIndex = 0;
            this.tabPnlCode.SelectedIndexChanged += new System.EventHandler(this.tabPnlCode_TabIndexChanged);
            // 
            // tabSource
            // 
            this.tabSource.Controls.Add(this.lvwSourceCode);
            this.tabSource.Location = new System.Drawing.Point(4, 4);
            this.tabSource.Name = "tabSource";
            this.tabSource.Size = new System.Drawing.Size(653, 406);
            this.tabSource.TabIndex = 0;
            this.tabSource.Text = "Source Code";
            // 
            // lvwSourceCode
            // 
            this.lvwSourceCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwSourceCode.FullRowSelect = true;
            this.lvwSourceCode.HideSelection = false;
            this.lvwSourceCode.Location = new System.Drawing.Point(0, 0);
            this.lvwSourceCode.MultiSelect = false;
            this.lvwSourceCode.Name = "lvwSourceCode";
            this.lvwSourceCode.Size = new System.Drawing.Size(653, 406);
            this.lvwSourceCode.TabIndex = 0;
            this.lvwSourceCode.UseCompatibleStateImageBehavior = false;
            this.lvwSourceCode.View = System.Windows.Forms.View.Details;
            this.lvwSourceCode.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvwSourceCode_MouseDown);
            // 
            // tabMicroCode
            // 
            this.tabMicroCode.Controls.Add(this.lvwMicroCode);
            this.tabMicroCode.Location = new System.Drawing.Point(4, 4);
            this.tabMicroCode.Name = "tabMicroCode";
            this.tabMicroCode.Size = new System.Drawing.Size(653, 406);
            this.tabMicroCode.TabIndex = 1;
            this.tabMicroCode.Text = "Micro Code";
            // 
            // lvwMicroCode
            // 
            this.lvwMicroCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwMicroCode.FullRowSelect = true;
            this.lvwMicroCode.HideSelection = false;
            this.lvwMicroCode.Location = new System.Drawing.Point(0, 0);
            this.lvwMicroCode.MultiSelect = false;
            this.lvwMicroCode.Name = "lvwMicroCode";
            this.lvwMicroCode.Size = new System.Drawing.Size(653, 406);
            this.lvwMicroCode.TabIndex = 0;
            this.lvwMicroCode.UseCompatibleStateImageBehavior = false;
            this.lvwMicroCode.View = System.Windows.Forms.View.Details;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(661, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 432);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // pnlVars
            // 
            this.pnlVars.Controls.Add(this.tabPnlVars);
            this.pnlVars.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlVars.Location = new System.Drawing.Point(664, 0);
            this.pnlVars.Name = "pnlVars";
            this.pnlVars.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.pnlVars.Size = new System.Drawing.Size(360, 432);
            this.pnlVars.TabIndex = 2;
            // 
            // tabPnlVars
            // 
            this.tabPnlVars.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabPnlVars.Controls.Add(this.tabVarAll);
            this.tabPnlVars.Controls.Add(this.tabVarConstants);
            this.tabPnlVars.Controls.Add(this.tabVarTemps);
            this.tabPnlVars.Controls.Add(this.tabVarLocals);
            this.tabPnlVars.Controls.Add(this.tabVarInternal);
            this.tabPnlVars.Controls.Add(this.tabVarGlobals);
            this.tabPnlVars.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPnlVars.ItemSize = new System.Drawing.Size(59, 18);
            this.tabPnlVars.Location = new System.Drawing.Point(0, 0);
            this.tabPnlVars.Multiline = true;
            this.tabPnlVars.Name = "tabPnlVars";
            this.tabPnlVars.SelectedIndex = 0;
            this.tabPnlVars.Size = new System.Drawing.Size(360, 432);
            this.tabPnlVars.TabIndex = 0;
            this.tabPnlVars.TabIndexChanged += new System.EventHandler(this.tabPnlVars_TabIndexChanged);
            this.tabPnlVars.SelectedIndexChanged += new System.EventHandler(this.tabPnlVars_SelectedIndexChanged);
            // 
            // tabVarAll
            // 
            this.tabVarAll.Controls.Add(this.lvwAll);
            this.tabVarAll.Location = new System.Drawing.Point(4, 4);
            this.tabVarAll.Name = "tabVarAll";
            this.tabVarAll.Size = new System.Drawing.Size(352, 406);
            this.tabVarAll.TabIndex = 4;
            this.tabVarAll.Text = "All";
            this.tabVarAll.UseVisualStyleBackColor = true;
            // 
            // lvwAll
            // 
            this.lvwAll.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwAll.FullRowSelect = true;
            this.lvwAll.Location = new System.Drawing.Point(0, 0);
            this.lvwAll.Name = "lvwAll";
            this.lvwAll.Size = new System.Drawing.Size(352, 406);
            this.lvwAll.TabIndex = 1;
            this.lvwAll.UseCompatibleStateImageBehavior = false;
            this.lvwAll.View = System.Windows.Forms.View.Details;
            // 
            // tabVarConstants
            // 
            this.tabVarConstants.Controls.Add(this.lvwConstants);
            this.tabVarConstants.Location = new System.Drawing.Point(4, 4);
            this.tabVarConstants.Name = "tabVarConstants";
            this.tabVarConstants.Size = new System.Drawing.Size(352, 406);
            this.tabVarConstants.TabIndex = 0;
            this.tabVarConstants.Text = "Constants";
            this.tabVarConstants.UseVisualStyleBackColor = true;
            // 
            // lvwConstants
            // 
            this.lvwConstants.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwConstants.Location = new System.Drawing.Point(0, 0);
            this.lvwConstants.Name = "lvwConstants";
            this.lvwConstants.Size = new System.Drawing.Size(352, 406);
            this.lvwConstants.TabIndex = 0;
            this.lvwConstants.UseCompatibleStateImageBehavior = false;
            this.lvwConstants.View = System.Windows.Forms.View.Details;
            // 
            // tabVarTemps
            // 
            this.tabVarTemps.Controls.Add(this.lvwTemps);
            this.tabVarTemps.Location = new System.Drawing.Point(4, 4);
            this.tabVarTemps.Name = "tabVarTemps";
            this.tabVarTemps.Size = new System.Drawing.Size(352, 406);
            this.tabVarTemps.TabIndex = 2;
            this.tabVarTemps.Text = "Temps";
            this.tabVarTemps.UseVisualStyleBackColor = true;
            // 
            // lvwTemps
            // 
            this.lvwTemps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwTemps.Location = new System.Drawing.Point(0, 0);
            this.lvwTemps.Name = "lvwTemps";
            this.lvwTemps.Size = new System.Drawing.Size(352, 406);
            this.lvwTemps.TabIndex = 1;
            this.lvwTemps.UseCompatibleStateImageBehavior = false;
            this.lvwTemps.View = System.Windows.Forms.View.Details;
            // 
            // tabVarLocals
            // 
            this.tabVarLocals.Controls.Add(this.lvwLocals);
            this.tabVarLocals.Location = new System.Drawing.Point(4, 4);
            this.tabVarLocals.Name = "tabVarLocals";
            this.tabVarLocals.Size = new System.Drawing.Size(352, 406);
            this.tabVarLocals.TabIndex = 3;
            this.tabVarLocals.Text = "Locals";
            this.tabVarLocals.UseVisualStyleBackColor = true;
            // 
            // lvwLocals
            // 
            this.lvwLocals.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwLocals.Location = new System.Drawing.Point(0, 0);
            this.lvwLocals.Name = "lvwLocals";
            this.lvwLocals.Size = new System.Drawing.Size(352, 406);
            this.lvwLocals.TabIndex = 1;
            this.lvwLocals.UseCompatibleStateImageBehavior = false;
            this.lvwLocals.View = System.Windows.Forms.View.Details;
            // 
            // tabVarInternal
            // 
            this.tabVarInternal.Controls.Add(this.lvwInternal);
            this.tabVarInternal.Location = new System.Drawing.Point(4, 4);
            this.tabVarInternal.Name = "tabVarInternal";
            this.tabVarInternal.Size = new System.Drawing.Size(352, 406);
            this.tabVarInternal.TabIndex = 5;
            this.tabVarInternal.Text = "internal";
            this.tabVarInternal.UseVisualStyleBackColor = true;
            // 
            // lvwInternal
            // 
            this.lvwInternal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwInternal.Location = new System.Drawing.Point(0, 0);
            this.lvwInternal.Name = "lvwInternal";
            this.lvwInternal.Size = new System.Drawing.Size(352, 406);
            this.lvwInternal.TabIndex = 0;
            this.lvwInternal.UseCompatibleStateImageBehavior = false;
            this.lvwInternal.View = System.Windows.Forms.View.Details;
            // 
            // tabVarGlobals
            // 
            this.tabVarGlobals.Controls.Add(this.lvwGlobals);
            this.tabVarGlobals.Location = new System.Drawing.Point(4, 4);
            this.tabVarGlobals.Name = "tabVarGlobals";
            this.tabVarGlobals.Size = new System.Drawing.Size(352, 406);
            this.tabVarGlobals.TabIndex = 1;
            this.tabVarGlobals.Text = "Globals";
            this.tabVarGlobals.UseVisualStyleBackColor = true;
            // 
            // lvwGlobals
            // 
            this.lvwGlobals.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwGlobals.Location = new System.Drawing.Point(0, 0);
            this.lvwGlobals.Name = "lvwGlobals";
            this.lvwGlobals.Size = new System.Drawing.Size(352, 406);
            this.lvwGlobals.TabIndex = 1;
            this.lvwGlobals.UseCompatibleStateImageBehavior = false;
            this.lvwGlobals.View = System.Windows.Forms.View.Details;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addBreakpointToolStripMenuItem,
            this.removeBreakpointToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(178, 48);
            // 
            // addBreakpointToolStripMenuItem
            // 
            this.addBreakpointToolStripMenuItem.Name = "addBreakpointToolStripMenuItem";
            this.addBreakpointToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.addBreakpointToolStripMenuItem.Text = "Add breakpoint";
            this.addBreakpointToolStripMenuItem.Click += new System.EventHandler(this.addBreakpointToolStripMenuItem_Click);
            // 
            // removeBreakpointToolStripMenuItem
            // 
            this.removeBreakpointToolStripMenuItem.Name = "removeBreakpointToolStripMenuItem";
            this.removeBreakpointToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.removeBreakpointToolStripMenuItem.Text = "Remove Breakpoint";
            this.removeBreakpointToolStripMenuItem.Click += new System.EventHandler(this.removeBreakpointToolStripMenuItem_Click);
            // 
            // tmrDirtyWorkaround
            // 
            this.tmrDirtyWorkaround.Interval = 1000;
            this.tmrDirtyWorkaround.Tick += new System.EventHandler(this.tmrDirtyWorkaround_Tick);
            // 
            // DbgThread
            // 
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.groupBox1);
            this.Name = "DbgThread";
            this.Size = new System.Drawing.Size(1024, 468);
            this.Resize += new System.EventHandler(this.DbgThread_Resize);
            this.groupBox1.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.pnlTheCode.ResumeLayout(false);
            this.tabPnlCode.ResumeLayout(false);
            this.tabSource.ResumeLayout(false);
            this.tabMicroCode.ResumeLayout(false);
            this.pnlVars.ResumeLayout(false);
            this.tabPnlVars.ResumeLayout(false);
            this.tabVarAll.ResumeLayout(false);
            this.tabVarConstants.ResumeLayout(false);
            this.tabVarTemps.ResumeLayout(false);
            this.tabVarLocals.ResumeLayout(false);
            this.tabVarInternal.ResumeLayout(false);
            this.tabVarGlobals.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion UC Code

        private void tabPnlCode_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both the selection change and the TabIndex change of the variable tabs refresh only the
        /// table on the selected tab.
        /// </summary>
        private void tabPnlVars_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateVariableDisplay(false);
        }

        /// <summary>
        /// Wired to the code tabs' SelectedIndexChanged event, so switching between source and
        /// micro code refills both lists and marks the current position again.
        /// </summary>
        private void tabPnlCode_TabIndexChanged(object sender, EventArgs e)
        {
            updateCodeDisplay();
            updateCodePositions();
        }

        private void tabPnlVars_TabIndexChanged(object sender, EventArgs e)
        {
            updateVariableDisplay(false);
        }

        /// <summary>
        /// The right-clicked row is stored in the menu's Tag, where both click handlers read it
        /// back. Clicks on empty space show no menu.
        /// </summary>
        private void lvwSourceCode_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ListViewItem item = lvwSourceCode.GetItemAt(e.Location.X, e.Location.Y);
                
                if (item != null)
                {
                    contextMenuStrip1.Tag = item;

                    // Column 2 holds the line number shown here and parsed by both breakpoint
                    // handlers.
                    addBreakpointToolStripMenuItem.Text = "Add Breakpoint in line " + item.SubItems[2].Text;
                    // Remove is enabled only for rows whose first column text is exactly B.
                    removeBreakpointToolStripMenuItem.Enabled = item.Text == "B";

                    contextMenuStrip1.Show(lvwSourceCode, e.Location);
                }
            }
            
        }

        private void addBreakpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ListViewItem item = (ListViewItem)contextMenuStrip1.Tag;
                // Column 1's text and column 2's parsed number identify the breakpoint.
                // Non-numeric line text makes int.Parse throw, which the catch reports.
                exec.getExecManager().createBreakPointForLine(item.SubItems[1].Text, int.Parse(item.SubItems[2].Text));
                // refresh and repaint the codebuffer
                parent.getCodeBuf().refreshGlobLines();
                lvwSourceCode.Items.Clear(); // must be done to recalculate width
                updateCodeDisplay();
                parent.updateBreakPoints();
            }
            catch (Exception ex)
            {
                // Any failure above ends here, and the remaining refresh steps are skipped.
                MessageBox.Show("Error creating Breakpoint " + ex.Message);
            }
        }

        private void removeBreakpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                ListViewItem item = (ListViewItem)contextMenuStrip1.Tag;
                // This mirrors the add handler and reads the same row columns from the menu's Tag.
                exec.getExecManager().removeBreakPoint(item.SubItems[1].Text, int.Parse(item.SubItems[2].Text));
                // refresh and repaint the codebuffer
                parent.getCodeBuf().refreshGlobLines();
                lvwSourceCode.Items.Clear(); // must be done to recalculate width
                updateCodeDisplay();
                parent.updateBreakPoints();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error removing Breakpoint " + ex.Message);
            }
        }

        private void DbgThread_Resize(object sender, EventArgs e)
        {
            tmrDirtyWorkaround.Enabled = true;
        }

        private void tmrDirtyWorkaround_Tick(object sender, EventArgs e)
        {
            tmrDirtyWorkaround.Enabled = false;

            // Moving the splitter by 100 pixels and back, pumping messages after each move, makes
            // both panes lay out again. The net position is normally unchanged: a width of 360
            // becomes 260, then 360.
            splitter1.SplitPosition -= 100;
            Application.DoEvents();
            splitter1.SplitPosition += 100;
            Application.DoEvents();
        }
    }
}

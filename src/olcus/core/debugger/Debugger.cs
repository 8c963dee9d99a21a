/*
 * Shows the live state of a program run by an ExecManager as a WinForms control: one tab per
 * executor, lists of constants, globals and breakpoints, and status labels. The constructor can
 * pause execution, builds a DbgCodeBuffer, fills every view once and starts a timer. Each tick
 * then calls updateView, which syncs the executor tabs, refills the globals and refreshes the
 * labels. The buttons only forward mode changes or killAll to the manager. Static helpers turn
 * OVariable lists into ListView rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.variables;
using System.Threading;

namespace bridenex.olcus.core.debugger
{
    public class Debugger : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabExecs;
        private System.Windows.Forms.GroupBox grpControls;
        private System.Windows.Forms.GroupBox grpStatus;
        private System.Windows.Forms.TabControl tabPnlGlobals;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ListView lvwConstants;
        private System.Windows.Forms.ListView lvwGlobals;
        private System.Windows.Forms.Button cmdMicroStep;
        private System.Windows.Forms.Button cmdStep;
        private System.Windows.Forms.Button cmdPause;
        private System.Windows.Forms.Button cmdPlay;
        private System.Windows.Forms.GroupBox grpGlobals;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.GroupBox grpExecs;
        private System.Windows.Forms.Timer displayUpdateTimer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdStop;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblStartTime;
        private System.Windows.Forms.Label lblInProgress;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.ListView lvwBreakPoints;

        /// <summary>
        /// Used by every update method and button handler; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private ExecManager execMan = null;
        private DbgCodeBuffer codeBuff = null;

        /// <summary>
        /// Latch that makes the start-time label be written once, on the first update after the
        /// manager reports a non-default start time.
        /// </summary>
        private bool startTimeInitialized = false;

        public Debugger(ExecManager execMan, bool pauseOnStart)
        {
            InitializeComponent();

            // The parameter is used here because the field is not assigned yet; updateView below
            // reads the field, so it must run after the assignment.
            if (pauseOnStart) execMan.changeExecutionMode(Executor.Mode.paused);
            this.execMan = execMan;
            this.codeBuff = new DbgCodeBuffer(execMan.prog);

            // Both fields must be set first, because createThread passes this control to each
            // DbgThread.
            updateView();
            updateBreakPoints();

            // Enabled only after the first manual fill; no Interval is set, so the WinForms
            // default of 100 ms applies.
            displayUpdateTimer.Enabled = true;

            lvwConstants.Tag = -1;
            lvwGlobals.Tag = -1;

            // Constants are filled only here; updateView refills only the globals.
            pumpVarListToTable(execMan.prog.constants, lvwConstants, true);

            lblName.Text = "Name: " + execMan.prog.getName();
        }

        /// <summary>
        /// Builds no child controls and sets no manager, so the update methods cannot run on such
        /// an instance.
        /// </summary>
        public Debugger()
        {
        }

        public void updateView()
        {
            updateThreads();

            pumpVarListToTable(execMan.prog.globalVars, lvwGlobals, true);

            updateLabels();

        }

        public void updateLabels()
        {
            lblStatus.Text = "Status: ";

            // With 2 executors the status reads "Status: running(2) ..."; with 0 it reads "Status:
            // stopped." and lblInProgress keeps its last text.
            int numRunning = execMan.getNumOfExecutors();
            if (numRunning > 0)
            {
                lblInProgress.Text = "In progress for:" + execMan.getElapsedTime().ToLongTimeString();
                lblStatus.Text += "running(" + numRunning + ") ...";
            }
            else
                lblStatus.Text += "stopped.";

            /* write start time */
            if (!startTimeInitialized)
            {
                // A default DateTime means the run has not started, so the label waits for a later
                // tick.
                if (execMan.getStartTime() != default(DateTime))
                {
                    startTimeInitialized = true;
                    lblStartTime.Text = "Start time:" + execMan.getStartTime().ToLongTimeString();
                }
            }
        }

        public void updateBreakPoints()
        {
            // In this file this runs only from the constructor, so the breakpoint list is not
            // refreshed by the timer.
            Breakpoint.initializeListView(lvwBreakPoints);
            execMan.displayBreakpoints(lvwBreakPoints);
        }

        /**
         * puts any new executors in the graphical tab display
         */
        public void updateThreads()
        {
            // New executors are collected under the lock and their tabs are created after it is
            // released, so DbgThread construction never runs while the list is locked.
            ArrayList addExecs = new ArrayList();

            /* remove not running executors from display (from a copy, as removing changes the list) */
            foreach (TabPage tab in new ArrayList(tabExecs.TabPages))
            {
                // Every tab's Tag is the DbgThread set in createThread; a tab without one would
                // make this cast throw.
                DbgThread td = (DbgThread)tab.Tag;
                if (!td.getExec().isRunning())
                {
                    tabExecs.TabPages.Remove(tab);
                    // the page and its debug thread control are released with it
                    tab.Dispose();
                }
            }

            /* find newly added execs */
            lock (execMan.executors) {
                foreach (Executor exec in execMan.executors) {
                    bool exists = false;
                    // Executors are matched to tabs by reference, with a linear scan per executor.
                    foreach (TabPage tab in tabExecs.TabPages) {
                        DbgThread td = (DbgThread)tab.Tag;
                        if (td.getExec() == exec) {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                        addExecs.Add(exec);
                }
            }

            foreach (Executor exec in addExecs)
                createThread(exec);

            foreach (TabPage tab in tabExecs.TabPages)
            {
                DbgThread td = (DbgThread)tab.Tag;
                td.updateView();

                // The red colour is never reset here, so a tab stays red once its executor records
                // an exception.
                if (td.getExec().getLastException() != null)
                    tab.ForeColor = System.Drawing.Color.Red;
            }

            // label1 fills the same group box, so hiding the tab control reveals "No active
            // Executors".
            tabExecs.Visible = (tabExecs.TabPages.Count != 0);
        }

        public void createThread(Executor exec)
        {
            TabPage tab = new TabPage(exec.getName());
            DbgThread dbgThread = new DbgThread(this, exec);

            // This Tag is the link that updateThreads uses to find the executor behind each tab.
            tab.Tag = dbgThread;

            dbgThread.Dock = DockStyle.Fill;
            tab.Controls.Add(dbgThread);
            tabExecs.TabPages.Add(tab);
        }

        public DbgCodeBuffer getCodeBuf() { return codeBuff; }

        public static void initializeVarListView(ListView lv)
        {
            lv.Columns.Clear();
            lv.Columns.Add("Type", 64, HorizontalAlignment.Left);
            lv.Columns.Add("Name", 64, HorizontalAlignment.Left);
            lv.Columns.Add("Value", 128, HorizontalAlignment.Left);
        }

        public static ListViewItem varToListViewItem(OVariable var)
        {
            ListViewItem item = new ListViewItem();

            item.Tag = var;

            // The Type column shows the variable's runtime class name.
            item.Text = var.GetType().Name;
            item.SubItems.Add(var.getName());
            item.SubItems.Add(var.getValueAsString());

            return item;
        }

        public static void pumpVarListToTable(List<OVariable> vars, ListView lv, bool clearTable)
        {
            // BeginUpdate and EndUpdate suppress repainting while rows are rebuilt.
            lv.BeginUpdate();

            if (clearTable) lv.Items.Clear();
            // Columns are recreated on every call, so widths reset to 64, 64 and 128. With
            // clearTable false, rows are appended: two calls over 3 variables give 6 rows.
            initializeVarListView(lv);

            foreach (OVariable var in vars)
            {
                ListViewItem item = varToListViewItem(var);
                lv.Items.Add(item);
            }

            lv.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // The container also holds displayUpdateTimer, so disposing it stops the
                    // ticks.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpControls = new System.Windows.Forms.GroupBox();
            this.cmdStop = new System.Windows.Forms.Button();
            this.cmdPlay = new System.Windows.Forms.Button();
            this.cmdMicroStep = new System.Windows.Forms.Button();
            this.cmdStep = new System.Windows.Forms.Button();
            this.cmdPause = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.grpExecs = new System.Windows.Forms.GroupBox();
            this.tabExecs = new System.Windows.Forms.TabControl();
            this.label1 = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.grpGlobals = new System.Windows.Forms.GroupBox();
            this.tabPnlGlobals = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lvwConstants = new System.Windows.Forms.ListView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lvwGlobals = new System.Windows.Forms.ListView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.lvwBreakPoints = new System.Windows.Forms.ListView();
            this.grpStatus = new System.Windows.Forms.GroupBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblInProgress = new System.Windows.Forms.Label();
            this.lblStartTime = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.displayUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.grpControls.SuspendLayout();
            this.panel1.SuspendLayout();
            this.grpExecs.SuspendLayout();
            this.grpGlobals.SuspendLayout();
            this.tabPnlGlobals.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.grpStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpControls
            // 
            this.grpControls.Controls.Add(this.cmdStop);
            this.grpControls.Controls.Add(this.cmdPlay);
            this.grpControls.Controls.Add(this.cmdMicroStep);
            this.grpControls.Controls.Add(this.cmdStep);
            this.grpControls.Controls.Add(this.cmdPause);
            this.grpControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grpControls.Location = new System.Drawing.Point(0, 244);
            this.grpControls.Name = "grpControls";
            this.grpControls.Size = new System.Drawing.Size(696, 48);
            this.grpControls.TabIndex = 3;
            this.grpControls.TabStop = false;
            this.grpControls.Text = "Controls";
            // 
            // cmdStop
            // 
            this.cmdStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdStop.Location = new System.Drawing.Point(616, 16);
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Size = new System.Drawing.Size(75, 23);
            this.cmdStop.TabIndex = 4;
            this.cmdStop.Text = "stop";
            this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
            // 
            // cmdPlay
            // 
            this.cmdPlay.Location = new System.Drawing.Point(100, 16);
            this.cmdPlay.Name = "cmdPlay";
            this.cmdPlay.Size = new System.Drawing.Size(28, 23);
            this.cmdPlay.TabIndex = 3;
            this.cmdPlay.Text = ">";
            this.cmdPlay.Click += new System.EventHandler(this.cmdPlay_Click);
            // 
            // cmdMicroStep
            // 
            this.cmdMicroStep.Location = new System.Drawing.Point(68, 16);
            this.cmdMicroStep.Name = "cmdMicroStep";
            this.cmdMicroStep.Size = new System.Drawing.Size(28, 23);
            this.cmdMicroStep.TabIndex = 2;
            this.cmdMicroStep.Text = ">|";
            this.cmdMicroStep.Click += new System.EventHandler(this.cmdMicroStep_Click);
            // 
            // cmdStep
            // 
            this.cmdStep.Location = new System.Drawing.Point(36, 16);
            this.cmdStep.Name = "cmdStep";
            this.cmdStep.Size = new System.Drawing.Size(28, 23);
            this.cmdStep.TabIndex = 1;
            this.cmdStep.Text = ">>|";
            this.cmdStep.Click += new System.EventHandler(this.cmdStep_Click);
            // 
            // cmdPause
            // 
            this.cmdPause.Location = new System.Drawing.Point(4, 16);
            this.cmdPause.Name = "cmdPause";
            this.cmdPause.Size = new System.Drawing.Size(28, 23);
            this.cmdPause.TabIndex = 0;
            this.cmdPause.Text = "| |";
            this.cmdPause.Click += new System.EventHandler(this.cmdPause_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.grpExecs);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.grpGlobals);
            this.panel1.Location = new System.Drawing.Point(4, 60);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(688, 184);
            this.panel1.TabIndex = 4;
            // 
            // grpExecs
            // 
            this.grpExecs.Controls.Add(this.tabExecs);
            this.grpExecs.Controls.Add(this.label1);
            this.grpExecs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpExecs.Location = new System.Drawing.Point(0, 0);
            this.grpExecs.Name = "grpExecs";
            this.grpExecs.Size = new System.Drawing.Size(485, 184);
            this.grpExecs.TabIndex = 3;
            this.grpExecs.TabStop = false;
            this.grpExecs.Text = "Executors";
            // 
            // tabExecs
            // 
            this.tabExecs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabExecs.Location = new System.Drawing.Point(3, 16);
            this.tabExecs.Name = "tabExecs";
            this.tabExecs.SelectedIndex = 0;
            this.tabExecs.Size = new System.Drawing.Size(479, 165);
            this.tabExecs.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(479, 165);
            this.label1.TabIndex = 1;
            this.label1.Text = "No active Executors";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(485, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 184);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // grpGlobals
            // 
            this.grpGlobals.Controls.Add(this.tabPnlGlobals);
            this.grpGlobals.Dock = System.Windows.Forms.DockStyle.Right;
            this.grpGlobals.Location = new System.Drawing.Point(488, 0);
            this.grpGlobals.Name = "grpGlobals";
            this.grpGlobals.Size = new System.Drawing.Size(200, 184);
            this.grpGlobals.TabIndex = 1;
            this.grpGlobals.TabStop = false;
            this.grpGlobals.Text = "Globals";
            // 
            // tabPnlGlobals
            // 
            this.tabPnlGlobals.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabPnlGlobals.Controls.Add(this.tabPage1);
            this.tabPnlGlobals.Controls.Add(this.tabPage2);
            this.tabPnlGlobals.Controls.Add(this.tabPage3);
            this.tabPnlGlobals.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPnlGlobals.Location = new System.Drawing.Point(3, 16);
            this.tabPnlGlobals.Name = "tabPnlGlobals";
            this.tabPnlGlobals.SelectedIndex = 0;
            this.tabPnlGlobals.Size = new System.Drawing.Size(194, 165);
            this.tabPnlGlobals.TabIndex = 0;
            this.tabPnlGlobals.SelectedIndexChanged += new System.EventHandler(this.tabPnlGlobals_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.lvwConstants);
            this.tabPage1.Location = new System.Drawing.Point(4, 4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(186, 139);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Constants";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // lvwConstants
            // 
            this.lvwConstants.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwConstants.Location = new System.Drawing.Point(0, 0);
            this.lvwConstants.Name = "lvwConstants";
            this.lvwConstants.Size = new System.Drawing.Size(186, 139);
            this.lvwConstants.TabIndex = 0;
            this.lvwConstants.UseCompatibleStateImageBehavior = false;
            this.lvwConstants.View = System.Windows.Forms.View.Details;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.lvwGlobals);
            this.tabPage2.Location = new System.Drawing.Point(4, 4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(186, 139);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Globals";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // lvwGlobals
            // 
            this.lvwGlobals.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwGlobals.Location = new System.Drawing.Point(0, 0);
            this.lvwGlobals.Name = "lvwGlobals";
            this.lvwGlobals.Size = new System.Drawing.Size(186, 139);
            this.lvwGlobals.TabIndex = 0;
            this.lvwGlobals.UseCompatibleStateImageBehavior = false;
            this.lvwGlobals.View = System.Windows.Forms.View.Details;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.lvwBreakPoints);
            this.tabPage3.Location = new System.Drawing.Point(4, 4);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(186, 139);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Breakpoints";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // lvwBreakPoints
            // 
            this.lvwBreakPoints.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwBreakPoints.Location = new System.Drawing.Point(0, 0);
            this.lvwBreakPoints.Name = "lvwBreakPoints";
            this.lvwBreakPoints.Size = new System.Drawing.Size(186, 139);
            this.lvwBreakPoints.TabIndex = 0;
            this.lvwBreakPoints.UseCompatibleStateImageBehavior = false;
            this.lvwBreakPoints.View = System.Windows.Forms.View.Details;
            // 
            // grpStatus
            // 
            this.grpStatus.Controls.Add(this.lblStatus);
            this.grpStatus.Controls.Add(this.lblInProgress);
            this.grpStatus.Controls.Add(this.lblStartTime);
            this.grpStatus.Controls.Add(this.lblName);
            this.grpStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpStatus.Location = new System.Drawing.Point(0, 0);
            this.grpStatus.Name = "grpStatus";
            this.grpStatus.Size = new System.Drawing.Size(696, 56);
            this.grpStatus.TabIndex = 5;
            this.grpStatus.TabStop = false;
            this.grpStatus.Text = "Program Status";
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.Location = new System.Drawing.Point(320, 36);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(368, 16);
            this.lblStatus.TabIndex = 3;
            this.lblStatus.Text = "Status:";
            // 
            // lblInProgress
            // 
            this.lblInProgress.Location = new System.Drawing.Point(144, 36);
            this.lblInProgress.Name = "lblInProgress";
            this.lblInProgress.Size = new System.Drawing.Size(172, 16);
            this.lblInProgress.TabIndex = 2;
            this.lblInProgress.Text = "In Progress for:";
            // 
            // lblStartTime
            // 
            this.lblStartTime.Location = new System.Drawing.Point(8, 36);
            this.lblStartTime.Name = "lblStartTime";
            this.lblStartTime.Size = new System.Drawing.Size(132, 16);
            this.lblStartTime.TabIndex = 1;
            this.lblStartTime.Text = "Start Time:";
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.Location = new System.Drawing.Point(8, 16);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(680, 16);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Program name:";
            // 
            // displayUpdateTimer
            // 
            this.displayUpdateTimer.Tick += new System.EventHandler(this.displayUpdateTimer_Tick);
            // 
            // Debugger
            // 
            this.Controls.Add(this.grpStatus);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.grpControls);
            this.Name = "Debugger";
            this.Size = new System.Drawing.Size(696, 292);
            this.grpControls.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.grpExecs.ResumeLayout(false);
            this.grpGlobals.ResumeLayout(false);
            this.tabPnlGlobals.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.grpStatus.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private void displayUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Re-enabling the timer after updateView restarts the interval, so the next refresh
            // comes one full interval after this one finishes.
            displayUpdateTimer.Enabled = false;
            updateView();
            displayUpdateTimer.Enabled = true;
        }

        private void cmdPause_Click(object sender, EventArgs e)
        {
            // Only the mode is changed here; the display catches up on the next timer tick.
            execMan.changeExecutionMode(Executor.Mode.paused);
        }

        private void cmdStep_Click(object sender, EventArgs e)
        {
            execMan.changeExecutionMode(Executor.Mode.stepline);
        }

        private void cmdMicroStep_Click(object sender, EventArgs e)
        {
            execMan.changeExecutionMode(Executor.Mode.onestep);
        }

        private void cmdPlay_Click(object sender, EventArgs e)
        {
            execMan.changeExecutionMode(Executor.Mode.normal);
        }

        private void cmdStop_Click(object sender, EventArgs e)
        {
            // Tabs for the killed executors are removed once updateThreads sees that they are no
            // longer running.
            execMan.killAll();
        }

        private void tabPnlGlobals_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This refreshes the globals when the side tab changes, in addition to the timer
            // refresh.
            pumpVarListToTable(execMan.prog.globalVars, lvwGlobals, true);
        }
    }
}

/*
 * Shows a window of 32 StatControl columns, one per sensor, plus temperature, light and elapsed
 * seconds. The signal methods only store the latest values and timestamps. A 500 ms timer copies
 * them to the screen, so updates appear in batches rather than on every signal. Reset clears all
 * columns and the elapsed-time origin. showme and killme switch visibility and the timer together,
 * and destroy stops the timer, then closes and disposes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    using Label = System.Windows.Forms.Label;
    public class ActiviscopeDisplay : Form
    {
        private Panel pnlLabelPanel;
        private Label label3;
        private Label label2;
        private Label label1;
        private Panel pnlScrollbar;
        private Label label4;
        private Timer timer1;
        private Panel panel1;
        private TextBox txtLight;
        private TextBox txtTemperature;
        private Label label6;
        private Label label5;
        private Button cmdReset;
        private Label label7;
        private TextBox txtTimePassed;
        private Label label8;
        private ToolTip toolTip1;

        /// <summary>
        /// Index id 0..31 holds the column numbered id+1.
        /// </summary>
        private List<StatControl> stats = new List<StatControl>();
        private int temp = 0;
        private int light = 0;
        /// <summary>
        /// first_ts == 0 means no timestamp has been received since the last reset; timestamps are
        /// divided by 1000 to show seconds.
        /// </summary>
        private uint first_ts = 0, cur_ts = 0;
        private System.ComponentModel.IContainer components = null;

        public ActiviscopeDisplay()
        {
            InitializeComponent();
            init();
        }

        public void init()
        {
            // Columns start right of the row-label panel and the scroll panel is widened after
            // each one, so all 32 columns can be scrolled into view.
            int xpos = pnlLabelPanel.Width;
            StatControl ctrl = null;
            for (int i = 0; i < 32; i++)
            {
                ctrl = new StatControl(i + 1);
                stats.Add(ctrl);
                ctrl.Location = new System.Drawing.Point(xpos, 0);
                xpos += ctrl.Width;
                pnlScrollbar.Controls.Add(ctrl);
                pnlScrollbar.Width = xpos;
            }
        }

        public void showme()
        {
            this.Visible = true;
            this.timer1.Enabled = true;
            // Every time the window is shown, sampling restarts from a clean state.
            cmdReset_Click(null, null);
        }

        public void killme()
        {
            this.Visible = false;
            this.timer1.Enabled = false;
        }

        private void collectTimeStamp(uint timestamp)
        {
            // A real timestamp of 0 cannot be told apart from "unset", so it does not fix the
            // origin.
            if (first_ts == 0)
                first_ts = timestamp;
            cur_ts = timestamp;
        }

        public void signal(uint timestamp, int id, Boolean status)
        {
            // id is zero-based; a value outside 0..31 throws ArgumentOutOfRangeException from the
            // list.
            stats[id].signal(timestamp, status);
            collectTimeStamp(timestamp);
        }

        public void signalTemp(uint timestamp, int temp)
        {
            this.temp = temp;
            collectTimeStamp(timestamp);
        }


        public void signalLight(uint timestamp, int light)
        {
            this.light = light;
            collectTimeStamp(timestamp);
        }

        public static ActiviscopeDisplay create()
        {
            return new ActiviscopeDisplay();
        }

        public void destroy()
        {
            timer1.Enabled = false;
            this.Visible = false;
            this.Close();
            this.Dispose();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Disabling and enabling the timer around the refresh restarts the 500 ms interval
            // from the end of each refresh.
            timer1.Enabled = false;
            foreach(StatControl ctrl in stats)
            {
                ctrl.update();
            }
            this.txtTemperature.Text = "" + this.temp;
            this.txtLight.Text = "" + this.light;
            // E.g. first_ts 1000 and cur_ts 4600 give 3600 / 1000.0 = 3.6, which "f0" shows as
            // "4".
            this.txtTimePassed.Text = "" + ((cur_ts - first_ts) / 1000.0).ToString("f0"); 
            timer1.Enabled = true;
        }

        private void cmdReset_Click(object sender, EventArgs e)
        {
            foreach(StatControl ctrl in stats)
            {
                ctrl.reset();
            }
            // Resetting first_ts lets the next incoming timestamp restart the elapsed-time origin;
            // until it comes, no time has passed.
            first_ts = 0;
            cur_ts = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlLabelPanel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlScrollbar = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.cmdReset = new System.Windows.Forms.Button();
            this.txtLight = new System.Windows.Forms.TextBox();
            this.txtTemperature = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtTimePassed = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pnlLabelPanel.SuspendLayout();
            this.pnlScrollbar.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLabelPanel
            // 
            this.pnlLabelPanel.Controls.Add(this.label7);
            this.pnlLabelPanel.Controls.Add(this.label4);
            this.pnlLabelPanel.Controls.Add(this.label3);
            this.pnlLabelPanel.Controls.Add(this.label2);
            this.pnlLabelPanel.Controls.Add(this.label1);
            this.pnlLabelPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLabelPanel.Location = new System.Drawing.Point(0, 0);
            this.pnlLabelPanel.Name = "pnlLabelPanel";
            this.pnlLabelPanel.Size = new System.Drawing.Size(59, 183);
            this.pnlLabelPanel.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 118);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "AVG 0->1";
            this.toolTip1.SetToolTip(this.label4, "Shows the average number of miliseconds that no activity is reported");
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 92);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "AVG 1->0";
            this.toolTip1.SetToolTip(this.label3, "Shows the average number of miliseconds that pass when activity is reported");
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Count";
            this.toolTip1.SetToolTip(this.label2, "Shows the number of activity changes since the sampling started (since reset was last pressed)");
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(22, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Status";
            this.toolTip1.SetToolTip(this.label1, "Shows if the sensor is currently reporting activity");
            // 
            // pnlScrollbar
            // 
            this.pnlScrollbar.AutoScroll = true;
            this.pnlScrollbar.Controls.Add(this.pnlLabelPanel);
            this.pnlScrollbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlScrollbar.Location = new System.Drawing.Point(0, 0);
            this.pnlScrollbar.Name = "pnlScrollbar";
            this.pnlScrollbar.Size = new System.Drawing.Size(984, 183);
            this.pnlScrollbar.TabIndex = 2;
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txtTimePassed);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.cmdReset);
            this.panel1.Controls.Add(this.txtLight);
            this.panel1.Controls.Add(this.txtTemperature);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 183);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(984, 97);
            this.panel1.TabIndex = 0;
            // 
            // cmdReset
            // 
            this.cmdReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdReset.Location = new System.Drawing.Point(897, 63);
            this.cmdReset.Name = "cmdReset";
            this.cmdReset.Size = new System.Drawing.Size(75, 23);
            this.cmdReset.TabIndex = 4;
            this.cmdReset.Text = "reset";
            this.toolTip1.SetToolTip(this.cmdReset, "Restarts the sampling");
            this.cmdReset.UseVisualStyleBackColor = true;
            this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
            // 
            // txtLight
            // 
            this.txtLight.Location = new System.Drawing.Point(60, 33);
            this.txtLight.Name = "txtLight";
            this.txtLight.ReadOnly = true;
            this.txtLight.Size = new System.Drawing.Size(71, 20);
            this.txtLight.TabIndex = 3;
            // 
            // txtTemperature
            // 
            this.txtTemperature.Location = new System.Drawing.Point(60, 10);
            this.txtTemperature.Name = "txtTemperature";
            this.txtTemperature.ReadOnly = true;
            this.txtTemperature.Size = new System.Drawing.Size(71, 20);
            this.txtTemperature.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(29, 36);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(30, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Light";
            this.toolTip1.SetToolTip(this.label6, "Shows the brightness reported by the brightness sensor");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(25, 13);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Temp";
            this.toolTip1.SetToolTip(this.label5, "Shows the current Temperature reported by the Temperature sensor");
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(16, 143);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(43, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "CHG /s";
            this.toolTip1.SetToolTip(this.label7, "Shows the number of activity changes per Second");
            // 
            // txtTimePassed
            // 
            this.txtTimePassed.Location = new System.Drawing.Point(60, 57);
            this.txtTimePassed.Name = "txtTimePassed";
            this.txtTimePassed.ReadOnly = true;
            this.txtTimePassed.Size = new System.Drawing.Size(71, 20);
            this.txtTimePassed.TabIndex = 6;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(29, 60);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(26, 13);
            this.label8.TabIndex = 5;
            this.label8.Text = "Sec";
            this.toolTip1.SetToolTip(this.label8, "Shows the number of seconds that have passed since the sampling was started (or reset was last pressed)");
            // 
            // ActiviscopeDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 280);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlScrollbar);
            this.Name = "ActiviscopeDisplay";
            this.Text = "ActiviscopeDisplay";
            this.pnlLabelPanel.ResumeLayout(false);
            this.pnlLabelPanel.PerformLayout();
            this.pnlScrollbar.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Shows timing statistics for one on/off signal in a narrow column: current state, signal count,
 * the average interval before changes to on and to off, and an overall change rate. signal records
 * each change with its timestamp and updates the counters and buffers. update copies these values
 * into the read-only fields, so callers call it to refresh the view. reset clears the counters and
 * buffers.
 */
#warning signed
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace bridenex.olcus.core.plugins.ActiviScope {
	public class StatControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Capacity passed to both AVGBuf instances.
		/// </summary>
		private const int averagecount  = 10 ;

		private System.Windows.Forms.CheckBox chkBox;
		private System.Windows.Forms.TextBox txtCount;
		private System.Windows.Forms.TextBox txtDelta01;
		private System.Windows.Forms.Label lblNo;
		private System.Windows.Forms.TextBox txtDelta10;
		private System.Windows.Forms.TextBox txtAVGChanges;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public StatControl(int idx) {
			InitializeComponent();
			this.lblNo.Text = ""+idx;
			this.reset();
		}
		public StatControl(String title) {
			InitializeComponent();
			this.lblNo.Text = title;
			this.reset();
		}
		public StatControl() {
			InitializeComponent();
			this.reset();
		}
		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ){
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkBox = new System.Windows.Forms.CheckBox();
			this.txtCount = new System.Windows.Forms.TextBox();
			this.txtDelta01 = new System.Windows.Forms.TextBox();
			this.lblNo = new System.Windows.Forms.Label();
			this.txtDelta10 = new System.Windows.Forms.TextBox();
			this.txtAVGChanges = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// chkBox
			// 
			this.chkBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.chkBox.AutoSize = true;
			this.chkBox.Location = new System.Drawing.Point(14, 43);
			this.chkBox.Name = "chkBox";
			this.chkBox.Size = new System.Drawing.Size(15, 14);
			this.chkBox.TabIndex = 0;
			this.chkBox.UseVisualStyleBackColor = true;
			// 
			// txtCount
			// 
			this.txtCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtCount.Location = new System.Drawing.Point(0, 63);
			this.txtCount.Name = "txtCount";
			this.txtCount.ReadOnly = true;
			this.txtCount.Size = new System.Drawing.Size(40, 20);
			this.txtCount.TabIndex = 1;
			// 
			// txtDelta01
			// 
			this.txtDelta01.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtDelta01.Location = new System.Drawing.Point(0, 89);
			this.txtDelta01.Name = "txtDelta01";
			this.txtDelta01.ReadOnly = true;
			this.txtDelta01.Size = new System.Drawing.Size(40, 20);
			this.txtDelta01.TabIndex = 2;
			// 
			// lblNo
			// 
			this.lblNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblNo.Location = new System.Drawing.Point(3, 11);
			this.lblNo.Name = "lblNo";
			this.lblNo.Size = new System.Drawing.Size(34, 17);
			this.lblNo.TabIndex = 3;
			this.lblNo.Text = "X";
			this.lblNo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtDelta10
			// 
			this.txtDelta10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtDelta10.Location = new System.Drawing.Point(0, 115);
			this.txtDelta10.Name = "txtDelta10";
			this.txtDelta10.ReadOnly = true;
			this.txtDelta10.Size = new System.Drawing.Size(40, 20);
			this.txtDelta10.TabIndex = 4;
			// 
			// txtAVGChanges
			// 
			this.txtAVGChanges.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtAVGChanges.Location = new System.Drawing.Point(0, 141);
			this.txtAVGChanges.Name = "txtAVGChanges";
			this.txtAVGChanges.ReadOnly = true;
			this.txtAVGChanges.Size = new System.Drawing.Size(40, 20);
			this.txtAVGChanges.TabIndex = 5;
			// 
			// StatControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtAVGChanges);
			this.Controls.Add(this.txtDelta10);
			this.Controls.Add(this.lblNo);
			this.Controls.Add(this.txtDelta01);
			this.Controls.Add(this.txtCount);
			this.Controls.Add(this.chkBox);
			this.Name = "StatControl";
			this.Size = new System.Drawing.Size(40, 168);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		///<summary>update the shown data regarding the internal state</summary>
		public void update() {
			chkBox.Checked = state;
			txtCount.Text=""+count;
			txtDelta01.Text=""+avg01.getAverage();
			txtDelta10.Text=""+avg10.getAverage();
			txtAVGChanges.Text=""+this.avg_changes.ToString("f2");
		}

		private AVGBuf avg01 = null;
		private AVGBuf avg10 = null;

		private uint last_ts = 0;
		private uint first_ts = 0;
		private uint count = 0;
		private bool state =false;
		private double avg_changes = 0D;

		///<summary>signal a status change at a given Timestamp</summary>
		public void signal(uint ts , bool state) {
			count++;
			// last_ts == 0 means "no signal yet", so a real timestamp of 0 is treated as a fresh
			// start. The first signal only records the start time and the state.
			if(last_ts==0) {
				first_ts=ts;
			}
			else{
				// Elapsed time since the previous signal, added to the buffer for the new state:
				// avg01 when turning on, avg10 when turning off.
				int diff = (int) (ts-last_ts);
				if(state) avg01.add(diff);
				else avg10.add(diff);

				// Rate is count divided by the time since the first signal, times 1000; for
				// example count 5, first_ts 1000 and ts 3000 give 5 / 2000 * 1000 = 2.5. It is
				// skipped when ts equals last_ts.
				if(ts!=last_ts) this.avg_changes = (double)count /  ((double)(ts-first_ts)) * 1000.0;
			}
			this.state = state;
			last_ts = ts;
		}
		///<summary>reset all internal values</summary>
		public void reset() {
			this.avg01 = new AVGBuf(averagecount);
			this.avg10 = new AVGBuf(averagecount);
			this.count = 0;
			this.last_ts = 0;
			// state is not cleared, so the checkbox keeps the last state until the next signal.
			this.avg_changes = 0;
		}
	}
}

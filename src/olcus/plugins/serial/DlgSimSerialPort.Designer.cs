using System.Collections;
using bridenex.support;

namespace bridenex.olcus.plugins.serial
{
	partial class DlgSimSerialPort
	{
		private System.ComponentModel.IContainer components = null;
		
		private PlgSerialPortSim parent = null;
		private bool closeOK = false;
		private Queue fifo = new Queue();
		private string newLine = "\n";
		private int timeout = 10000;
		
		/// <summary>
		/// Bereinigung vorhandener Ressourcen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Vom Designer generierter Code
		
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lvwIncoming = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lvwOutgoingData = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cmdNewLine = new System.Windows.Forms.ComboBox();
			this.cmdSend = new System.Windows.Forms.Button();
			this.dataInput1 = new bridenex.olcus.core.DataInput();
			this.grpFifo = new System.Windows.Forms.GroupBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.grpFifo.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.lvwIncoming);
			this.groupBox1.Location = new System.Drawing.Point(2, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(844, 165);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Incoming Data (From Application)";
			// 
			// lvwIncoming
			// 
			this.lvwIncoming.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
			this.lvwIncoming.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwIncoming.Location = new System.Drawing.Point(3, 16);
			this.lvwIncoming.Name = "lvwIncoming";
			this.lvwIncoming.Size = new System.Drawing.Size(838, 146);
			this.lvwIncoming.TabIndex = 0;
			this.lvwIncoming.UseCompatibleStateImageBehavior = false;
			this.lvwIncoming.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Timestamp";
			this.columnHeader1.Width = 69;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "String";
			this.columnHeader2.Width = 217;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Hex";
			this.columnHeader3.Width = 546;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.lvwOutgoingData);
			this.groupBox2.Controls.Add(this.groupBox3);
			this.groupBox2.Location = new System.Drawing.Point(2, 260);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(844, 215);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Outgoing Data (to Application)";
			// 
			// lvwOutgoingData
			// 
			this.lvwOutgoingData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lvwOutgoingData.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
			this.lvwOutgoingData.Location = new System.Drawing.Point(3, 19);
			this.lvwOutgoingData.Name = "lvwOutgoingData";
			this.lvwOutgoingData.Size = new System.Drawing.Size(837, 134);
			this.lvwOutgoingData.TabIndex = 2;
			this.lvwOutgoingData.UseCompatibleStateImageBehavior = false;
			this.lvwOutgoingData.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Timestamp";
			this.columnHeader4.Width = 72;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "String";
			this.columnHeader5.Width = 208;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Hex";
			this.columnHeader6.Width = 550;
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox3.Controls.Add(this.cmdNewLine);
			this.groupBox3.Controls.Add(this.cmdSend);
			this.groupBox3.Controls.Add(this.dataInput1);
			this.groupBox3.Location = new System.Drawing.Point(3, 159);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(837, 48);
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Send Data";
			// 
			// cmdNewLine
			// 
			this.cmdNewLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdNewLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmdNewLine.FormattingEnabled = true;
			this.cmdNewLine.Items.AddRange(new object[] { "","\\n", "\\r\\n"});
			this.cmdNewLine.Location = new System.Drawing.Point(691, 21);
			this.cmdNewLine.Name = "cmdNewLine";
			this.cmdNewLine.Size = new System.Drawing.Size(59, 21);
			this.cmdNewLine.TabIndex = 2;
			// 
			// cmdSend
			// 
			this.cmdSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdSend.Location = new System.Drawing.Point(756, 20);
			this.cmdSend.Name = "cmdSend";
			this.cmdSend.Size = new System.Drawing.Size(75, 23);
			this.cmdSend.TabIndex = 1;
			this.cmdSend.Text = "send";
			this.cmdSend.UseVisualStyleBackColor = true;
			this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
			// 
			// dataInput1
			// 
			this.dataInput1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataInput1.Location = new System.Drawing.Point(7, 19);
			this.dataInput1.Name = "dataInput1";
			this.dataInput1.Size = new System.Drawing.Size(678, 28);
			this.dataInput1.TabIndex = 0;
			// 
			// grpFifo
			// 
			this.grpFifo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpFifo.Controls.Add(this.textBox1);
			this.grpFifo.Location = new System.Drawing.Point(5, 171);
			this.grpFifo.Name = "grpFifo";
			this.grpFifo.Size = new System.Drawing.Size(841, 83);
			this.grpFifo.TabIndex = 2;
			this.grpFifo.TabStop = false;
			this.grpFifo.Text = "FIFO Buffer";
			// 
			// textBox1
			// 
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(6, 19);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(832, 58);
			this.textBox1.TabIndex = 0;
			// 
			// DlgSimSerialPort
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(849, 479);
			this.Controls.Add(this.grpFifo);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.Name = "DlgSimSerialPort";
			this.TabText = "Serial Port SIMULATOR";
			this.Text = "Serial Port SIMULATOR";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DlgSimSerialPort_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.grpFifo.ResumeLayout(false);
			this.grpFifo.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListView lvwIncoming;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.GroupBox groupBox3;
		private bridenex.olcus.core.DataInput dataInput1;
		private System.Windows.Forms.Button cmdSend;
		private System.Windows.Forms.ListView lvwOutgoingData;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.GroupBox grpFifo;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.ComboBox cmdNewLine;
	}
}

/*
 * A dockable window that plays the remote end of a socket for a PlgSocketSim plugin. Bytes the
 * user enters, with an optional line ending, are listed as outgoing and handed to the plugin's
 * serial root as received data; the FIFO view is then redrawn from that root. Data the application
 * writes comes in through writeData and is listed as incoming. The window refuses to close until
 * doClose sets closeOK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using bridenex.support;
using bridenex.olcus.core;
using bridenex.olcus.core.gui;
using bridenex.olcus.plugins.sockets;


namespace bridenex.olcus.plugins.sockets
{
	/// <summary>
	/// Summary description for DlgSimSocket.
	/// </summary>
	public class DlgSimSocket : OlcusDockable
	{
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private ListView lvwIncoming;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private GroupBox groupBox3;
		private DataInput dataInput1;
		private Button cmdSend;
		private ListView lvwOutgoingData;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private GroupBox grpFifo;
		private TextBox textBox1;
		private System.ComponentModel.IContainer components = null;
		private ComboBox cmdNewLine;

		/// <summary>
		/// Only the parameterized constructor sets this, and it is the one create uses. Sending,
		/// displayFifo and the FIFO refresh all reach the serial root through it.
		/// </summary>
		private PlgSocketSim parent = null;
		private bool closeOK = false;

        private string newLine = "\n";
        private int timeout = 10000;
		
		public DlgSimSocket()
		{
			InitializeComponent();
		}

		public DlgSimSocket( PlgSocketSim parent )
		{
			InitializeComponent();

			this.parent = parent;
			// The data input starts as String (index 1) and the line ending as none (index 0).
			this.dataInput1.setFormat( 1 );
			this.cmdNewLine.SelectedIndex = 0;
		}

		public static DlgSimSocket create( PlgSocketSim serial ) 
		{
			return new DlgSimSocket( serial );
		}

		private void cmdSend_Click(object sender, System.EventArgs e)
		{
			try
			{
				byte[] data = null;
				string newLineString = (string)cmdNewLine.SelectedItem;

				// The drop-down holds the literal texts \n and \r\n with backslash characters,
				// which are turned into real control characters below. The empty entry sends the
				// data unchanged.
				if ( newLineString != "" )
				{
					// Fix for \n or \r\n
					if ( newLineString.Equals( @"\n" ) )
						newLineString = "\n"; 

					if ( newLineString.Equals( @"\r\n" ) )
						newLineString = "\r\n"; 

					byte [] tmpData = dataInput1.getData();
					// Each line-ending character becomes one byte. For example, two data bytes
					// with \r\n give a four-byte array with 0x0D and 0x0A at indexes 2 and 3.
					data = new byte[tmpData.Length + newLineString.Length];

					for ( int i = 0; i < tmpData.Length; i++ )
						data[i] = tmpData[i];

					for ( int i = 0; i < newLineString.Length; i++ )
						data[tmpData.Length + i] = ((byte)newLineString[i]);
				}
				else
				{
					data = dataInput1.getData();
				}

                internalSendData(data);
				
			}
			catch( Exception ex )
			{
				// Failures, such as the format messages from getData, are shown in a message box.
				System.Windows.Forms.MessageBox.Show( ex.Message );
			}
		}


		#region IExternalApplicationListener Members

		public void doShow()
		{
			show();
		}

		public void doClose()
		{			
			Visible = false;

			// closeOK must be set before Close, because the FormClosing handler cancels every
			// close while it is false.
			closeOK = true;
			Close();
		}

		#endregion

		public void displayFifo()
		{
			textBox1.Clear();

			object [] fifoContent = parent.getSerialRoot().getFifoContent();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			for ( int i = 0; i < fifoContent.Length; i++ )
			{
				// Each FIFO entry is unboxed to a byte, so the content must hold boxed bytes.
				// Entries are shown as lowercase two-digit hex separated by spaces; for example,
				// 10 and 255 give "0a ff".
				byte b = (byte) fifoContent[i];

				if ( sb.Length > 0 )
					sb.Append( " " );

				sb.Append( b.ToString("x2") );
			}

			textBox1.Text = sb.ToString();
		}


        private void internalSendData(byte[] data)
        {
            // The data is listed first, then handed to the serial root as received data, and the
            // FIFO view is refreshed last so it shows the result.
            lvwOutgoingData.Items.Add(dataToListViewItem(data));
            parent.getSerialRoot().handleReceivedData(data);

            displayFifo();
        }



		#region Write data to system

		private ListViewItem dataToListViewItem( byte [] data )
		{
			ListViewItem item = new ListViewItem( DateTime.Now.ToString() );
			// Each row shows the current time, then the bytes as text and as space-separated hex.
			item.SubItems.Add( Tools.byteArrayToString( data ) );
			item.SubItems.Add( Tools.byteArrayToHexString( data, " " ) );
					
			return item;
		}

		public void writeData( byte [] data, int start, int len )
		{
			// Copies len bytes starting at start. If start + len exceeds data.Length, the copy
			// throws IndexOutOfRangeException.
			byte [] newData = new byte[ len ];
			for ( int i = 0; i < len; i++ )
				newData[i] = data[ i + start ];

			lvwIncoming.Items.Add( dataToListViewItem( newData ) );
		}


        public void setPort( string port )
        {
            this.Text = "Serial Port Simulator for Virtual Port : " + port;
        }

		#endregion

		private void DlgSimSerialPort_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// User attempts to close are cancelled; only doClose, by setting closeOK first, lets
			// the window close.
			if ( !closeOK )
				e.Cancel = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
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
            this.groupBox1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                                | AnchorStyles.Left)
                                | AnchorStyles.Right)));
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
            this.groupBox2.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                                | AnchorStyles.Right)));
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
            this.lvwOutgoingData.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                | AnchorStyles.Right)));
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
            this.groupBox3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                | AnchorStyles.Right)));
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
            this.cmdNewLine.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.cmdNewLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmdNewLine.FormattingEnabled = true;
			this.cmdNewLine.Items.AddRange(new object[] {
            "",
            "\\n",
            "\\r\\n"});
			this.cmdNewLine.Location = new System.Drawing.Point(691, 21);
			this.cmdNewLine.Name = "cmdNewLine";
			this.cmdNewLine.Size = new System.Drawing.Size(59, 21);
			this.cmdNewLine.TabIndex = 2;
			// 
			// cmdSend
			// 
            this.cmdSend.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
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
            this.dataInput1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                | AnchorStyles.Right)));
			this.dataInput1.Location = new System.Drawing.Point(7, 19);
			this.dataInput1.Name = "dataInput1";
			this.dataInput1.Size = new System.Drawing.Size(678, 28);
			this.dataInput1.TabIndex = 0;
			// 
			// grpFifo
			// 
            this.grpFifo.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                                | AnchorStyles.Right)));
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
			this.textBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(6, 19);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(832, 58);
			this.textBox1.TabIndex = 0;
			// 
			// DlgSimSocket
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(849, 479);
			this.Controls.Add(this.grpFifo);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.Name = "DlgSimSocket";
			this.TabText = "Socket SIMULATOR";
			this.Text = "Socket SIMULATOR";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DlgSimSerialPort_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.grpFifo.ResumeLayout(false);
			this.grpFifo.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

	}
}

/*
 * Dialog that stands in for a serial port. Data the application writes arrives through writeData
 * and is logged in the incoming list. Bytes the user types are sent with optional line endings to
 * the parent's serial root through handleReceivedData and logged as outgoing. After each send, and
 * on request, the serial root's FIFO is shown as hex. The form can be closed only through doClose.
 * readData and readLine take bytes from the form's own fifo queue.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using bridenex.olcus.core.gui;
using bridenex.olcus.serialtools;
using bridenex.support;
using bridenex.olcus.decoupler;

namespace bridenex.olcus.plugins.serial
{
	[Decoupler(typeof(IPrxDlgSimSerialPort))]
	public partial class DlgSimSerialPort : OlcusDockable
	{
		/// <summary>
		/// Initialisiert eine neue Instanz der Klasse.
		/// </summary>
		public DlgSimSerialPort()
		{
			// parent stays null here, so any method that reaches parent needs the other
			// constructor.
			InitializeComponent();
		}
		public DlgSimSerialPort (PlgSerialPortSim parent)
		{
			InitializeComponent();
			this.parent = parent;
			dataInput1.setFormat(1);
			// Index 0 is the empty entry, so by default no line ending is appended.
			cmdNewLine.SelectedIndex = 0;
		}
		public static DlgSimSerialPort create (PlgSerialPortSim serial)
		{
			return new DlgSimSerialPort(serial);
		}

		private void cmdSend_Click(object sender, EventArgs e)
		{
			try
			{
				byte[] data = null;
				// The combo items are literal backslash text, so they are mapped to real control
				// characters. For example, input bytes 41 42 with "\r\n" become 41 42 0D 0A.
				string line = (string)cmdNewLine.SelectedItem;
				if (line != "")
				{
					if (line.Equals("\\n"))
						line = "\n";
					if (line.Equals("\\r\\n"))
						line = "\r\n";

					byte[] dataOrg = dataInput1.getData();

					data = new byte[dataOrg.Length + line.Length];
					for (int i=0; i<dataOrg.Length; i++)
						data[i] = dataOrg[i];
					for (int i=0; i<line.Length; i++)
						data[dataOrg.Length+i] = (byte)line[i];
				}
				else
					data = dataInput1.getData();
				internalSendData(data);
			}
			catch (Exception ex)
			{
				// Any failure, from reading the input or sending, is shown to the user and not
				// rethrown.
				MessageBox.Show(ex.Message);
			}
		}

		public void doShow()
		{
			base.show();
		}
		public void doClose()
		{
			this.Visible = false;
			// closeOK must be set before Close so that the FormClosing handler does not cancel it.
			closeOK = true;
			base.close();
			this.Close();
		}

		public void displayFifo()
		{
			textBox1.Clear();
			object[] content = parent.getSerialRoot().getFifoContent();
			StringBuilder sb = new StringBuilder();
			for (int i=0; i<content.Length; i++)
			{
				// The unboxing cast needs every FIFO element to be a boxed byte, or it throws.
				byte tmp = (byte)content[i];
				if (sb.Length > 0)
					sb.Append(" ");
				sb.Append(tmp.ToString("x2"));
			}
			textBox1.Text = sb.ToString();
		}

		private void internalSendData (byte[] data)
		{
			lvwOutgoingData.Items.Add(dataToListViewItem(data));
			parent.getSerialRoot().handleReceivedData(data);
			// Refreshing last shows the FIFO as handleReceivedData left it.
			displayFifo();
		}
		private ListViewItem dataToListViewItem (byte[] data)
		{
			ListViewItem	li = new ListViewItem(DateTime.Now.ToString());
			li.SubItems.Add(Tools.byteArrayToString(data));
			li.SubItems.Add(Tools.byteArrayToHexString(data, " "));

			return li;
		}

		public void writeData (byte[] data, int start, int len)
		{
			// Copies only the len bytes from start onward. A range past the end of data throws
			// IndexOutOfRangeException.
			byte[] tmp = new byte[len];
			for (int i=0; i<len; i++)
				tmp[i] = data[i+start];
			lvwIncoming.Items.Add(dataToListViewItem(tmp));
		}

		public int getBytesToRead ()
		{
			return fifo.Count;
		}
		public bool readData (byte[] data, int offset, int count)
		{
			// All or nothing: when fewer than count bytes are queued, nothing is removed and false
			// is returned.
			if (fifo.Count < count)
				return false;

			for (int i=0; i<count; i++)
				data[i+offset] = (byte)fifo.Dequeue();

			displayFifo();

			return true;
		}

		private int getNewLinePosition()
		{
			//get the whole FIFO content
			object[] tmp = fifo.ToArray();
			byte[] convert = new byte[tmp.Length];
			for (int i=0; i<tmp.Length; i++)
				convert[i] = (byte)tmp[i];
			string data = Tools.byteArrayToString(convert);

			//look for the char[] representing newLine
			int pos = data.IndexOf(newLine);

			// Gives -1 when the newline sequence is not queued.
			return pos;
		}
		/// <summary>
		/// With "ab\ncd" queued and newLine "\n", this returns "ab", drops the "\n" and leaves
		/// "cd". With no terminator it returns null and leaves the queue untouched.
		/// </summary>
		public string readLine ()
		{
			int pos = getNewLinePosition();

			if (pos == -1)
				return null;
			else
			{
				byte[] data = new byte[pos];
				readData(data, 0, pos);
				byte[] newLine = new byte[this.newLine.Length];
				readData(newLine, 0, this.newLine.Length);

				return Tools.byteArrayToString(data);
			}
		}

		public void setPort (string port)
		{
			this.Text = "Serial Port Simulator for Virtual Port : " + port;
		}

		private void DlgSimSerialPort_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Blocks user closing unless doClose has set closeOK.
			if (!closeOK)
				e.Cancel = true;
		}

		public void setNewLine(string newLine)
		{
			this.newLine = newLine;
		}

		public void setTimeout (int to)
		{
			this.timeout = to;
		}
	}
}

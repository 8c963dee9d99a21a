/*
 * Shows log lines in a text box without touching the control from the logging thread: output only
 * queues messages in a locked buffer, and a forms timer drains it on the UI thread every 250 ms,
 * trimming old lines and appending the batch in one call.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using System.Threading;

namespace bridenex.support
{
	public class LogOutToTextBox : LogOutput
	{
		TextBox tb = null;
		int maxItems = 10000;
		bool autoscroll = true;
		volatile ArrayList	buffer=null;
		System.Windows.Forms.Timer tim =null;

		public LogOutToTextBox(TextBox tb)
		{
			this.tb = tb;
			buffer = new ArrayList();
			//create a new timer instance
			tim = new System.Windows.Forms.Timer();
			tim.Interval=250;//we poll 4 times a second
			tim.Tick += new System.EventHandler(poller);
			tim.Enabled=true;
		}

		private void poller(object sender, EventArgs e) {
			Monitor.Enter(buffer);
			if (buffer.Count>0) {
				tb.SuspendLayout();
				// Over 10,000 lines the oldest 1,000 go, so 10,500 lines become 9,500 before the
				// new batch is added.
				if (tb.Lines.Length>maxItems) {
					// drops the oldest tenth of the lines
					string[] lines = tb.Lines;
					string[] kept = new string[lines.Length-(maxItems/10)];
					Array.Copy(lines, maxItems/10, kept, 0, kept.Length);
					tb.Lines = kept;
				}
				StringBuilder sb = new StringBuilder();
				foreach (String s in buffer) {
					sb.Append(s);
					sb.Append("\r\n");
				}
				buffer.Clear();
				
				tb.AppendText(sb.ToString());
				if (autoscroll) {
					tb.SelectionStart = tb.Text.Length;
					tb.ScrollToCaret();
				}
				tb.ResumeLayout();
			}
			Monitor.Exit(buffer);
		}


		public override void output(int lvl, String msg) {
			if (lvl<=parent.getLogLevel()) {
				try {
					Monitor.Enter(buffer);				
					buffer.Add(msg);
					Monitor.Exit(buffer);
				}catch(Exception) {

				}

			}
		}

		public void setAutoScroll(bool onoff) {
			autoscroll = onoff;
		}

		/// <summary>
		/// Stopping the timer leaves any still-buffered messages undisplayed.
		/// </summary>
		public override void close() {
			tim.Enabled=false;
			tim = null;
		}
	}
}

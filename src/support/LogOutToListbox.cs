using System;
using System.Windows.Forms;
using System.Collections;
using System.Threading;

namespace bridenex.support
{
	public class LogOutToListbox : LogOutput
	{
		ListBox lb = null;
		int maxItems = 10000;

		volatile ArrayList buffer=null;
		System.Windows.Forms.Timer tim =null;
		public LogOutToListbox(ListBox lb)
		{
			this.lb = lb;
			buffer = new ArrayList();
			//create a new timer instance
			tim = new System.Windows.Forms.Timer();
			tim.Interval=100;//we poll 10 times a second
			tim.Tick += new System.EventHandler(poller);
			tim.Enabled=true;
		}

		/// <summary>
		/// Polls all gui updates
		/// </summary>
		private void poller(object sender, EventArgs e) {
			Monitor.Enter(buffer);
			foreach (String s in buffer) {
				//remove old messages
				if (lb.Items.Count>maxItems) {
					//instead of removing the oldest at the lists beginning we remove all at the same time
					//this is substantially faster....
					lb.SuspendLayout();
					for (int i  =0; i<(maxItems/10); i++)
						lb.Items.RemoveAt(0);

					lb.ResumeLayout(true);
				}				
				lb.Items.Add(s);
			}
			buffer.Clear();
			Monitor.Exit(buffer);
		}


		public override void output(int lvl, String msg) {
			if (lvl<=parent.getLogLevel()) {
				Monitor.Enter(buffer);
				buffer.Add(msg);
				Monitor.Exit(buffer);
			}
		}

		public override void close() {
			tim.Enabled=false;
			tim=null;
		}
	}
}

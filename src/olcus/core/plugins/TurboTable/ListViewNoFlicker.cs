/*
 * A ListView that double-buffers its painting and drops background-erase notifications, which
 * reduces flicker on redraw.
 */
using System.Windows.Forms;

namespace bridenex.olcus.core.plugins.TurboTable
{
    /// <summary>
    /// A listview without flicker
    /// </summary>
    public class ListViewNoFlicker : ListView
    {
        public ListViewNoFlicker()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnNotifyMessage(Message m)
        {
            // Only the erase message is withheld from the base handler; all others pass on.
            if (m.Msg != 0x14) /*0x14 = WM_ERASEBKGND*/
            {
                base.OnNotifyMessage(m);
            }
        }
    }
}

/*
 * Runs a DecoupCall on the thread that owns a WinForms control and blocks until it finishes;
 * relInvoke reaches the most recently constructed manager through static fields.
 */
using System.Windows.Forms;

namespace bridenex.olcus.decoupler
{
    public class DecouplerManager
    {

        public DecouplerManager(Control ctr)
        {
            globalHook = this;
            ctrl = ctr;
        }

       public object relayInvoke(DecoupCall call)
        {
            call.init();
            // Invoke blocks until execute has finished, so retr and exception are set before they
            // are read.
            ctrl.Invoke(new MethodInvoker(call.execute));
            object ret = call.getRetr();
            call.checkException();
            return ret;
        }

        private static DecouplerManager globalHook = null;
        private static Control ctrl = null;
       

        public static object relInvoke(DecoupCall call)
        {
            return globalHook.relayInvoke(call);
        }
    }
}

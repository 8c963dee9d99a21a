/*
 * Keeps static references to one dock form and to dock contents keyed by persist string, for
 * lookup from anywhere.
 */
using WeifenLuo.WinFormsUI.Docking;
using System.Collections;

namespace bridenex.olcus.core.gui
{
    public class GuiHook
    {
        public static IGenericDockForm hook = null;
        public static Hashtable elements = new Hashtable();

        public static void register(IGenericDockForm dock)
        {
            hook = dock;
            // Registering a form discards all contents registered before it.
            elements = new Hashtable();
        }

        public static void register(IDockContent dockContent)
        {
            string persistString = dockContent.DockHandler.GetPersistStringCallback.Invoke();
            // Hashtable.Add throws if that persist string is already registered.
            elements.Add(persistString, dockContent);
        }

        public static IGenericDockForm get()
        {
            return hook;
        }

        public static IDockContent getGlobalDockContent(string persistentString)
        {
            // Unknown keys return null.
            return (IDockContent)elements[persistentString];            
        }
    }
}

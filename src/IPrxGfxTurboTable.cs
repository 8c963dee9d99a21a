/*
 * Wraps a GfxTurboTable so that callers never call it directly: each public method packs the
 * target window, a reflected MethodInfo for the same-named method and an argument array into a
 * DecoupCall, then hands it to DecouplerManager.relInvoke. The lookup names exact parameter types,
 * so the argument array must match them in count and order. Only myIsDisposed uses the value
 * relInvoke returns.
 */
using System;
using bridenex.olcus.plugins;
using bridenex.olcus.decoupler;

public class IPrxGfxTurboTable
{
    /// <summary>
    /// Set once by the constructor and passed as the call target by every forwarding method.
    /// </summary>
    private bridenex.olcus.core.GfxTurboTable target = null;

    public IPrxGfxTurboTable(bridenex.olcus.core.GfxTurboTable targetObj)
    {
        target = targetObj;
    }

    public void setTitle(string title)
    {
        object[] parms = new object[1];
        parms[0] = title;
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        // GetMethod matches on the exact Type array; if the target's name or signature differs, it
        // returns null instead of throwing.
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("setTitle", new Type[] { typeof(string) });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);
    }

    public void showYourself()
    {
        // Parameterless targets still get an empty, non-null array, which matches the empty Type
        // array in the lookup.
        object[] parms = new object[0];
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("showYourself", new Type[] { });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);
    }

    public void clear()
    {
        object[] parms = new object[0];
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("clear", new Type[] { });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);
    }

    public void kill()
    {
        object[] parms = new object[0];
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("kill", new Type[] { });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);
    }

    public bool myIsDisposed()
    {
        object[] parms = new object[0];
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("myIsDisposed", new Type[] { });
        dc.parms = parms;
        // The result comes back as object and is unboxed here, so anything other than a boxed bool
        // throws.
        return (bool)DecouplerManager.relInvoke(dc);
    }

    public void setDockMode(bool mode)
    {
        object[] parms = new object[1];
        parms[0] = mode;
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("setDockMode", new Type[] { typeof(bool) });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);
    }

    public void activateAutoSave(string filename, int intervals)
    {
        // The array order must follow the Type array below: string first, then int.
        object[] parms = new object[2];
        parms[0] = filename;
        parms[1] = intervals;
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("activateAutoSave", new Type[] { typeof(string), typeof(int) });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);
    }

    public void deactivateAutoSave()
    {
        object[] parms = new object[0];
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.GfxTurboTable).GetMethod("deactivateAutoSave", new Type[] { });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);
    }
}

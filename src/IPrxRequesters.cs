/*
 * Forwards calls to a Requesters object through the decoupler instead of calling it directly. Each
 * method packs its arguments into an object array and looks up the matching Requesters method by
 * name and parameter types. It hands these, with the target, to DecouplerManager.relInvoke and
 * casts the result back. The static create builds the instance that the constructor then wraps.
 */
using System;
using bridenex.olcus.decoupler;

public class IPrxRequesters
{
    private bridenex.olcus.plugins.Requesters target = null;
    
    public IPrxRequesters( bridenex.olcus.plugins.Requesters targetObj )
    {
       target = targetObj;
    }
    
    public static bridenex.olcus.plugins.Requesters create()
    {
        /* fetch parameters -- none -- */
        object[] objarr = new object[0];
        /* build call */
        DecoupCall dc = new DecoupCall();
        dc.obj = null;
        // No target object is set here; the call names only the type's parameterless create
        // method.
        dc.method = typeof(bridenex.olcus.plugins.Requesters).GetMethod("create", new Type[0]);
        dc.parms = objarr;
        /* perform call */
        return (bridenex.olcus.plugins.Requesters)DecouplerManager.relInvoke(dc);
    }
            
    public string getFileOpenRequester(string title)
    {
        /* fetch parameters */
        object[] objarr = new object[1];
                objarr[0] = title;
        /* build call */
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        // The exact parameter type list selects the single-string overload, and GetMethod returns
        // null if there is none.
        dc.method = typeof(bridenex.olcus.plugins.Requesters).GetMethod("getFileOpenRequester", new Type[] { typeof(string)} );
        dc.parms = objarr;
        /* perform call */
        return (string)DecouplerManager.relInvoke(dc);
    }
            
    public string getFileSaveRequester(string title)
    {
        /* fetch parameters */
        object[] objarr = new object[1];
                objarr[0] = title;
        /* build call */
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.plugins.Requesters).GetMethod("getFileSaveRequester", new Type[] { typeof(string)} );
        dc.parms = objarr;
        /* perform call */
        return (string)DecouplerManager.relInvoke(dc);
    }
            
}

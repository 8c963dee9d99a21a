using System;
using System.Windows.Forms;
using bridenex.olcus.decoupler;

/// <summary>
/// Forwards every call through DecouplerManager.relInvoke instead of calling the dialog directly,
/// so the real call can run wherever the decoupler dispatches it.
/// </summary>
public class IPrxSingleInputBox
{
	private bridenex.olcus.core.SingleInputBox target = null;

	public IPrxSingleInputBox(bridenex.olcus.core.SingleInputBox targetObj)
	{
		target = targetObj;
	}

	/// <summary>
	/// Aufruf der Methode poll auf dem Zielobjekt.
	/// </summary>
	/// <remarks>
	/// Hinter dem Aufruf kann auch der Zugriff auf ein externes Dll-Objekt liegen.
	/// </remarks>
	public string poll()
	{
		object[] parms = new object[0];
		DecoupCall dc = new DecoupCall();
		dc.obj = target;
		// The method is looked up by name and exact parameter types, so renaming or changing the
		// signature on SingleInputBox makes GetMethod return null at run time rather than failing
		// at compile time.
		dc.method = typeof(bridenex.olcus.core.SingleInputBox).GetMethod("poll", new Type[] {});
		dc.parms = parms;
		return (string)DecouplerManager.relInvoke(dc);
	}

	/// <summary>
	/// Aufruf der Methode setTitle auf dem Zielobjekt.
	/// </summary>
	/// <remarks>
	/// Hinter dem Aufruf kann auch der Zugriff auf ein externes Dll-Objekt liegen.
	/// </remarks>
	public void setTitle(string title)
	{
		// The order and types in parms must match the Type array passed to GetMethod.
		object[] parms = new object[1];
		parms[0] = title;
		DecoupCall dc = new DecoupCall();
		dc.obj = target;
		dc.method = typeof(bridenex.olcus.core.SingleInputBox).GetMethod("setTitle", new Type[] {typeof(string)});
		dc.parms = parms;
		DecouplerManager.relInvoke(dc);
	}

    public void setVisible(bool visi)
    {
        object[] parms = new object[1];
        // The bool is boxed into the object array, as reflective invocation requires.
        parms[0] = visi;
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(bridenex.olcus.core.SingleInputBox).GetMethod("setVisible", new Type[] { typeof(bool) });
        dc.parms = parms;
        DecouplerManager.relInvoke(dc);

    }

	/// <summary>
	/// Aufruf der Methode create auf dem Zielobjekt.
	/// </summary>
	/// <remarks>
	/// Hinter dem Aufruf kann auch der Zugriff auf ein externes Dll-Objekt liegen.
	/// </remarks>
	public static bridenex.olcus.core.SingleInputBox create()
	{
		object[] parms = new object[0];
		DecoupCall dc = new DecoupCall();
		// create is static, so no target object is passed.
		dc.obj = null;
		dc.method = typeof(bridenex.olcus.core.SingleInputBox).GetMethod("create", new Type[] {});
		dc.parms = parms;
		// The result of relInvoke is cast directly; whatever the call returns must be a
		// SingleInputBox or null.
		return (bridenex.olcus.core.SingleInputBox)DecouplerManager.relInvoke(dc);
	}

	/// <summary>
	/// Aufruf der Methode kill auf dem Zielobjekt.
	/// </summary>
	/// <remarks>
	/// Hinter dem Aufruf kann auch der Zugriff auf ein externes Dll-Objekt liegen.
	/// </remarks>
	public void kill()
	{
		object[] parms = new object[0];
		DecoupCall dc = new DecoupCall();
		dc.obj = target;
		dc.method = typeof(bridenex.olcus.core.SingleInputBox).GetMethod("kill", new Type[] {});
		dc.parms = parms;
		DecouplerManager.relInvoke(dc);
	}
}

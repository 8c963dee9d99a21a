/*
 * Forwards getWrappedControl to the held FormWrapper by putting the target, its reflected
 * parameterless method and an empty argument array into a DecoupCall run through
 * DecouplerManager.relInvoke.
 */
using bridenex.olcus.core.gui;
using bridenex.olcus.decoupler;
using System;
using System.Reflection;
using System.Windows.Forms;
	
public class IPrxFormWrapper
{
	private FormWrapper target=null;
	
	public IPrxFormWrapper(FormWrapper targetObj) {target=targetObj;}
	
	public Control getWrappedControl()
	{
		object[] parms={};
		DecoupCall dcall=new DecoupCall();
		dcall.obj=target;
		dcall.method=typeof(FormWrapper).GetMethod("getWrappedControl",new Type[0]);
		dcall.parms=parms;
		return (Control)DecouplerManager.relInvoke(dcall);
	}
}

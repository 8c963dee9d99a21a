/*
 * Lets callers drive a DlgSimSocket dialog through the IDlgSimSerial interface without calling it
 * directly. Each method packs its arguments into an object array and looks up the matching
 * DlgSimSocket method by reflection, using an exact parameter-type list. It then passes both, with
 * the wrapped instance, to DecouplerManager.relInvoke. The static create builds the dialog the
 * same way but with no instance, and the constructor can then wrap the object it returns.
 */
using bridenex.olcus.serialtools;
using bridenex.olcus.decoupler;
public class IPrxDlgSimSocket : IDlgSimSerial
{
  /// <summary>
  /// Instance that every forwarded instance call targets. It stays null unless a dialog is given to
  /// the constructor.
  /// </summary>
  private bridenex.olcus.plugins.sockets.DlgSimSocket target = null;

  public IPrxDlgSimSocket ( bridenex.olcus.plugins.sockets.DlgSimSocket targetObj )
  {
    target = targetObj;
  }
  public static bridenex.olcus.plugins.sockets.DlgSimSocket create ( bridenex.olcus.plugins.sockets.PlgSocketSim serial )
  {
	  object[] parms = new object[]{ serial };
	  // obj is null because create is static. The object relInvoke returns is cast back to the
	  // dialog type.
	  return (bridenex.olcus.plugins.sockets.DlgSimSocket) DecouplerManager.relInvoke( new DecoupCall { obj = null, method = typeof (bridenex.olcus.plugins.sockets.DlgSimSocket).GetMethod("create",new System.Type[] {typeof(bridenex.olcus.plugins.sockets.PlgSocketSim)}), parms = parms } );
  }
  public void doShow (  )
  {
	  object[] parms = new object[]{};
	  DecouplerManager.relInvoke( new DecoupCall { obj = target, method = typeof (bridenex.olcus.plugins.sockets.DlgSimSocket).GetMethod("doShow",new System.Type[] {}), parms = parms } );
  }
  public void doClose (  )
  {
	  object[] parms = new object[]{};
	  DecouplerManager.relInvoke( new DecoupCall { obj = target, method = typeof (bridenex.olcus.plugins.sockets.DlgSimSocket).GetMethod("doClose",new System.Type[] {}), parms = parms } );
  }
  public void displayFifo (  )
  {
	  object[] parms = new object[]{};
	  DecouplerManager.relInvoke( new DecoupCall { obj = target, method = typeof (bridenex.olcus.plugins.sockets.DlgSimSocket).GetMethod("displayFifo",new System.Type[] {}), parms = parms } );
  }
  public void writeData ( byte[] data, int start, int len )
  {
	  object[] parms = new object[]{ data, start, len };
	  // The Type array must list byte[], int, int in the same order as parms. Type.GetMethod
	  // returns null when no method has exactly that signature.
	  DecouplerManager.relInvoke( new DecoupCall { obj = target, method = typeof (bridenex.olcus.plugins.sockets.DlgSimSocket).GetMethod("writeData",new System.Type[] {typeof(byte[]),typeof(int),typeof(int)}), parms = parms } );
  }
  public void setPort ( System.String port )
  {
	  object[] parms = new object[]{ port };
	  // typeof(string) is the same type as the System.String parameter, so the lookup matches
	  // setPort(string).
	  DecouplerManager.relInvoke( new DecoupCall { obj = target, method = typeof (bridenex.olcus.plugins.sockets.DlgSimSocket).GetMethod("setPort",new System.Type[] {typeof(string)}), parms = parms } );
  }
}

using System.Net.Sockets;
using System.Xml.Serialization;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.variables;
using bridenex.olcus.core;
using bridenex.support;
using bridenex.olcus.plugins.sockets;
using bridenex.olcus.serialtools;

namespace bridenex.olcus.plugins.sockets {
	public class PlgSocketClient : CommonSocketWrapper {
		private SocketClient mySocketClient = null;
		private OString address = new OString("127.0.0.1");
		private OInteger port = new OInteger(9999);
		public OString Address {
			get { return address; }
			set { 
				address = value;
			}
		}
		public OInteger Port {
			get { return port; }
			set { 
				port = value;
			}
		}


		public PlgSocketClient() {
			mySocketClient = new SocketClient();
			setSerialRoot(mySocketClient);
		}

		public override void create ()
		{
			base.create ();
		}

		
		/// <summary>
		/// The initializer, setAddress and setPort set the properties that open() reads.
		/// </summary>
		public override OVoid setAddress(OString address) {
			// A new OString is built from the value, so later changes to the caller's variable do
			// not affect the stored address. The Address property setter instead keeps the
			// instance it is given.
			this.address = new OString(address.get());
			return OVoid.getVoid();
		}

		public override OVoid setPort(OInteger port) {
			this.port = new OInteger(port.get());
			return OVoid.getVoid();
		}

		public OVoid open() {
			// The port value is cast to int for the connect call.
			mySocketClient.open(address.get(), (int)port.get());
			return OVoid.getVoid();
		}

		public override OVoid close() {
			mySocketClient.close();
			return OVoid.getVoid();
		}

		public override void destroy ()
		{
			// The connection is closed before the base class tears the plugin down.
			this.close();
			base.destroy ();
		}

	}
}

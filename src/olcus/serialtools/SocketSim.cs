/*
 * Simulates a socket through an IDlgSimSerial dialog. open only passes the port number to the
 * dialog as text, and writes go to the dialog. Each byte read from the fifo refreshes the dialog's
 * fifo view. setDisplay must be called before any of these.
 */
using System.Net.Sockets;

namespace bridenex.olcus.serialtools {
	public class SocketSim : CommonSocket {
		public SocketSim() {
		}

		private IDlgSimSerial display = null;

		public void setDisplay( IDlgSimSerial simSock ) {
			display = simSock;
		}

		public override void open( string addr, int port ) {
			display.setPort( ""+ port );
		}
		
		public void open( int port, NetworkStream fns ){
			display.setPort( ""+ port );
		}

		public override int readByteAsyncInternal() {
			int ret = base.readByteAsyncInternal();
			display.displayFifo();
			return ret;
		}

		protected override void checkPort() {
			if( display == null )
				throw new System.Exception("Simulated socket is not open");
		}

		public override void write( byte[] data, int start, int length ) {
			display.writeData( data, start, length );
		}

		/// <summary>
		/// The display shows each write at once, so there is nothing to flush.
		/// </summary>
		public override void flush() {
		}
	}
}

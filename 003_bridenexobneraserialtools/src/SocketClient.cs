using System;
using System.Net.Sockets;

namespace bridenex.olcus.serialtools {
	/// <summary>
	/// TCP client that connects on open and starts the receive thread.
	/// </summary>
	public class SocketClient : CommonSocket {
		public SocketClient() {
		}

		private TcpClient tcpClient1 = null;

		public override void open( string addr, int port ) {
			try {
				tcpClient1 = new TcpClient( addr, port );
			}
			catch {
				// The connect error is replaced, so the original cause is not passed on.
				throw new Exception("Failed to connect to server at "+addr+":"+port);
			}
			networkStream = tcpClient1.GetStream();
			streamWriter = new System.IO.StreamWriter(networkStream);
			setNewLine("\n");
			startThread();
		}

		public override void close() {
			if( tcpClient1!= null) {
				base.close();
				tcpClient1.Close();
				tcpClient1 = null;
			}
		}

		public override void flush() {
			tcpClient1.GetStream().Flush();
		}
	}
}

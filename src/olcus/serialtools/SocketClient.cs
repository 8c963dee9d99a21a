/*
 * Connects to a TCP server. open sets up the stream, the writer and a "\n" line end, then starts
 * the receive thread; close shuts the base stream before the client.
 */
using System;
using System.Net.Sockets;

namespace bridenex.olcus.serialtools {
	public class SocketClient : CommonSocket {
		public SocketClient() {
		}

		private TcpClient tcpClient = null;

		public override void open( string addr, int port ) {
			try {
				tcpClient = new TcpClient( addr, port );
			}
			catch {
				throw new Exception("Failed to connect to server at "+addr+":"+port);
			}
			networkStream = tcpClient.GetStream();
			streamWriter = new System.IO.StreamWriter(networkStream);
			setNewLine("\n");
			startThread();
		}

		public override void close() {
			if( tcpClient!= null) {
				base.close();
				tcpClient.Close();
				tcpClient = null;
			}
		}

		public override void flush() {
			tcpClient.GetStream().Flush();
		}
	}
}

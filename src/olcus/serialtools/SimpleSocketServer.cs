/*
 * Accepts TCP connections and serves at most one client at a time. open starts the listener and a
 * listen thread, then blocks until a client is attached or shutdown is signalled. For each
 * accepted socket, the listen thread first checks whether the current client has gone and tears it
 * down if so. A free slot takes the new socket, creates the stream and writer and starts the
 * receive thread; otherwise the newcomer gets sorrymessage and is closed.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Text;

namespace bridenex.olcus.serialtools {
	public class SimpleSocketServer : CommonSocket {
		public SimpleSocketServer() {
			sorrymessage = Encoding.ASCII.GetBytes("Sorry, there already is a client connected, and the simple socket server does not allow more than one client.");
		}

		private TcpListener listener = null;
		private Socket socketForClient = null;
		private byte [] sorrymessage = null;
		private Thread listenThread = null;
		private int lMustQuit = 0;

		public void open( int port ) {
			try {
				listener = new TcpListener( port );
				listener.Start();
				listenThread = new Thread( new ThreadStart(listenThreadFunction) );
				listenThread.Start();
			}
			catch {
				throw new Exception("Failed to open server.");
			}
			while( socketForClient == null && programIsRunning() )
				Thread.Sleep( 100 );
		}

		public override void open( string addr, int port ) {
			open(port);
		}

		public void listenThreadFunction() {
			while( lMustQuit == 0 
				&& programIsRunning() ) {
				// Any failure, including AcceptSocket throwing after listener.Stop, is swallowed
				// and the loop checks lMustQuit again.
				try {
					Socket temp = listener.AcceptSocket();
					if( socketForClient != null ) {
						// Poll waits 50 microseconds. A socket that is readable with nothing
						// available means the peer closed, so the old client is released for the
						// new one.
						if( socketForClient.Poll( 50, SelectMode.SelectRead ) ) {
							if( socketForClient.Available == 0 ) {
								stopThread();
								networkStream.Close();
								networkStream=null;
								socketForClient.Close();
								socketForClient = null;
							}
						}
					}
					if( socketForClient == null ) {
						socketForClient = temp;
						networkStream = new NetworkStream(socketForClient);
						streamWriter = new System.IO.StreamWriter(networkStream);
						startThread();
					}
					else {
						NetworkStream ns = new NetworkStream(  temp );
						ns.Write( sorrymessage, 0, sorrymessage.Length );
						ns.Close();
						temp.Close();
					}
					Thread.Sleep( 50 );
				}
				catch {
				}
			}
		}

		public void stopListenerThread(){
			if( listener != null ) {
				// Stopping the listener first ends a blocked AcceptSocket, so the join below can
				// return.
				listener.Stop();
			}
			if( socketForClient != null )
				socketForClient.Close();
			socketForClient = null;
			Interlocked.Exchange( ref lMustQuit, 1 );
			if( listenThread != null )
				listenThread.Join();
			listenThread = null;
			lMustQuit = 0;
		}

		public override void close() {
			stopListenerThread();
			if( networkStream != null ) {
				base.close();
				networkStream = null;
			}
		}

		public override void flush() {
			networkStream.Flush();
		}
	}
}

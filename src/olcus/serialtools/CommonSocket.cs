/*
 * Base class for the TCP endpoints. A subclass opens a stream into networkStream and calls
 * startThread. From then on a background thread polls the stream every 50 ms and hands each batch
 * of bytes to handleReceivedData. close stops that thread before closing the writer and the
 * stream. isOpen and checkPort both depend on networkStream being non-null, and writes go straight
 * to the stream.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections;

namespace bridenex.olcus.serialtools {
	public abstract class CommonSocket : SerialRoot {
		public CommonSocket() {
			// Received and sent text uses code page 437 unless setLocalEncoding replaces it.
			localEncoding = Encoding.GetEncoding("IBM437");
		}

		protected Stream networkStream;
		protected StreamWriter streamWriter;

		private string addr = "";
		private int port = 0;
		private Thread rxThread = null;
		private int mMustQuit = 0;

		#region openclose
		public virtual void setAddr( string addr ) {
			this.addr = addr;
		}

		public virtual void setPort( int port ) {
			this.port = port;
		}

		public abstract void open( string addr, int port );

		public override void open() {
			open(addr, port);
		}

		protected void startThread() {
			rxThread = new Thread(new ThreadStart(receiveThreadFunction));
			rxThread.Name="SocketReceivePoller";
			rxThread.Start();
		}

		protected void stopThread() {
			// The receive loop checks mMustQuit on each pass, so after the join it has exited; the
			// flag is then reset so a later startThread runs again.
			Interlocked.Exchange( ref mMustQuit, 1 );
			if( rxThread != null )
				rxThread.Join();
			rxThread = null;
			mMustQuit = 0;
		}

		protected override void checkPort() {
			if( networkStream == null )
				throw new Exception("Attempt to access an uniitialized socket");
		}

		public override void close() {
			// The thread is stopped first so it is not reading a stream that is being closed;
			// close failures are ignored so networkStream is cleared in every case.
			stopThread();
			try {
				streamWriter.Close();
			}
			catch( Exception ) {}
			try {
				networkStream.Close();
			}
			catch( Exception ) {}
			networkStream = null;
		}
		#endregion

		#region receive thread
		private bool dataAvailable() {
			if( networkStream == null )
				return false;
			// Only NetworkStream is supported; an ObjectDisposedException from a stream closed
			// meanwhile counts as no data.
			if( typeof(NetworkStream).IsAssignableFrom( networkStream.GetType() ) ) {
				try {
					return ((NetworkStream)networkStream).DataAvailable;
				}
				catch( ObjectDisposedException ) {
					return false;
				}
			}
			throw new Exception( "Unknown network stream type encountered.");
		}

		protected virtual void receiveThreadFunction() {
			Queue recvBuf = new Queue(512);
			while( mMustQuit == 0 
					&& programIsRunning() ) {
				if( !dataAvailable() ) {
					Thread.Sleep( 50 );
				}
				else {
					// Bytes are read one at a time until the stream is empty or 1024 have arrived,
					// then copied into an array of exact length, e.g. 300 waiting bytes give one
					// 300-byte call.
					int capacity = 1024;
					int len = 0;
					byte[] dataBuf = new byte[capacity];
					while( dataAvailable() && len < capacity ) {
						dataBuf[len] = (byte)networkStream.ReadByte();
						len++;
					}
					byte [] data = new byte[len];
					for( int i=0 ; i<data.Length ; i++ )
						data[i] = dataBuf[i];

					handleReceivedData(data);
				}
			}
		}
		#endregion

		public override void write(byte[] data, int idx, int length) {
			try {
				networkStream.Write( data, idx, length );
			}
			catch( Exception ex ) {
				// An IOException closes the connection before being rethrown; other exceptions are
				// rethrown as they are.
				if( typeof(IOException).IsAssignableFrom( ex.GetType() ) ) {
					close();
					throw ex;
				}
				throw;
			}
		}

		public override bool isOpen() {
			return networkStream!=null;
		}
	}
}

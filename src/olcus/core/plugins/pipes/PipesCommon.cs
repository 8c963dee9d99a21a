using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using bridenex.olcus.serialtools;

namespace bridenex.olcus.core.plugins.pipes {
	/// <summary>
	/// Common part of the named pipe transports: the pipe name, writing and a receive thread that
	/// hands the received bytes on as CommonSocket does.
	/// </summary>
	public abstract class PipesCommon : SerialRoot {
		protected PipeStream pipeStream = null;
		protected string pipeName = "myNamedPipe";
		private Thread rxThread = null;
		private int mMustQuit = 0;

		/// <summary>
		/// A leading \\.\pipe\ is stripped, the rest is the pipe's name.
		/// </summary>
		public void setPipeName( string name ) {
			const string prefix = @"\\.\pipe\";
			if( name.StartsWith( prefix, StringComparison.OrdinalIgnoreCase ) )
				name = name.Substring( prefix.Length );
			pipeName = name;
		}

		protected void startThread() {
			mMustQuit = 0;
			rxThread = new Thread( new ThreadStart(receiveThreadFunction) );
			rxThread.Name = "PipeReceivePoller";
			rxThread.IsBackground = true;
			rxThread.Start();
		}

		private void receiveThreadFunction() {
			byte[] buf = new byte[1024];
			PipeStream stream = pipeStream;
			while( mMustQuit == 0 && programIsRunning() ) {
				int len = 0;
				try {
					len = stream.Read( buf, 0, buf.Length );
				}
				catch( Exception ) {
					break;
				}
				if( len <= 0 )
					break;
				byte[] data = new byte[len];
				Array.Copy( buf, data, len );
				handleReceivedData( data );
			}
		}

		protected override void checkPort() {
			if( pipeStream == null )
				throw new Exception("Attempt to access a pipe that is not open");
		}

		/// <summary>
		/// May run more than once; a closed pipe stays closed.
		/// </summary>
		public override void close() {
			Interlocked.Exchange( ref mMustQuit, 1 );
			if( pipeStream != null ) {
				try {
					pipeStream.Dispose();
				}
				catch( Exception ) {}
			}
			pipeStream = null;
			if( rxThread != null && rxThread != Thread.CurrentThread )
				rxThread.Join( 1000 );
			rxThread = null;
		}

		public override void write( byte[] data, int idx, int length ) {
			checkPort();
			pipeStream.Write( data, idx, length );
			if( autoFlush )
				pipeStream.Flush();
		}

		public override void flush() {
			checkPort();
			pipeStream.Flush();
		}

		public override bool isOpen() {
			return pipeStream != null && pipeStream.IsConnected;
		}
	}
}

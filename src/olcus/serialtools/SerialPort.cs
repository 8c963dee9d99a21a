/*
 * Drives a real serial line through System.IO.Ports.SerialPort. Outgoing bytes collect in a
 * 512-byte sendBuffer. That buffer is sent when it fills, when autoflush is on, and before
 * writeLine and close. After open succeeds, a receive thread polls BytesToRead every 25 ms and
 * passes each batch to handleReceivedData. Line settings go straight to the driver, and names
 * outside the listed ones are rejected.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Diagnostics;
using SerialDriver = System.IO.Ports.SerialPort;

namespace bridenex.olcus.serialtools {
	public class SerialPort : SerialPortCommon {
		public SerialPort() {
			driver = new SerialDriver();
		}

		private SerialDriver driver;
		private bool autoflush = false;
		private byte[] sendBuffer = new byte[ 512 ];
		private int sendBufferLen = 0;
		private Thread rxThread = null;
		private int mMustQuit = 0;

		/// <summary>
		/// Sets only this class's autoflush, which write checks. The base autoFlush used by
		/// write(string), writeByte, writeWord and writeLong keeps its own value.
		/// </summary>
		public void setAutoFlush(bool flush) { autoflush = flush; }
		public override void setBaud( int baud ) { driver.BaudRate = baud; }
		protected override void internalSetPort( string port ) {
			driver.PortName = port;
			// WriteTimeout is in milliseconds, so a write the line cannot accept within 500 ms
			// throws a TimeoutException.
			driver.WriteTimeout = 500;
		}
		public override void setStopBits( float sb ) {
			// Exact comparison works because 0, 1, 1.5 and 2 are all exactly representable as
			// float.
			if( sb ==0 )
				driver.StopBits = StopBits.None;
			else if( sb == 1 )
				driver.StopBits = StopBits.One;
			else if( sb == 1.5 )
				driver.StopBits = StopBits.OnePointFive;
			else if( sb == 2 )
				driver.StopBits = StopBits.Two;
			else
				throw new Exception("Invalid number of stopbits " + sb + " (Possible Values: 0, 1, 1.5, 2)");
		}
		public override void setDataBits( int db ) { 
			driver.DataBits = db;
		}
		public override void setParity( string par ) { 
			// Matching is case-insensitive, e.g. "Even" and "EVEN" both select Parity.Even; the
			// same holds for handshake names.
			string tmp = par.ToLower();
			if( "even".Equals(tmp) )
				driver.Parity = Parity.Even;
			else if( "mark".Equals(tmp) )
				driver.Parity = Parity.Mark;
			else if( "none".Equals(tmp) )
				driver.Parity = Parity.None;
			else if( "odd".Equals(tmp) )
				driver.Parity = Parity.Odd;
			else if( "space".Equals(tmp) )
				driver.Parity = Parity.Space;
			else
				throw new Exception("Invalid parity setting '"+par+"'. (Possible values are even, mark, none, odd, space)");
		}
		public override void setHandshake( string hs ) { 
			string tmp = hs.ToLower();
			if( "none".Equals(tmp) )
				driver.Handshake = Handshake.None;
			else if( "rts".Equals(tmp) )
				driver.Handshake = Handshake.RequestToSend;
			else if( "xonxoff".Equals(tmp) )
				driver.Handshake = Handshake.XOnXOff;
			else if( "both".Equals(tmp) )
				driver.Handshake = Handshake.RequestToSendXOnXOff;
			else
				throw new Exception("Invalid handshake setting '"+hs+"'. (Possible values are none, rts, both, xonxoff)" );
		}

		#region open/close

		protected override void checkPort() {
			if( driver == null )
				throw new Exception("Serial Port not initialized.");
		}

		public override void write( byte[] data, int start, int length ) {
			// Each byte is buffered and the buffer is sent whenever it reaches 512, e.g. 600 bytes
			// into an empty buffer send 512 and leave 88 until the next flush.
			for( int idx=start ; idx<start+length ; idx++ ) {
				sendBuffer[sendBufferLen] = data[idx];
				sendBufferLen++;
				if( sendBufferLen == sendBuffer.Length )
					flush();
			}
			if( autoflush )
				flush();
		}

		public override bool isOpen() {
			return driver.IsOpen;
		}

		/// <summary>
		/// Sends what sendBuffer holds first, then writes directly through the driver, with the
		/// line end set by setNewLine.
		/// </summary>
		public override void writeLine( string str ) {
			flush();
			driver.NewLine = newLine;
			driver.WriteLine( str );
		}

		public override void open() {
			try {
				driver.Open();
				// startThread throws if a receive thread already exists, and that error surfaces
				// here wrapped with the port name.
				startThread();
			}
			catch( Exception ex ) {
				throw new Exception("Error opening comport "+driver.PortName, ex);
			}
		}

		/// <summary>
		/// What sendBuffer holds is sent first. The receive thread is joined so it stops reading;
		/// the driver close then runs on its own thread and this call returns without waiting for it.
		/// </summary>
		public override void close() {
			flush();
			stopThread();
			System.Threading.Thread closeThread = new Thread( new ThreadStart(this.doTheActualClose) );
			closeThread.Start();
		}

		private void doTheActualClose() {
			if( driver != null )
				driver.Close();
		}

		public override void flush() {
			if( sendBufferLen == 0 )
				return;
			// sendBufferLen is cleared only after the write and flush return, so a write that
			// throws leaves the bytes buffered.
			driver.Write( sendBuffer, 0, sendBufferLen );
			driver.BaseStream.Flush();
			sendBufferLen = 0;
		}
		#endregion open/close

		#region receive thread
		protected void startThread() {
			if( rxThread != null )
				throw new Exception("Thread already running.");
			rxThread = new Thread(new ThreadStart(receiveThreadFunction));
			rxThread.Name="SerialReceivePoller";
			rxThread.Start();
		}

		protected void stopThread() {
			Interlocked.Exchange( ref mMustQuit, 1 );
			if( rxThread != null )
				rxThread.Join();
			rxThread = null;
			mMustQuit = 0;
		}

		protected virtual void receiveThreadFunction() {
			// Any exception ends the thread after its stack trace is written to debug output.
			try {
				while( mMustQuit == 0 
					&& programIsRunning() ) {
					// Exactly the bytes waiting at this moment are read and passed on as one
					// array.
					int len = driver.BytesToRead;
					if( len != 0 ) {
						byte [] data = new byte[len];
						driver.Read( data, 0, len );
						handleReceivedData(data);
					}
					else {
						Thread.Sleep( 25 );
					}
				}
			}
			catch( Exception ex ) {
				Debug.WriteLine(ex.StackTrace);
			}
		}
		#endregion
	}
}

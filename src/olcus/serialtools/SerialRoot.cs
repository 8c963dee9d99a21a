/*
 * Shared core of every port and socket here. Received bytes enter through handleReceivedData and
 * go one of two ways. With no receive delegates registered they are queued in the locked fifo for
 * the read methods; otherwise they go to the raw, decoded and line delegates. checkReadState
 * forbids mixing the two. Writes turn strings and integers into bytes, call the subclass write,
 * and flush when autoFlush is set. Blocking reads poll the fifo every 15 ms until data arrives or
 * the shutdown delegate returns false.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections;

namespace bridenex.olcus.serialtools {
	/// <summary>
	/// This class implements most serial method and adds receive and event capabilities
	/// </summary>
	public abstract class SerialRoot  {
		public abstract void close();
		public abstract void write( byte[] data, int start, int length );
		public abstract void flush();
		public abstract bool isOpen();
		public abstract void open();
		protected bool doCloseOverride = false;

		protected bool autoFlush = true;
		public SerialRoot() {}
		public void setAutoFlush( bool doAutoFlush ) {
			autoFlush = doAutoFlush;
		}

		protected ArrayList deleRecvData = new ArrayList();
		protected ArrayList deleRecvRaw = new ArrayList();
		protected ArrayList deleRecvLine = new ArrayList();
		protected SerialDataAvailable deleDataAvailable = null;
		protected SerialCheckShutdown deleCheckShutdown = null;
		protected string newLine = "\n";
		protected Encoding localEncoding = Encoding.ASCII;
		protected int readTimeout = 300000;
		/// <summary>
		/// Every access to fifo locks on the queue object itself, since the receive thread fills it
		/// while callers drain it.
		/// </summary>
		protected volatile Queue fifo = new Queue();

		/// <summary>
		/// Returns a copy taken under the lock, so bytes arriving later do not change it.
		/// </summary>
		public object[] getFifoContent() {
			Monitor.Enter(fifo);
			object[] ret = null;
			try {
				ret = fifo.ToArray();
			}
			finally {
				Monitor.Exit(fifo);
			}
			return ret;
		}

		/// <summary>
		/// Duplicates are skipped by delegate equality, so registering the same method on the same
		/// target twice still calls it once; nothing here removes a delegate.
		/// </summary>
		private void checkAdd( ArrayList lst, Delegate del ) {
			if( !lst.Contains( del ) )
				lst.Add( del );
		}

		public void setRecvDataDelegate( SerialReceiveData recvDele ){
			checkAdd( deleRecvData, recvDele );
		}

		public void setRecvRawDelegate( SerialReceiveRaw recvDele ){
			checkAdd( deleRecvRaw, recvDele ); 
		}

		public void setRecvLineDelegate( SerialReceiveLine recvLine ){
			checkAdd( deleRecvLine, recvLine );
		}

		public void setDataAvailableDelegate( SerialDataAvailable datAvail ){
			deleDataAvailable = datAvail;
		}

		public void setCheckShutdown( SerialCheckShutdown shutdown ){
			deleCheckShutdown = shutdown;
		}

		/// <summary>
		/// With no shutdown delegate the program counts as running, so blocking reads wait
		/// indefinitely.
		/// </summary>
		protected bool programIsRunning() {
			if( deleCheckShutdown != null )
				return deleCheckShutdown();
			return true;
		}

		protected virtual bool isDataToBeHandled() {
			if( deleRecvData.Count > 0 )
				return true;
			if( deleRecvRaw.Count > 0 )
				return true;
			if( deleRecvLine.Count > 0 )
				return true;
			return false;
		}

		public virtual void handleReceivedData( byte [] data ) {
			if( data == null )
				return;
			// The data available callback runs only after the bytes are queued and the lock is
			// released.
			if( !isDataToBeHandled() ) {
				// put data on fifo so we can read it back with the read*Sync methods
				Monitor.Enter(fifo);
				try {
					foreach( byte b in data )
						fifo.Enqueue( b );
				} finally {
					Monitor.Exit(fifo);
				}
				if( deleDataAvailable!=null )
					deleDataAvailable();
			}
			if( deleRecvData.Count > 0 ) {
				string strData = byteToStr(data);
				foreach( SerialReceiveData tmpDele in deleRecvData ) {
					tmpDele( strData );
				}
			}
			if( deleRecvRaw.Count > 0 ) {
				foreach( SerialReceiveRaw tmpDele in deleRecvRaw ) {
					tmpDele( data );
				}
			}
			// Decoded text accumulates in lineDataBuffer, and each complete line is delivered
			// without its line end. E.g. with newLine "\r\n", chunks "a\r" then "\nb" deliver "a"
			// on the second call and keep "b".
			if( deleRecvLine.Count > 0 ) {
				lineDataBuffer.Append( byteToStr(data) );
				string lineData = lineDataBuffer.ToString();
				int idx=0;
				do {
					idx = lineData.IndexOf( newLine );
					if( idx != -1 ) {
						string line = lineData.Substring( 0, idx );
						lineDataBuffer.Remove( 0, idx+newLine.Length );
						lineData = lineDataBuffer.ToString();
						foreach( SerialReceiveLine tmpDele in deleRecvLine ) {
							tmpDele( line );
						}
					}
				} while(idx != -1);
			}
		}

		public virtual void setNewLine( string newLine ) {
			this.newLine = newLine;
		}

		public void setNewLineUnix() {
			setNewLine("\n");
		}
		public void setNewLineWindows() {
			setNewLine("\r\n");
		}

		public void write( byte[] data ) {
			write( data, 0, data.Length );
		}

		public virtual void setLocalEncoding( Encoding enc ) {
			localEncoding = enc;
		}

		protected virtual byte[] strToByte( string str ) {
			return localEncoding.GetBytes( str );
		}
		protected virtual string byteToStr( byte[] data ) {
			return localEncoding.GetString( data, 0, data.Length );
		}

		/// <summary>
		/// The stored value is timeout times 1000, e.g. 5 becomes 5000, the scale of the default
		/// 300000.
		/// </summary>
		public virtual void setReadTimeout( int timeout ) {
			readTimeout = timeout * 1000;
		}

		public virtual void writeLine( string str ) {
			write( strToByte( str+newLine ));
			if( autoFlush )
				flush();
		}
		
		public void write( string str ) {
			write( strToByte(str) );
			if( autoFlush )
				flush();
		}

		public virtual void writeByte(int value) {
					checkPort();
			// The range is checked before the cast, so 256 throws rather than wrapping to 0.
			if(value<0 || value>255)
				throw new Exception( "Value ('"+value+"') out of Range. A byte can only be 0-255." );

			byte[] data = new byte[1];
			data[0] = (byte)(value);
			write(data);
			if( autoFlush )
				flush();
		}

		public void writeWord(int value) {
					checkPort();
			if(value<0 || value>65535) 
				throw new Exception("Value ('"+value+"') out of Range. A word can only be 0-65535.");
			// Low byte first, e.g. 4660 (0x1234) sends 0x34 then 0x12.
			byte[] data = new byte[2];
			data[0] = (byte) value;
			data[1] = (byte)(value>>8);
			write(data);
			if( autoFlush )
				flush();
		}

		public void writeLong(long value) {
			checkPort();
			// Only the low 32 bits are sent, low byte first, e.g. 0x100000001 sends 01 00 00 00.
			byte[] data = new byte[4];
			data[0] = (byte) value;
			data[1] = (byte)(value>>8);
			data[2] = (byte)(value>>16);
			data[3] = (byte)(value>>24);
			write(data);
			if( autoFlush )
				flush();
		}

		/// <summary>
		/// The whole fifo is decoded and searched, and null is returned when no complete line is
		/// queued. On a match, one byte is dequeued for each character up to and including the line
		/// end, e.g. fifo "OK\n" loses 3 bytes and "OK" is returned.
		/// </summary>
		private string testLineFifoAvailable() {
			checkReadState();
			object[] tmp = getFifoContent();
			byte[] fifoData = new byte[tmp.Length];
			for( int i=0; i< fifoData.Length ; i++ )
				fifoData[i] = (byte) tmp[i]; // no implicit conversion from object to byte
			string str = byteToStr(fifoData);
			int idx = str.IndexOf(newLine);
			if( idx == -1 )
				return null;
			for( int i=0 ; i<idx+newLine.Length ; i++ ) {
				readByteAsyncInternal();	// remove from fifo
			}
			return str.Substring(0, idx);
		}

		public string readLineAsyncInternal() {
			return testLineFifoAvailable();
		}



		public string readLineInternal() {
			string line = null;
			// Returns null if the shutdown delegate ends the wait before a line is complete.
			while( (line = readLineAsyncInternal()) == null && programIsRunning() ) 
				Thread.Sleep(15);
			return line;
		}


		public bool isBytesAvailable( int num ) {
			return ( getFifoCount() >= num );
		}

		public bool isByteAvailable() {
			return isBytesAvailable(1);
		}

		public virtual int readByteAsyncInternal() {
			checkReadState();
			Monitor.Enter( fifo );
			byte ret = 0;
			try {
				if( fifo.Count < 1 )
					throw new NoDataAvailable();
				ret = (byte)fifo.Dequeue();
			}
			finally {
				Monitor.Exit(fifo);
			}
			return ret;
		}

		protected void checkReadState() {
			// Reading and delegate delivery exclude each other, because bytes reach the fifo only
			// while no delegate is registered.
			if( isDataToBeHandled() )
				throw new Exception( "Sorry, asyncronous and event driven data handling cannot be used at the same time for the same serial component" );
		}

		public int readByteInternal() {
			int ret = 0;
			bool loop = true;
			while(loop) {
				try {
					ret = readByteAsyncInternal();
				}
				catch(NoDataAvailable) {
					// Once shutdown is signalled the loop ends and 0 is returned as if it had been
					// read.
					loop = programIsRunning();
					Thread.Sleep(15);
					continue;
				}
				break;
			}
			return ret;
		}

		public int read( byte[] buf, int start, int count ) {
			if( start < 0 || start > buf.Length )
				throw new Exception("Start index out of buffer range");
			if( start+count > buf.Length )
				throw new Exception("Invalid buffer index. start + count would exceed the size of the readbuffer");
			// Blocks for each byte; if shutdown comes midway, the remaining slots get 0 and count
			// is still returned.
			for( int idx=start ; idx < start+count ; idx++ ) {
				buf[idx] = (byte)readByteInternal();
			}
			return count;
		}

		public int read( byte[] buf ) {
			return read( buf, 0, buf.Length );
		}

		public int readAsync( byte[] buf, int start, int count ) {
			if( start < 0 || start > buf.Length )
				throw new Exception("Start index out of buffer range");
			if( start+count > buf.Length )
				throw new Exception("Invalid buffer index. start + count would exceed the size of the readbuffer");
			int readCount = 0;
			// Stops at the first missing byte, e.g. count 4 with 2 queued fills 2 slots and
			// returns 2.
			for( int idx=start ; idx < start+count ; idx++ ) {
				int ret = 0;
				try {
					ret = readByteAsyncInternal();
				}
				catch( NoDataAvailable ) {
					break;
				}
				buf[idx] = (byte)ret;
				readCount++;
			}
			return readCount;
		}

		public int readAsync( byte[] buf ) {
			return readAsync( buf, 0, buf.Length );
		}

		public int getFifoCount() {
			Monitor.Enter( fifo );
			int ret = 0;
			try {
				ret = fifo.Count;
			}
			finally {
				Monitor.Exit(fifo);
			}
			return ret;
		}

		public bool isWordAvailable() {
			return isBytesAvailable(2);
		}

		public int readWordAsyncInternal() {
			checkReadState();
			// The count is checked first so that a lone byte is not dequeued before the throw.
			int fifoLen = getFifoCount();
			if( fifoLen<2 )
				throw new NoDataAvailable();
			byte [] data = new byte[2];
			for( int i=0 ; i<2 ; i++ ) {
				data[i] = (byte)readByteAsyncInternal();
			}
			// Low byte first, e.g. bytes 0x34, 0x12 give 0x1234 = 4660.
			int ret = data[0] + (data[1]<<8);
			return ret;
		}

		/// <summary>
		/// Returns 0 if shutdown ends the wait.
		/// </summary>
		public int readWordInternal() {
			int ret = 0;
			bool loop = true;
			while(loop) {
				try {
					ret = readWordAsyncInternal();
				}
				catch(NoDataAvailable) {
					Thread.Sleep(15);
					loop = programIsRunning();
					continue;
				}
				break;
			}
			return ret;
		}

		public bool isLongWordAvailable() {
			return isBytesAvailable(4);
		}

		public int readLongAsyncInternal() {
			checkReadState();
			int fifoLen = getFifoCount();
			if( fifoLen<4 )
				throw new NoDataAvailable();
			byte [] data = new byte[4];
			for( int i=0 ; i<4 ; i++ ) {
				data[i] = (byte)readByteAsyncInternal();
			}
			// The result is a signed int, so a last byte of 0x80 or more gives a negative value,
			// e.g. 00 00 00 80 gives int.MinValue.
			int ret = data[0] + (data[1]<<8) + (data[2]<<16) + (data[3]<<24); 
			return ret;
		}

		public int readLongInternal() {
			// A shutdown during the wait returns -1, which is also what bytes FF FF FF FF decode
			// to.
			int ret = -1;
			bool loop = true;
			while(loop) {
				try {
					ret = readLongAsyncInternal();
				}
				catch(NoDataAvailable) {
					Thread.Sleep(15);
					loop = programIsRunning();
					continue;
				}
				break;
			}
			return ret;
		}


		public delegate bool SerialCheckShutdown();
		public delegate void SerialDataAvailable();
		public delegate void SerialReceiveData( string message );
		public delegate void SerialReceiveLine( string line );
		public delegate void SerialReceiveRaw( byte[] data );

		protected abstract void checkPort();
		/// <summary>
		/// Holds the text after the last complete line until more data arrives.
		/// </summary>
		protected StringBuilder lineDataBuffer = new StringBuilder();
	}
}

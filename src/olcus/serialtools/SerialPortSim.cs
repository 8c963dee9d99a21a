/*
 * Simulates a serial port through an IDlgSimSerial dialog. Writes are shown by the dialog, and
 * each byte read from the fifo refreshes its fifo view. open and close only toggle the flag that
 * isOpen returns. hide closes the dialog and drops it, after which checkPort throws. Baud, stop
 * bits, data bits, parity and handshake throw NotImplementedException, and flush does nothing.
 */
using System;

namespace bridenex.olcus.serialtools {
	public class SerialPortSim : SerialPortCommon {
		public SerialPortSim() {
		}
		private IDlgSimSerial display = null;

		public void setDisplay( IDlgSimSerial simSerialPortDlg ) {
			display = simSerialPortDlg;
		}

		private bool openState = false;

		public override void open() {
			openState = true;
		}

		public override void close() {
			openState = false;
		}

		public void hide() {
			if( display != null ) {
				display.doClose();
				display = null;
			}
		}

		protected override void internalSetPort(string port) {
			// setDisplay must have been called first, since the port name is handed to the dialog.
			display.setPort(port);
		}

		protected override void checkPort() {
			if( display == null )
				throw new Exception("Simulated serial port is not open");
		}

		public override void write( byte[] data, int start, int length ) {
			display.writeData( data, start, length );
		}

		public override int readByteAsyncInternal() {
			// display fifo content hook. needed to display background thread fifo content , that doesn't use the blocking read functions
			int ret = base.readByteAsyncInternal();
			// After hide() there is no display left to refresh; the byte is still returned.
			if( display != null )
				display.displayFifo();
			return ret;
		}

		public override bool isOpen() {
			return openState;
		}

		#region ignore
		public override void setBaud(int baud) {throw new NotImplementedException();}
		public override void setStopBits( float sb ) {throw new NotImplementedException();}
		public override void setDataBits( int db ) {throw new NotImplementedException();}
		public override void setParity( string par ) {throw new NotImplementedException();}
		public override void setHandshake( string hs ) {throw new NotImplementedException();}
		public override void flush() {
		}
		#endregion ignore
	}
}

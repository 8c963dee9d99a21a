/*
 * Dialog that the simulated serial port and socket write to.
 */
namespace bridenex.olcus.serialtools {
	public interface IDlgSimSerial {
		void displayFifo();
		void writeData( byte[] data, int start, int length );
		void setPort(string port);
		void doShow();
		void doClose();
	}
}

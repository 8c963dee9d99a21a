/*
 * Adds line settings for serial-style ports. setPort drops one trailing colon, so "COM3:" becomes
 * "COM3", before the subclass applies the name.
 */
using System;

namespace bridenex.olcus.serialtools {
	public abstract class SerialPortCommon : SerialRoot {
		public virtual void setPort( string port ) {
			if (port.EndsWith(":")) port = port.Substring(0,port.Length-1);
			internalSetPort(port);
		}
		public abstract void setBaud(int baud);
		protected abstract void internalSetPort( string port );
		public abstract void setStopBits( float sb );
		public abstract void setDataBits( int db );
		public abstract void setParity( string par );
		public abstract void setHandshake( string hs );

		protected SerialPortCommon() {}
	}
}

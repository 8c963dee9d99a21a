using System;

namespace bridenex.olcus.serialtools {
	/// <summary>
	/// This is an Exception indicating that no data is avaiable in the read FIFO
	/// </summary>
	public class NoDataAvailable : Exception {
		/// <summary>
		/// Thrown by non-blocking reads when too few bytes are queued; the blocking reads catch it
		/// and retry.
		/// </summary>
		public NoDataAvailable( string msg) : base( msg ) {}
		public NoDataAvailable() {}
	}
}

using System;
using System.IO.Pipes;
using bridenex.olcus.core.plugins.pipes;

namespace bridenex.olcus.serialtools {
	/// <summary>
	/// Connects to a named pipe on this machine and starts the receive thread.
	/// </summary>
	public class NamedPipeClient : PipesCommon {
		public override void open() {
			close();
			NamedPipeClientStream client = new NamedPipeClientStream( ".", pipeName, PipeDirection.InOut );
			try {
				client.Connect( 5000 );
			}
			catch( Exception ex ) {
				client.Dispose();
				throw new Exception( "Failed to connect to pipe "+pipeName+": "+ex.Message );
			}
			pipeStream = client;
			startThread();
		}
	}
}

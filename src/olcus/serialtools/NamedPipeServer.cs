using System;
using System.IO.Pipes;
using System.Threading;
using bridenex.olcus.core.plugins.pipes;

namespace bridenex.olcus.serialtools {
	/// <summary>
	/// Creates a named pipe and, like SimpleSocketServer, blocks in open until a client connects
	/// or shutdown is reported.
	/// </summary>
	public class NamedPipeServer : PipesCommon {
		public override void open() {
			close();
			NamedPipeServerStream server = new NamedPipeServerStream( pipeName, PipeDirection.InOut, 1 );
			IAsyncResult waiting = server.BeginWaitForConnection( null, null );
			while( !waiting.IsCompleted && programIsRunning() )
				Thread.Sleep( 100 );
			if( !waiting.IsCompleted ) {
				server.Dispose();
				return;
			}
			server.EndWaitForConnection( waiting );
			pipeStream = server;
			startThread();
		}
	}
}

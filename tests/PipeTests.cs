/*
 * Runs a named-pipe server script as a background task and a client script in the foreground. It
 * checks that a line reaches the server and that the reply comes back through the client's getline
 * event. A second test checks that writing on a client pipe that was never opened is logged as a
 * run-time error on its script line.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>A server script and a client script exchanging lines through a named pipe.</summary>
	public class PipeTests
	{
		[Fact]
		public void serverAndClientScriptsExchangeLines()
		{
			// A GUID in the pipe name keeps runs from colliding.
			string name = @"\\.\pipe\olcus_" + Guid.NewGuid().ToString("N");
			Task<string> server = Ui.runScript(
				"declare\n" +
				"srv : PlgNamedPipeServer\n" +
				"global\n" +
				"line : string = \"\"\n" +
				"body\n" +
				"srv.PipeName = \"" + name + "\"\n" +
				"srv.open()\n" +
				"line = srv.readline()\n" +
				"srv.writeLine(\"server got \" + line)\n" +
				"system.sleep(1000)\n" +
				"srv.close()\n");
			// The one-second pause gives the server time to open the pipe before the client
			// connects. The server also sleeps a second before closing so the client can read the
			// reply.
			Thread.Sleep(1000);
			string client = BehindLicence.run(
				"declare\n" +
				"cli : PlgNamedPipeClient\n" +
				"global\n" +
				"got : string = \"\"\n" +
				"body\n" +
				"cli.PipeName = \"" + name + "\"\n" +
				"cli.setevent(getline, online)\n" +
				"cli.open()\n" +
				"cli.writeLine(\"hello pipe\")\n" +
				"while(got == \"\")\n system.sleep(20)\nwend\n" +
				"console.echo(\"client got \" + got)\n" +
				"cli.close()\n" +
				"end\n" +
				"sub(\"online\", l:string)\n" +
				"got = l\n" +
				"return()\n");
			Assert.Contains("client got server got hello pipe", client);
			// The server script must finish within 20 seconds.
			Assert.True(server.Wait(20000));
		}

		[Fact]
		public void writingOnAPipeThatIsNotOpenIsARunTimeError()
		{
			string log = BehindLicence.run(
				"declare\n" +
				"cli : PlgNamedPipeClient\n" +
				"body\n" +
				"cli.writeLine(\"nobody\")\n");
			Assert.Contains("MainExec:4 : Attempt to access a pipe that is not open", log);
		}
	}
}

/*
 * Drives the socket plugins from scripts against peers on loopback. listen binds port 0 so the
 * system picks a free port. serve accepts one connection on a background thread and runs a talk
 * routine over a reader and an auto-flushing writer. Stopping the listener in each finally makes a
 * thread still waiting in accept throw, which is swallowed and ends it. Tests that need a port
 * nobody holds take one from a listener and stop it at once.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>The socket plugins against peers on loopback that the tests run.</summary>
	public class SocketTests
	{
		internal static TcpListener listen(out int port)
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			port = ((IPEndPoint)l.LocalEndpoint).Port;
			return l;
		}

		/// <summary>Serves one connection on a background thread; a stopped listener ends it.</summary>
		internal static Thread serve(TcpListener l, Action<StreamReader, StreamWriter> talk)
		{
			Thread t = new Thread(() =>
			{
				try
				{
					using (TcpClient c = l.AcceptTcpClient())
					{
						StreamReader r = new StreamReader(c.GetStream());
						StreamWriter w = new StreamWriter(c.GetStream());
						// AutoFlush sends each reply at once, so a script waiting in readline is
						// not left waiting on a buffer.
						w.AutoFlush = true;
						talk(r, w);
					}
				}
				catch (Exception) {}
			});
			t.IsBackground = true;
			t.Start();
			return t;
		}

		[Fact]
		public void clientWritesReadsAndGetsLineEvents()
		{
			int p1, p2;
			TcpListener l1 = listen(out p1), l2 = listen(out p2);
			Thread t1 = serve(l1, (r, w) => w.Write("pong " + r.ReadLine() + "\n"));
			// The second peer pushes a line without being asked, then waits in ReadLine, which
			// keeps the connection open until the script closes it; the script sets the event
			// before open so the pushed line goes to the handler.
			Thread t2 = serve(l2, (r, w) => { w.Write("pushed line\n"); r.ReadLine(); });
			try
			{
				string log = BehindLicence.run(
					"declare\n" +
					"c : PlgSocketClient(\"127.0.0.1\", " + p1 + ")\n" +
					"c2 : PlgSocketClient\n" +
					"global\n" +
					"line : string = \"\"\n" +
					"got : string = \"\"\n" +
					"body\n" +
					"c.open()\n" +
					"c.writeLine(\"ping\")\n" +
					"line = c.readline()\n" +
					"console.echo(\"answer \" + line)\n" +
					"c.close()\n" +
					"c2.setAddress(\"127.0.0.1\")\n" +
					"c2.setPort(" + p2 + ")\n" +
					"c2.setevent(getline, online)\n" +
					"c2.open()\n" +
					"while(got == \"\")\n system.sleep(20)\nwend\n" +
					"console.echo(\"event \" + got)\n" +
					"c2.close()\n" +
					"end\n" +
					"sub(\"online\", l:string)\n" +
					"got = l\n" +
					"return()\n");
				Assert.Contains("answer pong ping", log);
				Assert.Contains("event pushed line", log);
			}
			finally
			{
				l1.Stop();
				l2.Stop();
			}
		}

		/// <summary>The shared byte, word and long writes and reads, low byte first.</summary>
		[Fact]
		public void binaryWritesAndReads()
		{
			int port;
			TcpListener l = listen(out port);
			byte[] got = new byte[7];
			serve(l, (r, w) =>
			{
				for (int i = 0; i < 7; i++)
					got[i] = (byte)r.BaseStream.ReadByte();
				w.BaseStream.Write(got, 0, 7);
				w.Write("tail\n");
			});
			try
			{
				string log = BehindLicence.run(
					"declare\n" +
					"c : PlgSocketClient\n" +
					"global\n" +
					"b : integer = 0\n" +
					"w : integer = 0\n" +
					"n : integer = 0\n" +
					"s : string = \"\"\n" +
					"body\n" +
					"c.open(\"127.0.0.1\", " + port + ")\n" +
					"c.writeByte(1)\n" +
					"c.writeWord(515)\n" +
					"c.writeLong(67438087)\n" +
					"b = c.readByte()\n" +
					"w = c.readWord()\n" +
					"n = c.readLong()\n" +
					"s = c.readline()\n" +
					"console.echo(\"read \" + b + \" \" + w + \" \" + n + \" \" + s)\n" +
					"c.close()\n");
				// Bytes go out low byte first: 515 is 0x0203, sent as 3 then 2, and 67438087 is
				// 0x04050607, sent as 7, 6, 5, 4; the peer echoes them, and the reads rebuild the
				// same values.
				Assert.Equal(new byte[] { 1, 3, 2, 7, 6, 5, 4 }, got);
				Assert.Contains("read 1 515 67438087 tail", log);
			}
			finally
			{
				l.Stop();
			}
		}

		[Fact]
		public void simpleServerTalksToOneClientAndTurnsAwayTheSecond()
		{
			int port;
			TcpListener probe = listen(out port);
			// Once the probe stops, its port is free for the script's server to bind.
			probe.Stop();
			string answer = null, second = null;
			Thread peer = new Thread(() =>
			{
				TcpClient c1 = null;
				// The server listens only after the script has run open, so the peer retries up to
				// 100 times, 50 ms apart.
				for (int i = 0; i < 100 && c1 == null; i++)
				{
					try { c1 = new TcpClient("127.0.0.1", port); }
					catch (SocketException) { Thread.Sleep(50); }
				}
				if (c1 == null)
					return;
				StreamWriter w = new StreamWriter(c1.GetStream());
				w.Write("hi\n");
				w.Flush();
				answer = new StreamReader(c1.GetStream()).ReadLine();
				// While the first client stays connected, a second one gets a refusal text;
				// ReadToEnd returns once the server closes that connection.
				using (TcpClient c2 = new TcpClient("127.0.0.1", port))
					second = new StreamReader(c2.GetStream()).ReadToEnd();
				c1.Close();
			});
			peer.IsBackground = true;
			peer.Start();
			// The script sleeps before close so the server is still up when the second client
			// connects.
			string log = BehindLicence.run(
				"declare\n" +
				"s : PlgSimpleSocketServer(1)\n" +
				"global\n" +
				"line : string = \"\"\n" +
				"body\n" +
				"s.setPort(" + port + ")\n" +
				"s.open()\n" +
				"line = s.readline()\n" +
				"s.writeLine(\"got \" + line)\n" +
				"system.sleep(1500)\n" +
				"s.close()\n");
			Assert.True(peer.Join(10000));
			Assert.Equal("got hi", answer);
			Assert.Contains("already is a client connected", second);
		}

		[Fact]
		public void refusedConnectionAndReadWithoutDataAreRunTimeErrors()
		{
			int port;
			TcpListener probe = listen(out port);
			probe.Stop();
			string log = BehindLicence.run(
				"declare\n" +
				"c : PlgSocketClient\n" +
				"body\n" +
				"c.open(\"127.0.0.1\", " + port + ")\n");
			// Nothing listens on the stopped probe's port, so open on the script's fourth line
			// fails, with the address and port in the message.
			Assert.Contains("MainExec:4 : Failed to connect to server at 127.0.0.1:" + port, log);

			TcpListener l = listen(out port);
			// This peer accepts and closes at once; the tests only need open to succeed.
			serve(l, (r, w) => { });
			try
			{
				string closed =
					"declare\n" +
					"c : PlgSocketClient\n" +
					"body\n" +
					"c.open(\"127.0.0.1\", " + port + ")\n" +
					"c.close()\n";
				log = BehindLicence.run(closed + "c.readByteAsync()\n");
				Assert.Contains("MainExec:6 :", log);
				// a write after close is refused, also when it is not flushed at once
				log = BehindLicence.run(closed + "c.setAutoFlush(false)\nc.write(\"lost\")\n");
				Assert.Contains("MainExec:7 :", log);
			}
			finally
			{
				l.Stop();
			}
		}

		[Fact]
		public void socketSimulatorDialogShowsWritesAndSendsData()
		{
			Ui.start();
			System.Threading.Tasks.Task<string> run = Ui.runScript(
				"declare\n" +
				"sim : PlgSocketSim\n" +
				"global\n" +
				"line : string = \"\"\n" +
				"body\n" +
				"sim.open()\n" +
				"sim.writeLine(\"to the dialog\")\n" +
				"sim.writeByte(66)\n" +
				"sim.writeWord(515)\n" +
				"sim.writeLong(67438087)\n" +
				"line = sim.readline()\n" +
				"console.echo(\"typed \" + line)\n");
			bridenex.olcus.plugins.sockets.DlgSimSocket dlg = Ui.find<bridenex.olcus.plugins.sockets.DlgSimSocket>();
			Assert.Equal("to the dialog\n", Ui.incomingRow(dlg, 0)[0]);
			// The dialog shows writes in the same low-byte-first order: 66 is hex 42, 515 is 03 02
			// and 67438087 is 07 06 05 04.
			Assert.Equal("42", Ui.incomingRow(dlg, 1)[1]);
			Assert.Equal("03 02", Ui.incomingRow(dlg, 2)[1]);
			Assert.Equal("07 06 05 04", Ui.incomingRow(dlg, 3)[1]);
			Assert.Contains("9999", Ui.call(() => dlg.Text));
			Ui.sendFromSimulator(dlg, 1, "from the dialog");
			Ui.screenshot("/tmp/socketsim.png");
			Assert.Contains("typed from the dialog", run.Result);
		}
	}
}

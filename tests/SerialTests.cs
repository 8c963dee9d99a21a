/*
 * Drives the serial plugins from scripts run behind the licence. For PlgSerialPort, a Pty opens a
 * pseudo-terminal pair with openpty, finds the slave's device path through its /proc/self/fd link
 * and gives that path to the script's Port. A background device thread reads and answers lines on
 * the master, so the script and the device take turns waiting for each other's lines. The
 * simulator tests start the shared UI thread first, so PlgSerialPortSim's dialog can open and be
 * driven through Ui.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>
	/// The serial plugins: PlgSerialPort on a pseudo-terminal whose other end the test plays
	/// (the run needs stubs/libptyioctl.so preloaded), and the simulator through its dialog.
	/// </summary>
	public class SerialTests
	{
		[DllImport("libc", SetLastError = true)]
		private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);

		[DllImport("libc", SetLastError = true)]
		private static extern int tcgetattr(int fd, byte[] termios);

		[DllImport("libc")]
		private static extern uint cfgetospeed(byte[] termios);

		[DllImport("libc")]
		private static extern long readlink(string path, byte[] buf, long size);

		[DllImport("libc", SetLastError = true)]
		private static extern long read(int fd, byte[] buf, long count);

		[DllImport("libc", SetLastError = true)]
		private static extern long write(int fd, byte[] buf, long count);

		[DllImport("libc")]
		private static extern int close(int fd);

		/// <summary>A pty pair: the script opens the slave's path, the test reads and writes the master.</summary>
		public class Pty : IDisposable
		{
			public readonly string path;
			private readonly int master;
			private readonly int slave;

			public Pty()
			{
				Assert.Equal(0, openpty(out master, out slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
				byte[] buf = new byte[256];
				// readlink adds no terminator, so its return value is the number of bytes to
				// decode.
				path = Encoding.ASCII.GetString(buf, 0, (int)readlink("/proc/self/fd/" + slave, buf, buf.Length));
			}

			/// <summary>The line settings the port was opened with: c_cflag and the output speed.</summary>
			public uint[] settings()
			{
				// tcgetattr fills a Linux termios, whose c_cflag comes third after c_iflag and
				// c_oflag, at offset 8; cfgetospeed reads the speed code from the same buffer.
				byte[] t = new byte[64];
				tcgetattr(slave, t);
				return new uint[] { BitConverter.ToUInt32(t, 8), cfgetospeed(t) };
			}

			public string readLine()
			{
				StringBuilder sb = new StringBuilder();
				byte[] b = new byte[1];
				// Reads one byte at a time and stops at a newline, which is dropped, or when read
				// returns anything but 1; a carriage return stays in the text, so a Windows line
				// reads as "again\r".
				while (SerialTests.read(master, b, 1) == 1 && b[0] != '\n')
					sb.Append((char)b[0]);
				return sb.ToString();
			}

			public void write(string s)
			{
				byte[] data = Encoding.ASCII.GetBytes(s);
				SerialTests.write(master, data, data.Length);
			}

			public void Dispose()
			{
				SerialTests.close(master);
				SerialTests.close(slave);
			}
		}

		[Fact]
		public void serialPortTalksToTheDeviceWithItsSettings()
		{
			using (Pty pty = new Pty())
			{
				uint[] seen = null;
				string first = null, second = null, third = null;
				Thread device = new Thread(() =>
				{
					// The device answers only after a full line, so the script's write("hel") and
					// writeLine("lo") must arrive as the single line "hello"; the settings are
					// read here, while the script still holds the port open.
					first = pty.readLine();
					seen = pty.settings();
					pty.write("echo " + first + "\n");
					second = pty.readLine();
					// TrimEnd drops the carriage return added by the windows marker, and this
					// reply ends in CRLF, which the getline event strips, since the log must show
					// "event pushed again" followed by a newline.
					pty.write("pushed " + second.TrimEnd((char)13) + "\r\n");
					// The script ends with write("bye") and writeByte(10), a newline byte, so this
					// read returns "bye" only once those bytes reach the pty.
					third = pty.readLine();
				});
				device.IsBackground = true;
				device.Start();
				string log = BehindLicence.run(
					"declare\n" +
					"ser : PlgSerialPort\n" +
					"global\n" +
					"line : string = \"\"\n" +
					"got : string = \"\"\n" +
					"two : double = 2.0\n" +
					"body\n" +
					"ser.Port = \"" + pty.path + "\"\n" +
					"ser.Baud = 115200\n" +
					"ser.Parity = \"even\"\n" +
					"ser.StopBits = two\n" +
					"ser.Databits = 7\n" +
					"ser.Handshake = \"none\"\n" +
					"ser.open()\n" +
					"ser.setAutoFlush(false)\n" +
					"ser.write(\"hel\")\n" +
					"ser.writeLine(\"lo\")\n" +
					"line = ser.readline()\n" +
					"console.echo(\"answer \" + line)\n" +
					"ser.NewLineMarker = \"windows\"\n" +
					"ser.setevent(getline, online)\n" +
					"ser.writeLine(\"again\")\n" +
					"while(got == \"\")\n system.sleep(20)\nwend\n" +
					"console.echo(\"event \" + got)\n" +
					"ser.write(\"bye\")\n" +
					"ser.writeByte(10)\n" +
					"ser.close()\n" +
					"end\n" +
					"sub(\"online\", l:string)\n" +
					"got = l\n" +
					"return()\n");
				Assert.Contains("answer echo hello", log);
				Assert.Contains("event pushed again\n", log);
				Assert.Equal("again\r", second);
				// buffered bytes go out before a line, and on close
				Assert.True(device.Join(5000));
				Assert.Equal("bye", third);
				// a pty keeps CS8 without parity whatever is set; stop bits and speed do show
				const uint CSTOPB = 0x40, B115200 = 0x1002;
				// StopBits was set to two, so CSTOPB must be set in c_cflag; the speed is compared
				// with the code that cfgetospeed returns for 115200.
				Assert.Equal(CSTOPB, seen[0] & CSTOPB);
				Assert.Equal(B115200, seen[1]);
			}
		}

		[Fact]
		public void simulatorDialogShowsWritesAndSendsData()
		{
			Ui.start();
			Task<string> run = Ui.runScript(
				"declare\n" +
				"sim : PlgSerialPortSim\n" +
				"global\n" +
				"line : string = \"\"\n" +
				"got : string = \"\"\n" +
				"body\n" +
				"sim.open()\n" +
				"sim.writeLine(\"to the device\")\n" +
				"line = sim.readline()\n" +
				"console.echo(\"typed \" + line)\n" +
				"sim.setevent(getline, online)\n" +
				"while(got == \"\")\n system.sleep(20)\nwend\n" +
				"console.echo(\"event \" + got)\n" +
				"end\n" +
				"sub(\"online\", l:string)\n" +
				"got = l\n" +
				"return()\n");
			bridenex.olcus.plugins.serial.DlgSimSerialPort dlg = Ui.find<bridenex.olcus.plugins.serial.DlgSimSerialPort>();
			// The hex column lists each byte of the written text, ending in 0a for the newline
			// that writeLine adds.
			Assert.Equal(new[] { "to the device\n", "74 6f 20 74 68 65 20 64 65 76 69 63 65 0a" }, Ui.incomingRow(dlg, 0));
			Ui.sendFromSimulator(dlg, 1, "typed text");
			// The pause gives the script time to read the typed line and register its getline
			// event before the hex line arrives, which the handler then receives as ABC.
			Thread.Sleep(500);
			Ui.sendFromSimulator(dlg, 0, "414243");
			Ui.screenshot("/tmp/serialsim.png");
			string log = run.Result;
			Assert.Contains("typed typed text", log);
			Assert.Contains("event ABC", log);
		}

		[Fact]
		public void readsWithoutDataOrAfterEventsAndWritesOnAClosedPortAreRefused()
		{
			Ui.start();
			string log = BehindLicence.run(
				"declare\n" +
				"sim : PlgSerialPortSim\n" +
				"global\n" +
				"e1 : string = \"\"\n" +
				"e2 : string = \"\"\n" +
				"body\n" +
				"sim.open()\n" +
				"onexception(h1)\n" +
				"sim.readByteAsync()\n" +
				"label(h1)\n" +
				"e1 = lastexception()\n" +
				"onexception(h2)\n" +
				"sim.setevent(getline, online)\n" +
				"sim.readline()\n" +
				"label(h2)\n" +
				"e2 = lastexception()\n" +
				"console.echo(\"e1=\" + e1)\n" +
				"console.echo(\"e2=\" + e2)\n" +
				"end\n" +
				"sub(\"online\", l:string)\n" +
				"return()\n");
			// A readByteAsync with nothing received throws NoDataAvailable, and once a getline
			// event is set, a blocking readline is refused.
			Assert.Contains("e1=Exception of type 'bridenex.olcus.serialtools.NoDataAvailable' was thrown.", log);
			Assert.Contains("e2=Sorry, asyncronous and event driven data handling cannot be used at the same time", log);

			log = BehindLicence.run(
				"declare\n" +
				"ser : PlgSerialPort\n" +
				"body\n" +
				"ser.writeLine(\"nobody listens\")\n");
			// The port was never opened, so the writeLine on the script's fourth line fails as a
			// critical error.
			Assert.Contains("[critical]:MainExec:4 :", log);
		}
	}
}

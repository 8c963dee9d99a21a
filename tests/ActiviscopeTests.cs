/*
 * Runs the ActiviscopeCom plugin from scripts in two ways. The first test drives a Python device
 * emulator on a pseudo-terminal through BehindLicence.run and checks the echoed log. The third
 * types device replies into the serial simulator's dialog while the script runs on the UI harness
 * and reads results from both the display form and the finished log. The middle test checks the
 * display's averaging buffer directly. The first test and the simulator test each depend on
 * replies arriving before their script's wait loops can end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>
	/// ActiviscopeCom against the device stand-in (stubs/activiscope_device.py on a pty), and
	/// through the serial simulator's dialog.
	/// </summary>
	public class ActiviscopeTests
	{
		[Fact]
		public void queriesCommandsAndEventsAgainstTheDevice()
		{
			// BaseDirectory is the test output folder, and four levels up from it is the
			// repository root that holds stubs.
			string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/activiscope_device.py"));
			// Standard output is redirected so the emulator's first printed line can be read as
			// the port it opened.
			Process device = Process.Start(new ProcessStartInfo("python3", stub) { UseShellExecute = false, RedirectStandardOutput = true });
			try
			{
				// ReadLine blocks until the emulator prints its port, so the script below never
				// starts against a device that is not ready.
				string port = device.StandardOutput.ReadLine();
				// The script waits for two motion events and then reads a reset clock, so it gets
				// 40 seconds instead of the default 20.
				string log = BehindLicence.run(
					"declare\n" +
					"act : ActiviscopeCom\n" +
					"global\n" +
					"s : string = \"\"\n" +
					"n : integer = 0\n" +
					"b : boolean = false\n" +
					"light : integer = 0\n" +
					"temp : integer = 0\n" +
					"motions : integer = 0\n" +
					"samples : integer = 0\n" +
					"events : string = \"\"\n" +
					"body\n" +
					"act.setevent(motion, onmotion)\n" +
					"act.setevent(allmotion, onsample)\n" +
					"act.setevent(light, onlight)\n" +
					"act.setevent(temp, ontemp)\n" +
					"act.setevent(pause, onpause)\n" +
					"act.setevent(delay, ondelay)\n" +
					"act.setevent(filterint, onfilter)\n" +
					"act.Port = \"" + port + "\"\n" +
					"act.open()\n" +
					"s = act.getHardwareVersion()\n" +
					"console.echo(\"version \" + s)\n" +
					"n = act.getTimeStamp()\n" +
					"if(n >= 0) console.echo(\"clock ok\")\n" +
					"s = act.setFilter(\"10100000000000000000000000000001\")\n" +
					"console.echo(\"filter \" + s)\n" +
					"b = act.getFilterStatus(2)\n" +
					"console.echo(\"status2 \" + b)\n" +
					"act.setFilter(1, true)\n" +
					"b = act.getFilterStatus(1)\n" +
					"console.echo(\"status1 \" + b)\n" +
					"n = act.setFilter(0)\n" +
					"console.echo(\"filterint \" + n)\n" +
					"light = act.getLight()\n" +
					"temp = act.getTemperature()\n" +
					"console.echo(\"light \" + light + \" temp \" + temp)\n" +
					"act.pauseSampling()\n" +
					"s = act.getSample()\n" +
					"n = act.getSampleInt()\n" +
					"b = act.getSensorStatus(31)\n" +
					"console.echo(\"sample \" + s + \" \" + n + \" \" + b)\n" +
					"act.resumeSampling()\n" +
					"act.setTemperatureDelay(2500)\n" +
					"act.setLightDelay(700)\n" +
					"while(motions < 2)\n system.sleep(50)\nwend\n" +
					"system.sleep(300)\n" +
					"console.echo(\"events \" + events)\n" +
					"act.systemReset()\n" +
					"n = act.getTimeStamp()\n" +
					"if(n < 1000) console.echo(\"reset ok\")\n" +
					"end\n" +
					"sub(\"onmotion\", nr:integer, state:boolean, ts:integer)\n" +
					"inc(motions)\n" +
					"return()\n" +
					"sub(\"onsample\", smp:string, ts:integer)\n" +
					"inc(samples)\n" +
					"return()\n" +
					"sub(\"onlight\", v:integer, ts:integer)\n" +
					"events = events + \" light\" + v\n" +
					"return()\n" +
					"sub(\"ontemp\", v:integer, ts:integer)\n" +
					"events = events + \" temp\" + v\n" +
					"return()\n" +
					"sub(\"onpause\", active:boolean, ts:integer)\n" +
					"events = events + \" pause\" + active\n" +
					"return()\n" +
					"sub(\"ondelay\", kind:integer, ms:integer, ts:integer)\n" +
					"events = events + \" delay\" + kind + \"=\" + ms\n" +
					"return()\n" +
					"sub(\"onfilter\", f:integer, ts:integer)\n" +
					"events = events + \" filter\" + f\n" +
					"return()\n", 40000);
				Assert.Contains("version DevType1Version 2.3", log);
				Assert.Contains("clock ok", log);
				Assert.Contains("filter 10100000000000000000000000000001", log);
				Assert.Contains("status2 true", log);
				Assert.Contains("status1 true", log);
				Assert.Contains("filterint 0", log);
				Assert.Contains("light 300 temp 215", log);
				// Everything after the first "sample " is split on spaces and newlines: [0] is the
				// getSample bit string, [1] is getSampleInt and [2] is getSensorStatus(31).
				string[] sample = log.Substring(log.IndexOf("sample ") + 7).Split(' ', '\n');
				// The integer must be the bit string read as base 2; for example, a string ending
				// in 101 with all zeros before it must print as 5.
				Assert.Equal(Convert.ToUInt32(sample[0], 2).ToString(), sample[1]);
				// Character 31 is the last of the 32, which the test takes to be the bit for
				// sensor 31.
				Assert.Equal(sample[0][31] == '1' ? "true" : "false", sample[2]);
				Assert.Contains("light300", log);
				Assert.Contains("temp215", log);
				Assert.Contains("pausetrue", log);
				Assert.Contains("pausefalse", log);
				Assert.Contains("delay1=2500", log);
				Assert.Contains("delay2=700", log);
				Assert.Contains("filter0", log);
				Assert.Contains("reset ok", log);
			}
			finally
			{
				// Runs even when an assertion fails, so no emulator process outlives the test.
				device.Kill();
			}
		}

		/// <summary>
		/// Replies typed into the serial simulator: the display shows them, a malformed line raises
		/// the error event, an unanswered query times out, and a driver of another kind is refused.
		/// </summary>
		[Fact]
		public void displayAverageKeepsItsFraction()
		{
			// After two adds to a buffer of four, the expected 1.5 is (1+2)/2. The average
			// therefore divides by the number of values added, not by the capacity, and it keeps
			// the fraction.
			bridenex.olcus.core.plugins.ActiviScope.AVGBuf avg = new bridenex.olcus.core.plugins.ActiviScope.AVGBuf(4);
			avg.add(1);
			avg.add(2);
			Assert.Equal(1.5, avg.getAverage());
		}

		[Fact]
		public void simulatorRepliesDisplayMalformedLinesAndTimeOut()
		{
			// The script must run beside a live message loop, because the simulator dialog and the
			// display are forms that the test reads and clicks.
			Ui.start();
			// The first setComDriver call is given the file plugin and must throw, and h1 catches
			// it. The while loop only ends once both an error event and a motion event have
			// arrived, so the replies typed below are what let the script go on.
			Task<string> run = Ui.runScript(
				"declare\n" +
				"sim : PlgSerialPortSim\n" +
				"act : ActiviscopeCom\n" +
				"global\n" +
				"err : string = \"\"\n" +
				"light : integer = 0\n" +
				"motions : integer = 0\n" +
				"body\n" +
				"onexception(h1)\n" +
				"act.setComDriver(file)\n" +
				"label(h1)\n" +
				"console.echo(\"refused \" + lastexception())\n" +
				"act.setComDriver(sim)\n" +
				"act.setevent(error, onerror)\n" +
				"act.setevent(motion, onmotion)\n" +
				"act.debugDisplay()\n" +
				"sim.open()\n" +
				"light = act.getLight()\n" +
				"console.echo(\"light \" + light)\n" +
				"while(err == \"\" or motions < 1)\n system.sleep(50)\nwend\n" +
				"console.echo(\"error \" + err)\n" +
				"onexception(h2)\n" +
				"act.getTemperature()\n" +
				"label(h2)\n" +
				"console.echo(\"timeout \" + lastexception())\n" +
				"end\n" +
				"sub(\"onerror\", m:string, ts:integer)\n" +
				"err = m\n" +
				"return()\n" +
				"sub(\"onmotion\", nr:integer, state:boolean, ts:integer)\n" +
				"inc(motions)\n" +
				"return()\n");
			// The dialog opens with sim.open(), and Ui.find waits for it.
			bridenex.olcus.plugins.serial.DlgSimSerialPort dlg = Ui.find<bridenex.olcus.plugins.serial.DlgSimSerialPort>();
			// The getLight query is expected as the first row the simulator received.
			Assert.Equal("l0\n", Ui.incomingRow(dlg, 0)[0]);
			// Text typed into row 1 of the dialog is sent to the driver as if the device had sent
			// it.
			Action<string> reply = text => Ui.sendFromSimulator(dlg, 1, text);
			reply("L600000bb8012c");
			reply("R80000100000000001");
			reply("R80000110000000003");
			// Gives the two motion replies time to be handled before the malformed line is sent.
			Thread.Sleep(300);
			reply("Zgarbage");
			bridenex.olcus.core.plugins.ActiviScope.ActiviscopeDisplay display = Ui.find<bridenex.olcus.core.plugins.ActiviScope.ActiviscopeDisplay>();
			// The display form is updated on its own schedule, so the test waits until the light
			// box shows 300 before it asserts.
			Ui.waitFor(() => Ui.call(() => Ui.field<TextBox>(display, "txtLight").Text) == "300");
			Assert.Equal("300", Ui.call(() => Ui.field<TextBox>(display, "txtLight").Text));
			Ui.screenshot("/tmp/activiscope.png");
			// Blocks until the script ends. That cannot happen before getTemperature, which gets
			// no reply here, has timed out.
			string log = run.Result;
			Assert.Contains("refused Please provide only plugins of the type Serial Bus", log);
			Assert.Contains("light 300", log);
			Assert.Contains("error Parsing Exception: Unknown messagetype:'Z'", log);
			Assert.Contains("timeout Timeout waiting for MSGTemperature event.", log);
		}
	}
}

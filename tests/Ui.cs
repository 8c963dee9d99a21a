using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using bridenex.olcus.decoupler;

namespace Olcus.Tests
{
	/// <summary>
	/// A UI thread with a running message loop and the DecouplerManager built on its form, as the
	/// start builds it; the tests drive windows through it.
	/// </summary>
	public static class Ui
	{
		private static Form main = null;
		private static Thread thread = null;

		public static void start()
		{
			lock (typeof(Ui))
			{
				// the refused start's Application.Exit ends the loop: then a new one starts
				if (main != null && thread.IsAlive)
				{
					new DecouplerManager(main);
					return;
				}
				ManualResetEvent ready = new ManualResetEvent(false);
				thread = new Thread(() =>
				{
					main = new Form();
					IntPtr h = main.Handle;
					new DecouplerManager(main);
					ready.Set();
					Application.Run();
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.IsBackground = true;
				thread.Start();
				ready.WaitOne();
			}
		}

		public static T call<T>(Func<T> f)
		{
			return (T)main.Invoke(f);
		}

		public static void call(Action a)
		{
			main.Invoke(a);
		}

		/// <summary>Waits up to ten seconds for a condition.</summary>
		public static void waitFor(Func<bool> done)
		{
			DateTime until = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < until)
				Thread.Sleep(50);
		}

		/// <summary>Waits until a form of type T is open and returns it.</summary>
		public static T find<T>(int timeoutMs = 10000) where T : Form
		{
			DateTime until = DateTime.Now.AddMilliseconds(timeoutMs);
			while (DateTime.Now < until)
			{
				T found = call(() =>
				{
					foreach (Form f in Application.OpenForms)
						if (f is T && f.Visible)
							return (T)f;
					return null;
				});
				if (found != null)
					return found;
				Thread.Sleep(50);
			}
			throw new TimeoutException("no " + typeof(T).Name + " window opened");
		}

		/// <summary>A private field of a window, such as one of its controls.</summary>
		public static T field<T>(object obj, string name)
		{
			return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
		}

		/// <summary>The text and hex columns of a simulator dialog's incoming row, once it is there.</summary>
		public static string[] incomingRow(Form simulator, int row)
		{
			ListView incoming = field<ListView>(simulator, "lvwIncoming");
			waitFor(() => call(() => incoming.Items.Count) > row);
			return call(() => new[] { incoming.Items[row].SubItems[1].Text, incoming.Items[row].SubItems[2].Text });
		}

		/// <summary>Types data into a simulator dialog (format 0 hex, 1 text) and sends it with a "\n".</summary>
		public static void sendFromSimulator(Form simulator, int format, string text)
		{
			call(() =>
			{
				bridenex.olcus.core.DataInput input = field<bridenex.olcus.core.DataInput>(simulator, "dataInput1");
				input.setFormat(format);
				input.setText(text);
				field<ComboBox>(simulator, "cmdNewLine").SelectedItem = @"\n";
				field<Button>(simulator, "cmdSend").PerformClick();
			});
		}

		/// <summary>Runs a script on another thread while the test drives its windows.</summary>
		public static Task<string> runScript(string script)
		{
			return Task.Run(() => BehindLicence.run(script));
		}

		/// <summary>Saves the screen, for a look at a window.</summary>
		public static void screenshot(string file)
		{
			string display = Environment.GetEnvironmentVariable("DISPLAY");
			if (string.IsNullOrEmpty(display) || Environment.GetEnvironmentVariable("OLCUS_SCREENSHOTS") == null)
				return;
			Thread.Sleep(1000);
			System.Diagnostics.Process.Start("import", "-window root " + file).WaitForExit(10000);
		}
	}
}

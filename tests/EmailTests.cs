/*
 * Sends mails from a PlgEmail script to an in-process SMTP receiver on loopback and checks what it
 * got. The receiver's thread serves a fixed number of connections, one session each, and records
 * sender, recipient and data per mail. The second test takes a port that has just been freed, so
 * delivery fails, and expects a critical log entry for the send line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Olcus.Tests
{
	/// <summary>PlgEmail against a small SMTP receiver on loopback.</summary>
	public class EmailTests
	{
		/// <summary>Receives mails on loopback and keeps each one's sender, recipient and data.</summary>
		private class SmtpReceiver
		{
			public readonly List<string[]> mails = new List<string[]>();
			/// <summary>
			/// Port 0 lets the system choose a free port, which is read back after Start.
			/// </summary>
			private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			public int port;

			public SmtpReceiver(int count)
			{
				listener.Start();
				port = ((IPEndPoint)listener.LocalEndpoint).Port;
				Thread t = new Thread(() =>
				{
					try
					{
						// After count connections the thread ends, so count must match the number
						// of mails the script sends.
						for (int i = 0; i < count; i++)
							using (TcpClient c = listener.AcceptTcpClient())
								session(c.GetStream());
					}
					catch (Exception) {}
				});
				t.IsBackground = true;
				t.Start();
			}

			private void session(Stream s)
			{
				StreamReader r = new StreamReader(s);
				StreamWriter w = new StreamWriter(s);
				w.NewLine = "\r\n";
				w.AutoFlush = true;
				w.WriteLine("220 localhost ready");
				string from = null, to = null;
				string line;
				while ((line = r.ReadLine()) != null)
				{
					string cmd = line.ToUpperInvariant();
					if (cmd.StartsWith("EHLO") || cmd.StartsWith("HELO"))
						w.WriteLine("250 localhost");
					else if (cmd.StartsWith("MAIL FROM:"))
					{
						// 10 is the length of "MAIL FROM:", so the angle brackets stay in the
						// stored address, as the assertions expect.
						from = line.Substring(10).Trim();
						w.WriteLine("250 OK");
					}
					else if (cmd.StartsWith("RCPT TO:"))
					{
						// 8 is the length of "RCPT TO:". Only the last recipient of a mail is
						// kept.
						to = line.Substring(8).Trim();
						w.WriteLine("250 OK");
					}
					else if (cmd == "DATA")
					{
						w.WriteLine("354 end with .");
						System.Text.StringBuilder data = new System.Text.StringBuilder();
						// Data lines are collected up to a line holding only a dot, which is not
						// stored. Dot-stuffed lines are kept as sent.
						while ((line = r.ReadLine()) != null && line != ".")
							data.Append(line).Append('\n');
						lock (mails)
							mails.Add(new[] { from, to, data.ToString() });
						w.WriteLine("250 queued");
					}
					else if (cmd == "QUIT")
					{
						w.WriteLine("221 bye");
						return;
					}
					else
						w.WriteLine("250 OK");
				}
			}

			public void stop()
			{
				listener.Stop();
			}
		}

		[Fact]
		public void sendFormsDeliverSenderRecipientSubjectAndBody()
		{
			// Three connections, one for each sendEmail call in the script.
			SmtpReceiver smtp = new SmtpReceiver(3);
			try
			{
				string log = BehindLicence.run(
					"declare\n" +
					"mail : PlgEmail\n" +
					"body\n" +
					"mail.SmtpHost = \"127.0.0.1\"\n" +
					"mail.Port = " + smtp.port + "\n" +
					"mail.sendEmail(\"a@olcus.example\", \"b@olcus.example\", \"first subject\", \"first body\")\n" +
					"mail.setDefaultFromEmail(\"d@olcus.example\")\n" +
					"mail.sendEmail(\"c@olcus.example\", \"second subject\", \"second body\")\n" +
					"mail.sendEmail(\"e@olcus.example\", \"only message\")\n" +
					"console.echo(\"sent\")\n");
				Assert.Contains("sent", log);
				Assert.Equal(3, smtp.mails.Count);
				Assert.Equal("<a@olcus.example>", smtp.mails[0][0]);
				Assert.Equal("<b@olcus.example>", smtp.mails[0][1]);
				Assert.Contains("Subject: first subject", smtp.mails[0][2]);
				Assert.Contains("first body", smtp.mails[0][2]);
				Assert.Equal("<d@olcus.example>", smtp.mails[1][0]);
				Assert.Equal("<c@olcus.example>", smtp.mails[1][1]);
				Assert.Contains("Subject: second subject", smtp.mails[1][2]);
				Assert.Contains("second body", smtp.mails[1][2]);
				Assert.Equal("<e@olcus.example>", smtp.mails[2][1]);
				Assert.Contains("Subject: only message", smtp.mails[2][2]);
				// With one text argument, that text has to appear both as the subject and as a
				// body line after the headers.
				Assert.Contains("\nonly message", smtp.mails[2][2]);
			}
			finally
			{
				smtp.stop();
			}
		}

		[Fact]
		public void refusedDeliveryIsARunTimeError()
		{
			// Binding to port 0 and stopping at once leaves a port with no listener, so connecting
			// to it is refused.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string log = BehindLicence.run(
				"declare\n" +
				"mail : PlgEmail\n" +
				"body\n" +
				"mail.SmtpHost = \"127.0.0.1\"\n" +
				"mail.Port = " + port + "\n" +
				"mail.sendEmail(\"x@olcus.example\", \"subject\", \"body\")\n");
			// 6 is the script's sixth line: declare, mail, body, SmtpHost, Port, then sendEmail.
			Assert.Contains("[critical]:MainExec:6 : ", log);
		}
	}
}

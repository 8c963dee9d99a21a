using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace bridenex.support
{
	/// <summary>
	/// Outputs encrypted log lines to a file on the hard drive and posts them to a collecting server on close.
	/// </summary>	
	public class LogOutPhoneHome : LogOutput
	{
		String fname = "debuglog.dbg";
		String phoneHomeServer = "http://localhost/phone.php";
		String app="generic";
		String client="unknown";
		int localLevel = Logger.INFO;

		public LogOutPhoneHome(String fname)
		{
			this.fname = fname;
		}
		public void setApplication(String app) {
			this.app = app;
		}
		public void setClient(String client) {
			this.client = client;
		}
		public void setServer(String addr ) {
			this.phoneHomeServer = addr;
		}
		public void setLocalLevel(int lvl) {
			localLevel = lvl;			
		}

		public override void output(int lvl, string msg)
		{
			// one writer at a time: executors on other threads log through the same file
			lock(this) {
				StreamWriter sw = null;
				try{
					if (File.Exists(fname)) 
						sw = File.AppendText(fname);
					else 
						sw = File.CreateText(fname);

					if (lvl<localLevel)  {
						sw.WriteLine(Encrypter.get().encrypt(msg));
					}
				}catch(Exception e) {
					throw e;
				}finally {
					// null when the file could not be opened; the original error then goes on
					if (sw != null) {
						sw.Flush();
						sw.Close();
					}
				}
			}
		}

		public void flushFileBuffer() {
			bool success =false;
			StreamReader sr = File.OpenText(fname);
			try{				
				string line;
				int cnt = 1;
				StringBuilder req = new StringBuilder();
				encodeAndAdd(req,"Client",client);
				encodeAndAdd(req,"App",app);

				while ((line = sr.ReadLine()) != null) {					
					encodeAndAdd(req,"l"+cnt,line);
					cnt++;
				}

				if ("devhost.example".Equals(client)) return;
				//post the data
				WebRequest wrq = WebRequest.Create(phoneHomeServer);
				wrq.Timeout = 1000;
				wrq.Method = "POST";
				wrq.ContentType = "application/x-www-form-urlencoded";
				wrq.ContentLength = req.Length;

				StreamWriter body = new System.IO.StreamWriter(wrq.GetRequestStream());
				body.Write(req);
				body.Close();
				HttpWebResponse res = (HttpWebResponse)wrq.GetResponse();
				StreamReader srp = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
				String resp = srp.ReadLine();
				res.Close();

				//check status of the return value
				if (resp.ToLower().StartsWith("aok"))
					success=true;

			}catch(Exception ) {
				//ignore errors, we only phone home
			}finally {
				sr.Close();
			}

			if (success) {
				File.Delete(fname);
			}
		}

		public override void close()
		{
			if (File.Exists(fname))
				flushFileBuffer();			
		}

		private static void encodeAndAdd(StringBuilder sb, String tag, String toAdd) {
			if (sb.Length>0) sb.Append("&");

			StringBuilder tagval = new StringBuilder();
			tagval.Append(tag);tagval.Append("=");
			tagval.Append(HttpUtility.UrlEncode(toAdd));
			sb.Append(tagval.ToString());
		}

		
	}
}

/*
 * Writes log lines to a text file and rolls it over once it passes the size limit: the full file
 * is moved aside, a fresh one is opened under the same name, and the old content is packed into a
 * timestamped archive before the moved copy is deleted.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
namespace bridenex.support {

	/// <summary>
	/// Outputs to a file
	/// </summary>
	public class LogOutToFile : LogOutput {
		StreamWriter sw = null;
		String fname = null;
		private int maxFileSize = 1024*1024; //1M Default

		public LogOutToFile(String fname)
		{
			if (File.Exists(fname)) 
				sw = File.AppendText(fname);
			else 
				sw = File.CreateText(fname);
			
			this.fname = fname;
		}

		public void compressFile(String srcFname, String dstFname) {
			using (ZipOutputStream s = new
				ZipOutputStream(File.Create(dstFname))) {

				s.SetLevel(9); // 0-9, 9 being the highest level of compression					

				byte[] buffer = new byte[4096];
				ZipEntry entry = new ZipEntry(Path.GetFileName(srcFname));
				entry.DateTime = DateTime.Now;
				s.PutNextEntry(entry);

				using (FileStream fs = File.OpenRead(srcFname)) {
					int sourceBytes;
					do {
						sourceBytes = fs.Read(buffer, 0, buffer.Length);
						s.Write(buffer, 0, sourceBytes);
					} while (sourceBytes > 0);
				}	
				s.Finish();
				s.Close();
			}
		}
		public override void output(int lvl, string msg)
		{
			// Needs setParent first; lower numbers are more severe, so a line passes when its
			// level is at or below the logger's.
			if (lvl<=parent.getLogLevel()) {
				sw.WriteLine(msg);
				// Flushed so that the size check below sees every line written.
				sw.Flush();
				FileInfo f=new FileInfo(fname);
				if(f.Length > maxFileSize) {
					sw.Flush();
					sw.Close();
					// Filtering to digits strips the separators from the date and time, leaving
					// the log name followed by digits only.
					String newname =fname+Tools.filter(Logger.getDate()+Logger.getTime(),Tools.nums)+".gz";
					f.MoveTo(fname+".tmp");
					sw = File.CreateText(fname);					
					compressFile(fname+".tmp",newname);
					File.Delete(fname+".tmp");
				}
			}
		}

		public override void close()
		{
			sw.Flush();
			sw.Close();			
		}
	}
}

/*
 * Fans each log call out to every registered output, prefixing the time and level name and
 * inserting a marker line whenever the calendar date changes. One instance can be made global for
 * static access, and after close further messages go straight to the console instead.
 */
using System;
using System.Collections;

namespace bridenex.support
{
	public class Logger
	{		
		public const int DEBUG =5;
		public const int INFO =4;
		public const int WARNING =3;
		public const int ERROR =2;
		public const int CRITICAL =1;

		/// <summary>
		/// Indexed by level number, so CRITICAL (1) to DEBUG (5) map to their names; slot 0 is not
		/// any of the constants.
		/// </summary>
		private static String[] strLogLevels = {"  nein  ","critical","error","warning","info","debug"};
		private ArrayList outputters =null;
		public static Logger globalHook=null;
		/// <summary>
		/// 10 exceeds every defined level, so by default outputs comparing against it pass all
		/// messages.
		/// </summary>
		private int logLevel = 10;
		private String curDay = "";
		private bool closed = false;


		public Logger()
		{
			outputters = new ArrayList();		
		}

		public void makeGlobal() {
			globalHook = this;
		}


		public static Logger get() {
			if (globalHook==null) throw new Exception("No global logging service available.");
			return globalHook;		
		}

		public String getLogLevelName(int lglv) {
			if ((lglv<0) || (lglv>=strLogLevels.Length))
				return "unknown";
			else
				return strLogLevels[lglv];
		}

		public void setLoglevel(int lgLevel) {
			logLevel = lgLevel;
		}
		public int getLogLevel() {
			return logLevel;
		}
		public static String getTime() {
			return String.Format("{0:T}",DateTime.Now);
		}

		public static String getDate() {
			return String.Format("{0:D}",DateTime.Now);
		}

		public void log(int prio, String toLog) {
			if (closed) {
				Console.WriteLine(toLog);
				return;
			}

			if (!curDay.Equals(getDate())) {
				curDay = getDate();
				output(prio,"---- new Day:"+curDay);
			}

			output(prio,getTime()+" ["+getLogLevelName(prio)+"]:"+toLog);
		}

		public void logException(Exception e) {
			log(CRITICAL,e.Message+"\r\n"+e.StackTrace);
		}

		private void output(int lvl, String msg) {
			foreach (LogOutput lo in outputters) lo.output(lvl,msg);
		}

		public void close() {
			closed = true;
			foreach (LogOutput lo in outputters) lo.close();
			
		}

		public void outputToConsole()
		{
			addOutput(new LogOutToConsole());
		}
		public void outputToFile(String fname)
		{
			addOutput(new LogOutToFile(fname));
		}

		/// <summary>
		/// Sets the parent so outputs can read the level when filtering.
		/// </summary>
		public void addOutput(LogOutput put) {
			outputters.Add(put);
			put.setParent(this);
		}
	}
}

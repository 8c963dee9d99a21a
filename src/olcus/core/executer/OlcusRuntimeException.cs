/*
 * Carries the executor name and source line of a failing command, and formats its message as
 * "name:line : message".
 */
using System;

namespace bridenex.olcus.core.executer
{
	public class OlcusRuntimeException : Exception
	{
		public int line=0;
		public string name="";
		public OlcusRuntimeException(string name, int line, string message, Exception orig) : base(name+":"+line+" : "+message, orig)
		{
			this.name=name;
			this.line=line;
		}
	}
}

using System;

namespace bridenex.olcus.core.parser
{
	/// <summary>
	/// Exception carrying the file name and line number where parsing failed.
	/// </summary>
	public class ParsingException : Exception
	{
		public int line = 0;
		public String name = "";

       
		/// <summary>
		/// The message has the form "name:line : message", e.g. "main.osc:12 : Braces '()'
		/// expected.".
		/// </summary>
		public ParsingException(String name, int line, String message, Exception orig):base(name + ":" + line + " : " + message, orig) {
			this.name = name;
			this.line = line;            
            }
		
	}
}

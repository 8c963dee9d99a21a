// Stand-in for the RTF.RTFBuilder library, which no registry serves: only the members that
// RTFHelpGenerator calls. FontStyle and FontSize apply to the next Append only; ToString gives
// a whole RTF document with its font table.
using System.Text;

namespace RTF
{
	public class RTFBuilder
	{
		private StringBuilder body = new StringBuilder();
		private System.Drawing.FontStyle nextStyle = System.Drawing.FontStyle.Regular;
		private int nextSize = 0;

		public RTFBuilder FontStyle(System.Drawing.FontStyle style)
		{
			nextStyle = style;
			return this;
		}

		/// <summary>The size in points.</summary>
		public RTFBuilder FontSize(int size)
		{
			nextSize = size;
			return this;
		}

		public RTFBuilder Append(string text)
		{
			body.Append("{");
			if ((nextStyle & System.Drawing.FontStyle.Bold) != 0)
				body.Append("\\b");
			if ((nextStyle & System.Drawing.FontStyle.Italic) != 0)
				body.Append("\\i");
			if ((nextStyle & System.Drawing.FontStyle.Underline) != 0)
				body.Append("\\ul");
			if (nextSize > 0)
				body.Append("\\fs" + (nextSize * 2));
			body.Append(" ");
			foreach (char c in text)
			{
				if (c == '\\' || c == '{' || c == '}')
					body.Append('\\').Append(c);
				else if (c > 127)
					body.Append("\\u" + (short)c + "?");
				else
					body.Append(c);
			}
			body.Append("}");
			nextStyle = System.Drawing.FontStyle.Regular;
			nextSize = 0;
			return this;
		}

		public RTFBuilder AppendLine()
		{
			body.Append("\\par\r\n");
			return this;
		}

		public RTFBuilder AppendLine(string text)
		{
			return Append(text).AppendLine();
		}

		public override string ToString()
		{
			return "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss Arial;}}\\f0\\fs20\r\n" + body + "}";
		}
	}
}

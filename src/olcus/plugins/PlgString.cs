/*
 * Gives scripts string operations on OString and OInteger values, each returning a new variable
 * and leaving its inputs unchanged. The substring methods check indexes first and throw an
 * Exception with a readable message. left and right reduce to subByLen, len calls length, and the
 * hex helpers format each value with lowercase two-digit "x2". split and arrayToHex link strings
 * to OArray, whose entries are keyed by strings.
 */
using System;
using System.Text;

using bridenex.support;
using bridenex.olcus.core;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins
{
	/// <summary>
	/// Summary description for PlgString.
	/// </summary>
	public class PlgString : Plugin, bridenex.olcus.core.plugins.IPluginInternalMarker
	{
		public PlgString () : base()
		{}

		public override string getVersion ()
		{
			return Maintenance.get().getVersion();
		}
		/// <summary>
		/// end is exclusive: "hello" with start 1 and end 3 gives "el". An end past the string
		/// length is not checked here, so Substring throws ArgumentOutOfRangeException.
		/// </summary>
		public OString sub (OString str, OInteger start, OInteger end)
		{
			string result;

			if (start.get() < 0)
				throw new Exception("Invalid string start index " + start.get() + " no negative index allowed.");
			else if (start.get() > str.get().Length)
				throw new Exception("Invalid string start index " + start.get() + " the index exceeds the lenght of the string");
			else if (end.get() < start.get())
				throw new Exception("Invalid string end index " + end.get() + " the end index may not be smaller than the start index");
			else if (start.get() > str.get().Length)
				throw new Exception("Invalid start index " + start.get() + " the start index may not be bigger than the stringlenght (" + str.get().Length + ")");

			// The OInteger values are cast to int for Substring.
			result = str.get().Substring((int)start.get(), (int)(end.get()-start.get()));

			return new OString(result);
		}
		/// <summary>
		/// Returns the single character at idx, which must be from 0 to Length-1. For "abc", idx 2
		/// gives "c", and any idx on an empty string throws.
		/// </summary>
		public OString index (
			OString			str,
			OInteger		idx)
		{
			string	result;

			if (idx.get() < 0)
				throw new Exception("Invalid string start index " + idx.get() + " no negative index allowed.");
			else if (idx.get() >= str.get().Length)
				throw new Exception("Invalid string start index " + idx.get() + " the index exceeds the lenght of the string");

			result = str.get().Substring(idx.getInt(), 1);

			return new OString(result);
		}

		public OString subByLen (OString str, OInteger start, OInteger len)
		{
			string result;

			if (start.get() < 0)
				throw new Exception("Invalid string start index " + start.get() + " no negative index allowed.");
			else if (start.get() > str.get().Length)
				throw new Exception("Invalid string start index " + start.get() + " the index exceeds the lenght of the string");
			else if (len.get() > str.get().Length - start.get())
				throw new Exception("Invalid lenght parameter, must be smaller than stringlenght. " + len.get() + "<" + (str.get().Length - start.get()));
			else if (start.get() > str.get().Length)
				throw new Exception("Invalid end index " + len.get() + " the end index may not be bigger than the stringlenght");

			result = str.get().Substring((int)start.get(), (int)len.get());

			return new OString(result);
		}

		public OString left (OString str, OInteger len)
		{
			return subByLen(str, new OInteger(0), len);
		}
		public OString right (OString str, OInteger len)
		{
			// The start is counted back from the end: "hello" with len 2 starts at 3 and gives
			// "lo". A len greater than the length makes start negative, and the first check in
			// subByLen throws.
			return subByLen(str, new OInteger(str.get().Length-len.get()), len);
		}

		public OInteger indexOf (OString str, OString pattern)
		{
			// Returns -1 when pattern is absent and 0 when pattern is empty. The string overload
			// of IndexOf compares using the current culture.
			int i = str.get().IndexOf(pattern.get());

			return new OInteger(i);
		}

		public OInteger length (OString str)
		{
			return new OInteger(str.get().Length);
		}
		public OInteger len (OString str)
		{
			return length(str);
		}

		public OString intToHex (OInteger num)
		{
			// "x2" pads to at least two lowercase digits: 10 gives "0a" and 300 gives "12c".
			return new OString(num.get().ToString("x2"));
		}
		public OString arrayToHex (OArray arr)
		{
			// Calls the overload with no separator, so the hex pairs are joined directly.
			return arrayToHex(arr, new OString(""));
		}
		public OString arrayToHex (
			OArray		arr,
			OString		seperator)
		{
			StringBuilder	result = new StringBuilder();
			// Entries are visited in the order of the sorted keys, not the order they were added.
			string[]		keys = Tools.getSortedStringTable(arr.get().Keys);

			foreach (string key in keys)
			{
				int		val = 0;

				try
				{
					OString	helper = new OString();
					// Each value is first converted to text through OString.set and then parsed as
					// int. A failure is reported again with the offending value and its key.
					helper.set(arr.get(key));
					val = int.Parse(helper.get());
				}
				catch (Exception)
				{
					throw new Exception("Error interpreting value '" + arr.get(key) + "' at index '" + key + "' as integer value.");
				}

				// The separator goes only between entries: values 1 and 255 with ":" give "01:ff".
				// An empty array gives an empty string.
				if (result.Length > 0)
					result.Append(seperator.get());

				result.Append(val.ToString("x2"));
			}

			return new OString(result.ToString());

		}

		public OArray split(OString toSplit, OString seperator)
		{
			OArray arr = new OArray();
			int i=0;
			// Every character of seperator is a separate delimiter, and empty fields are kept. For
			// example, "a,;b" split on ",;" gives "a", "" and "b".
			foreach(string s in toSplit.get().Split(seperator.get().ToCharArray()))
			{
				// Keys are the running indexes "0", "1", "2" and so on, as strings.
				arr.addToArray(i+"", new OString(s));
				i++;
			}
			return arr;
		}
	}
}

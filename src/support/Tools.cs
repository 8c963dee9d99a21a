using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

namespace bridenex.support
{
	public class Tools
	{
		public static String lettersLower="abcdefghijklmnopqrstuvwxyz";
		public static String lettersUpper="ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		public static String nums = "0123456789";
		public static String hexchars = "abcdefABCDEF0123456789";
		private const String hexstr = "0123456789ABCDEF";

		public static int indexWithQuotes(String toSearch, int startIndex, char toFind) {
			return indexWithQuotes(toSearch,startIndex,""+toFind);
		}

		/// <summary>
		/// Return the index of the next occurence of string toFind, but
		/// quoted strings and parenthesed strings are protected.
		/// 
		/// everything before startIndex is ignored, even if it contains the
		/// substring "toFind"
		/// </summary>
		/// <param name="toSearch"></param>
		/// <param name="startIndex"></param>
		/// <param name="toFind"></param>
		/// <returns></returns>
		public static int indexWithQuotes(String toSearch, int startIndex, String toFind) {
			
			int parencnt =0;
			bool inquote = false;
			int cnt = -1;
			
			if (startIndex>-1) {
				for (int i= startIndex; (i<toSearch.Length) && (cnt==-1); i++) {
					if (!inquote && (parencnt==0))
						if (!((i+toFind.Length)>toSearch.Length))
							if (toSearch.Substring(i,toFind.Length).Equals(toFind))
								cnt=i;
					if (parencnt==0)
						//quote toggle
						if (toSearch[i]=='"')
							inquote = !inquote;
					if (!inquote) {
						//paren++
						if (toSearch[i]=='(') { 
							if (!"(".Equals(toFind)) parencnt++;
						}
						//paren--
						if (toSearch[i]==')') if (parencnt>0) parencnt--;
					}
					
					//check if we have an escape character
					if (toSearch[i]=='\\') {
						//inc i because we also have to skip the next character
						i++;
					}
				} //endfor
			}
			return cnt;
		}

		/// <summary>
		/// Searches for an Isolated String.. still uses quotes and paren scanning, but the
		/// character found is not part of another String for example index("hello","ll") will not 
		/// find anything because it is contained in an otherstring, but index("hello llllll","ll")
		/// will find the first "ll" (depending on startindex of course :-)
		/// </summary>
		/// <param name="toSearch"></param>
		/// <param name="startIndex"></param>
		/// <param name="toFind"></param>
		/// <returns></returns>
		public static int indexWithQuotesIsolated(String toSearch, int startIndex, String toFind) {
			
			int parencnt =0;
			bool inquote = false;
			bool skipchar = false;
			int cnt = -1;
			
			if (startIndex>-1) {
				for (int i= startIndex; (i<toSearch.Length) && (cnt==-1); i++) {
					if (!skipchar) {
						if (parencnt==0)
							//quote toggle
							if (toSearch[i]=='"')
								inquote = !inquote;
						if (!inquote) {
							//paren++
							if ((!toFind.Equals("("))) {
								if (toSearch[i]=='(') { parencnt++; skipchar=true;}
								//paren--
								if (toSearch[i]==')') if (parencnt>0) {parencnt--;skipchar=true;}
							}
						}
					}

					//check if we have an escape character
					if (toSearch[i]=='\\') {
						//inc i because we also have to skip the next character
						skipchar=true;
						i++;
					}

					if (!inquote && !skipchar && (parencnt==0))
						if (!((i+toFind.Length)>toSearch.Length))
							if (toSearch.Substring(i,toFind.Length).Equals(toFind))
								if (isIsolated(toSearch,i,toFind))
									cnt=i;
																	
					skipchar=false;
				} //endfor
			}
			return cnt;
		}

		public static bool isIsolated(String toSearch, int idx, String toFind) {			
			String chars = lettersLower + lettersUpper;
			bool ok = true;
			if (idx>0) 
				if (checkContainsOnly(toSearch.Substring(idx-1,1),chars))
					ok=false;
			if ((idx+toFind.Length)<toSearch.Length) { 
				if (checkContainsOnly(toSearch.Substring((idx+toFind.Length),1),chars))
					ok = false;
			}
			return ok;
		}
		
		public static String typesToString(Type[] types) {
			StringBuilder sb = new StringBuilder();
			foreach (Type t in types) {
				if (sb.Length>0) sb.Append(" ");
				sb.Append(t.Name);
			}
			return sb.ToString();
		}
		public static String typesToString(List<Type> types) {
			return typesToString(types.ToArray());
		}

		public static String typesToString(ArrayList types) {
			return typesToString(ClsTools.typeArrayListToArray(types));
		}

		/// <summary>
		/// cuts a list of strings using the given character seperator found in "toCut" but
		/// takes quotes and parenthesis into account.
		/// </summary>
		/// <param name="toCut"></param>
		/// <param name="seperator"></param>
		/// <returns></returns>
		public static ArrayList tokenizeWithQuotes(String toCut, char  seperator) {
			ArrayList ret = new ArrayList();
			int startidx = 0;
			int idx = 0;
			while (!(idx==-1)) {
				idx = indexWithQuotes(toCut,startidx,seperator);
				if (!(idx == -1)) {
					ret.Add(toCut.Substring(startidx,(idx-startidx)));
					startidx=idx+1;
				}
			}
			
			if (toCut.Length>startidx) {
				ret.Add(toCut.Substring(startidx,(toCut.Length-startidx)));
			}
			return ret;
		}

		public static String capital(String tocap) {
			String s = tocap.ToLower();
			return s.Substring(0,1).ToUpper()+s.Substring(1,s.Length-1);
		}
		public static String[] splitWithQuotes(String toSplit, char splitAt) {
			int idx = indexWithQuotes(toSplit,0,splitAt);
			if (idx==-1) throw new Exception("Split not possible if splitting mark cannot be found.");
			String[]s = new String[2];
			s[0]= toSplit.Substring(0,idx).Trim();
			s[1]= toSplit.Substring(idx+1,(toSplit.Length-idx -1)).Trim();
			return s;
		}

		public static String[] splitAtPos(String toSplit, int idx,String splitAt) {
			String[]s = new String[2];
			s[0]= toSplit.Substring(0,idx).Trim();
			s[1]= toSplit.Substring(idx+splitAt.Length,(toSplit.Length-idx-splitAt.Length)).Trim();
			return s;
		}

		public static bool checkContainsOnly(String toCheck, String toContain) {
			bool contained=true;
			for (int i=0; (i<toCheck.Length) && contained; i++) {
				if (toContain.IndexOf(toCheck[i])==-1) contained = false;
			}
			return contained;
		}
		public static bool checkContainsNoneOf(String toCheck, String toContain) {
			bool contained=true;
			for (int i=0; (i<toCheck.Length) && contained; i++) {
				if (!(toContain.IndexOf(toCheck[i])==-1)) contained = false;
			}
			return contained;
		}

		public static bool isAlphaNum(String toCheck) {
			return checkContainsOnly(toCheck,lettersUpper+lettersLower+nums);
		}

		public static bool isAlpha(String toCheck) {
			return checkContainsOnly(toCheck,lettersUpper+lettersLower);
		}

		public static String arrayListToString(ArrayList lst) {
			return arrayListToString(lst," ");
		}
		public static String arrayListToString(ArrayList lst, String sep) {
			StringBuilder sb = new StringBuilder();
			bool inc = true;
			foreach(object o in lst) {
				if (!inc) sb.Append(sep);
				inc = false;
				sb.Append(o.ToString());
			}
			return sb.ToString();
		}

		public static String quote(String toQuote) {
			if (toQuote.StartsWith("\"") && toQuote.EndsWith("\"")) return toQuote;
			return "\""+toQuote+"\"";
		}
		
		public static String unquote(String toUnQuote) {
			if (toUnQuote.StartsWith("\"") && toUnQuote.EndsWith("\"")) 
				return toUnQuote.Substring(1,toUnQuote.Length-2);
			return toUnQuote;
		}
		
		public static String filter(String toFilter, String filterChars) {
			StringBuilder sb = new StringBuilder();
			for (int i =0; i<toFilter.Length; i++) {
				if (!(filterChars.IndexOf(toFilter[i])==-1)) sb.Append(toFilter[i]);
			}
			return sb.ToString();			
		}

		public static ArrayList arrayToArrayList(object[] arr) {
			ArrayList al = new ArrayList();
			foreach (object o in arr) al.Add(o);
			return al;
		}
		

		public static String extractParams(String line) {					
			int idx1 =indexWithQuotes(line,1,'(');
			int idx2 =indexWithQuotes(line,idx1+1,')');							
			if ((idx1==-1) || (idx2==-1)) throw new Exception("Braces '()' expected.");
			return line.Substring(idx1+1,(idx2-idx1)-1);
		}

		public static String hashKeysToString(Hashtable ht) {
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (String s in ht.Keys) {
				if (!first) sb.Append(",");
				first  =false;
				sb.Append(s);
			}
			return sb.ToString();
		}

		public static String hashValuesToString(Hashtable ht) {
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (String s in ht.Values) {
				if (!first) sb.Append(",");
				first  =false;
				sb.Append(s);
			}
			return sb.ToString();
		}
		
		public static String hashToString(Hashtable ht) {
			StringBuilder sb = new StringBuilder();
			foreach (String s in ht.Keys) {
				if (sb.Length>0) sb.Append(",");
				sb.Append(s);
				sb.Append("=");
				sb.Append(ht[s]);
			}
			return sb.ToString();
		}

		public static String getApplicationFolder() {
			return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		}

		
		/// <summary>
		/// Sorts a Collection as a string Array. Sort is done as "twocharsInt" if all key values are numbers otherwise as
		/// "twocharalphanum".. so: 3,11,2 is same as 02,03,11 .. but 3,11,2,"02" = "02",3,11  because numbers sort first, "02"
		/// is treated as string and sorted so!
		/// </summary>
		/// <param name="coll"></param>
		/// <returns></returns>
		public static String[] getSortedStringTable(ICollection coll) {
			String[] sorted = new String[coll.Count];

			int i = 0;
			bool allints = true;
			foreach (String s in coll) {
				sorted[i]=s;
				i++;
				try { int.Parse(s); }catch(Exception){ allints = false;}	
			}						
			//now sort them
			bool changes=true;
			while (changes) {
				changes = false;
				for (i = 0; i<sorted.Length-1; i++) {
					bool ch=false;
					if (allints) {
						int x = int.Parse(sorted[i]);
						int y = int.Parse(sorted[i+1]);
						if (x>y) ch =true;
					}else {						
						if  (String.Compare(sorted[i],sorted[i+1])>0) ch =true;						
					}
					if (ch) {
						changes =true;
						String tmp = sorted[i];
						sorted[i]=sorted[i+1];
						sorted[i+1]=tmp;
					}
				}
			}
			
			return sorted;
		}

		public static String byteArrayToString(byte[] data) {
			return Encoding.ASCII.GetString(data);
		}

		public static byte[] stringToByteArray(String data) {
			return Encoding.ASCII.GetBytes(data);
		}

		private static byte getHex(char chr) {
			return (byte)hexstr.IndexOf(chr);
		}

		public static byte[] hexStringToByte(String hexString) {
			char[] data;
			if ((hexString.Length % 2) !=0) 
				data = ("0"+hexString).ToUpper().ToCharArray();
			else
				data = hexString.ToUpper().ToCharArray();

			//in data we have a even char array
			int len = data.Length / 2;
			byte[] ret = new byte[len];
			for (int i=0; i<len; i++) {
				int pos = i*2;
				byte nib1 = getHex(data[pos]);
				byte nib2 = getHex(data[pos+1]);
				ret[i] = (byte) (nib2+(nib1 <<4));
			}
			return ret;
		}

		public static String byteArrayToHexString(byte[] data) {
			return byteArrayToHexString(data,"");
		}
		/// <summary>
		/// Convert an byte Array to a String hex representation.. 0x00 = 00 0xff = ff etc
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static String byteArrayToHexString(byte[] data, String seperator) {
			StringBuilder sb = new StringBuilder(data.Length*2);			
			foreach (byte b in data) {
				if (sb.Length>0) sb.Append(seperator);
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		public static String checkCompletePath(String path) {
			if (File.Exists(path)) {
				return Path.GetFullPath(path);
			}else if (File.Exists(AppDomain.CurrentDomain.BaseDirectory+path)) {
				return AppDomain.CurrentDomain.BaseDirectory+path;
			} else return path;
		}

		public static bool checkDragAndDropDataSource(DragEventArgs e, Type preferedDataType) {
			object o = e.Data.GetData(preferedDataType.FullName);
			if (null==o) return false;
			return preferedDataType.Equals(o.GetType());
		}

		public static object extractFromDragAndDropDataSource(DragEventArgs e, Type dataType) {
			return e.Data.GetData(dataType.FullName);
		}		
	}
}

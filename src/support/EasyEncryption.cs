using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace bridenex.support
{
	public class EasyEncryption
	{


		TripleDES myDes = null;

		/// <summary>
		/// Create an Instance of easy::encryption class
		/// </summary>
		public EasyEncryption() {
			myDes = new TripleDESCryptoServiceProvider();
			// Encoding.Unicode uses two bytes per char, so these 12 chars give a 24-byte Triple
			// DES key.
			myDes.Key = Encoding.Unicode.GetBytes("KEY-PLACEHLD");
			byte[] b = new byte[]{0,0,0,0,0,0,0,0};

			// Key and IV are fixed, so any instance decrypts what another instance encrypted, and
			// equal input always gives equal output.
			myDes.IV=b;
		}

		/// <summary>
		/// Encrypt a string to a Base64 (to remove binary Data)
		/// </summary>
		/// <param name="toEnc"></param>
		/// <returns></returns>
		public String encrypt(String toEnc) {
			// Unicode gives 2 bytes per char. "ab" is 4 bytes and is padded to one 8-byte block,
			// giving 12 Base64 characters.
			byte[] dat = Encoding.Unicode.GetBytes(toEnc);
			ICryptoTransform ct=myDes.CreateEncryptor();
			
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms,ct,CryptoStreamMode.Write);
			
			cs.Write(dat,0,dat.Length);
			// This writes the final padded block. ms would be missing it if ToArray ran first.
			cs.FlushFinalBlock();
			
			byte[] encdat = ms.ToArray();
			cs.Close();
			return Convert.ToBase64String(encdat);
		}

		/// <summary>
		/// Decrypt a string from a base64 (to get rid of binary data)
		/// </summary>
		/// <param name="toEnc"></param>
		/// <returns></returns>
		public String decrypt(String toEnc) {			
			// Input that is not valid Base64 throws FormatException here, and bad ciphertext
			// throws when the final block is flushed.
			byte[] dat = Convert.FromBase64String(toEnc);					


			ICryptoTransform ct=myDes.CreateDecryptor();			
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms,ct,CryptoStreamMode.Write);
			cs.Write(dat,0,dat.Length);
			cs.FlushFinalBlock();
			
			byte[] encdat = ms.ToArray();
			cs.Close();
			return Encoding.Unicode.GetString(encdat);
		}
	}
}

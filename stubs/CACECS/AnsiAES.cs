// Stand-in for CACECS (COM AES component AnsiAES/AnsiAESClass): Enc(text, key, bits) encrypts for real with AES
// (System.Security.Cryptography): text as ANSI bytes (GB2312), key = the key string's GB2312 bytes cut or zero-padded to
// bits/8 bytes, CBC mode with a zero IV, PKCS7 padding; the result is upper-case hex text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CACECS
{
	public interface AnsiAES
	{
		object Enc(string text, string key, int bits);
	}

	public class AnsiAESClass : AnsiAES
	{
		public object Enc(string text, string key, int bits)
		{
			Encoding ansi = Encoding.GetEncoding("gb2312");
			byte[] keyBytes = new byte[bits / 8];
			byte[] k = ansi.GetBytes(key);
			Array.Copy(k, keyBytes, Math.Min(k.Length, keyBytes.Length));
			byte[] data = ansi.GetBytes(text);
			using (Aes aes = Aes.Create())
			{
				aes.KeySize = bits;
				aes.Key = keyBytes;
				aes.IV = new byte[16];
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				using (ICryptoTransform enc = aes.CreateEncryptor())
				{
					byte[] result = enc.TransformFinalBlock(data, 0, data.Length);
					StringBuilder sb = new StringBuilder(result.Length * 2);
					foreach (byte b in result)
						sb.Append(b.ToString("X2"));
					return sb.ToString();
				}
			}
		}
	}
}

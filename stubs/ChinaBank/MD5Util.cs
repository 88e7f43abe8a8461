// Stand-in for cn.com.chinabank.CBSecurity (ChinaBank payment SDK MD5Util): getMD5 = upper-case hex MD5 of the text's
// GB2312 bytes; verifyMD5 compares it with the signature the bank sent, ignoring case. The payment service is not rebuilt.
using System;
using System.Security.Cryptography;
using System.Text;

namespace cn.com.chinabank.CBSecurity
{
	public static class MD5Util
	{
		public static string getMD5(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(text));
				StringBuilder sb = new StringBuilder(32);
				foreach (byte b in hash)
					sb.Append(b.ToString("X2"));
				return sb.ToString();
			}
		}

		public static bool verifyMD5(string md5String, string v_md5str)
		{
			if (v_md5str == null)
				return false;
			return string.Equals(getMD5(md5String), v_md5str.Trim(), StringComparison.OrdinalIgnoreCase);
		}
	}
}

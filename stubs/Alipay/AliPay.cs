// Stand-in for Gateway.AliPay (Alipay sample-SDK class): CreatUrl builds the signed gateway URL — the non-empty parameters
// sorted by name, joined as name=value&..., signed as lower-case hex MD5(query + key) over GB2312 bytes (the same way
// Alipay_Return/notify_url check a sign), then url + "?" + query (values URL-encoded) + "&sign=...&sign_type=...".
// Nothing here answers for the gateway.
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Gateway
{
	public class AliPay
	{
		// 参数依次为：网关地址, service, partner, sign_type（调用方传 "MD5"）, out_trade_no, subject, body, quantity, price,
		// show_url, seller_email, 安全校验码 key, return_url, notify_url
		public string CreatUrl(string url, string service, string partner, string sign_type, string out_trade_no,
			string subject, string body, string quantity, string price, string show_url, string seller_email,
			string key, string return_url, string notify_url)
		{
			Encoding gb = Encoding.GetEncoding("gb2312");
			SortedList para = new SortedList(StringComparer.Ordinal);
			para["service"] = service;
			para["partner"] = partner;
			para["out_trade_no"] = out_trade_no;
			para["subject"] = subject;
			para["body"] = body;
			para["quantity"] = quantity;
			para["price"] = price;
			para["show_url"] = show_url;
			para["seller_email"] = seller_email;
			para["return_url"] = return_url;
			para["notify_url"] = notify_url;

			StringBuilder sign = new StringBuilder();
			StringBuilder query = new StringBuilder();
			foreach (DictionaryEntry p in para)
			{
				string value = p.Value == null ? "" : p.Value.ToString();
				if (value == "")
					continue;
				if (sign.Length > 0)
				{
					sign.Append("&");
					query.Append("&");
				}
				sign.Append(p.Key + "=" + value);
				query.Append(p.Key + "=" + HttpUtility.UrlEncode(value, gb));
			}

			string md5str;
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(gb.GetBytes(sign.ToString() + key));
				StringBuilder sb = new StringBuilder(32);
				foreach (byte b in hash)
					sb.Append(b.ToString("x2"));
				md5str = sb.ToString();
			}

			if (string.IsNullOrEmpty(sign_type))
				sign_type = "MD5";
			string prefix = url.EndsWith("?") ? url : url + "?";
			return prefix + query.ToString() + "&sign=" + md5str + "&sign_type=" + sign_type;
		}
	}
}

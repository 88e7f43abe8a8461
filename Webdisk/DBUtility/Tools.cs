/*
 * Collects shared helpers for the web pages. There are character filters that strip path and SQL
 * punctuation from user input, HTML encoding and a small [url]/[img]/[flash] markup converter, and
 * script alerts. It also offers MD5 hashing, DES encryption keyed from the cookiekey setting, mail
 * sending, error output, and conversion of a DataTable or DataSet to JSON. Several members use
 * HttpContext.Current, so they must run inside a request. SqlFilter, SqlFilter1 and ReportError
 * end the response themselves, and Encrypt and Decrypt keep their results in the application
 * Cache, shared by every user.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Net;
using System.Net.Mail;

namespace Webdisk.DBUtility
{
    public class Tools
    {

        public Tools()
        {
        }

        /// <summary>
        /// Static, so one value is shared by every request in the application.
        /// </summary>
        public static string isLength;
        public static string FileStart;

        /// <summary>
        /// Strips quote, path, wildcard and separator characters from a login name, then decides
        /// whether dots may stay.
        /// </summary>
        public static string FilterStrLogin(string inputString)
        {
            //过滤非法字符
            string ResultStr = inputString.Trim();
            //检查
            ResultStr = ResultStr.Replace("'", "");
            ResultStr = ResultStr.Replace("=", "");
            ResultStr = ResultStr.Replace("/", "");
            ResultStr = ResultStr.Replace("\\", "");
            ResultStr = ResultStr.Replace("*", "");
            ResultStr = ResultStr.Replace("?", "");
            ResultStr = ResultStr.Replace(":", "");
            ResultStr = ResultStr.Replace("<", "");
            ResultStr = ResultStr.Replace(">", "");
            ResultStr = ResultStr.Replace("|", "");
            ResultStr = ResultStr.Replace("\"", "");
            // The " or " removal is case-sensitive and needs the surrounding spaces.
            ResultStr = ResultStr.Replace(" or ", "");
            ResultStr = ResultStr.Replace(",", "");

            if (!Regex.IsMatch(ResultStr, @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*"))
            {
                ResultStr = ResultStr.Replace(".", "");
            }
            else
            {
                if (ResultStr.EndsWith("asp") || ResultStr.EndsWith("aspx"))
                {
                    ResultStr = ResultStr.Replace(".", "");
                }
            }

            return ResultStr;
        }

        /// <summary>
        /// For directory names: removes dots and both kinds of slash, so no path step can remain,
        /// plus the percent-encoded forms of dot, slash and space.
        /// </summary>
        public static string FilterStrDir(string inputString)
        {
            //过滤非法字符
            return inputString.Replace("'", "").Replace("/", "").Replace("\\", "").Replace(".", "").Replace("*", "").Replace("?", "").Replace(":", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace("\"", "").Replace("%2E", "").Replace("%2F", "").Replace("%2e", "").Replace("%2f", "").Replace("%20", "").Replace("`", "");
        }

        /// <summary>
        /// Unzip variant: keeps slashes, backslashes and double quotes so that folder paths inside
        /// an archive survive, while still removing dots.
        /// </summary>
        public static string FilterStrDirUnzip(string inputString)
        {
            return inputString.Replace("'", "").Replace(".", "").Replace("*", "").Replace("?", "").Replace(":", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace("%2E", "").Replace("%2F", "").Replace("%2e", "").Replace("%2f", "").Replace("%20", "").Replace("`", "");
        }

        /// <summary>
        /// For file names: keeps dots so extensions survive, but removes slashes.
        /// </summary>
        public static string FilterStrFile(string inputString)
        {
            //过滤非法字符
            return inputString.Replace("'", "").Replace("/", "").Replace("\\", "").Replace("*", "").Replace("?", "").Replace(":", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace("\"", "").Replace("%2E", "").Replace("%2F", "").Replace("%2e", "").Replace("%2f", "").Replace("%20", "").Replace("`", "");
        }

        /// <summary>
        /// Keeps both dots and slashes, so an archive entry's relative path and extension pass
        /// through.
        /// </summary>
        public static string FilterStrFileUnzip(string inputString)
        {
            return inputString.Replace("'", "").Replace("*", "").Replace("?", "").Replace(":", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace("%2E", "").Replace("%2F", "").Replace("%2e", "").Replace("%2f", "").Replace("%20", "").Replace("`", "");
        }

        /// <summary>
        /// &amp; is replaced first so the entities added afterwards are not escaped again. Carriage
        /// returns become &lt;br&gt;, while line feeds stay.
        /// </summary>
        public static string ConvertStr(string inputString)
        {
            //把字符串转换为HTML代码
            return inputString.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;").Replace(" ", "&nbsp;").Replace("  ", "&nbsp;&nbsp;").Replace("\t", "&nbsp;&nbsp;").Replace("\r", "<br>");
        }

        /// <summary>
        /// Same encoding, but both newline characters become spaces, giving a single line of text.
        /// </summary>
        public static string ConvertStr1(string inputString)
        {
            //把字符串转换为HTML代码
            return inputString.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;").Replace(" ", "&nbsp;").Replace("  ", "&nbsp;&nbsp;").Replace("\t", "&nbsp;&nbsp;").Replace("\n", "&nbsp;").Replace("\r", "&nbsp;");
        }

        /// <summary>
        /// Encodes the text, then drops [url] and [img] tags while keeping their contents. It
        /// reduces [flash=w,h]x[/flash] to x (x is the only group, so $1 is x) and finally removes
        /// any bare [flash] tags.
        /// </summary>
        public static string OutputText(string inputString)
        {
            //把字符串转换为HTML代码
            return Regex.Replace(ConvertStr(inputString).Replace("[url]", "").Replace("[/url]", "").Replace("[img]", "").Replace("[/img]", ""), @"\[flash=\d+,\d+](?<x>[^\]]*)\[/flash]", "$1", RegexOptions.IgnoreCase).Replace("[flash]", "").Replace("[/flash]", "");
        }

        /// <summary>
        /// Turns the entities and &lt;br&gt; back into characters. &amp;amp; is decoded first, so
        /// text encoded twice is decoded twice: &amp;amp;lt; ends as &lt;.
        /// </summary>
        public static string ConvertStrTo(string inputString)
        {
            //把HTML代码转换为普通字符串
            return inputString.Replace("&amp;", "&").Replace("&quot;", "\"").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&nbsp;", " ").Replace("&nbsp;&nbsp;", "\t").Replace("<br>", "\r");
        }

        //[url]、[img]、[flash] 只转 http、https、ftp、mailto 地址和本站的相对路径
        public static string ToUrl(string inputString)
        {
            return Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(inputString, @"\[url](?<x>(?=\s*(?:(?:https?|ftp)://|mailto:|[^:&\]]*[/?#\]]))[^\]]*)\[/url]", "<a href=\"$1\" target=\"_blank\">$1</a>", RegexOptions.IgnoreCase), @"\[flash=(?<width>\d+),(?<height>\d+)](?<x>(?=\s*(?:(?:https?|ftp)://|mailto:|[^:&\]]*[/?#\]]))[^\]]*)\[/flash]", "<embed src=\"$3\" width=\"${width}\" height=\"${height}\"></embed>", RegexOptions.IgnoreCase), @"\[flash](?<x>(?=\s*(?:(?:https?|ftp)://|mailto:|[^:&\]]*[/?#\]]))[^\]]*)\[/flash]", "<embed src=\"$1\"></embed>", RegexOptions.IgnoreCase), @"\[img](?<x>(?=\s*(?:(?:https?|ftp)://|mailto:|[^:&\]]*[/?#\]]))[^\]]*)\[/img]", "<a href=\"$1\" target=\"_blank\"><img src=\"$1\" onload=\"javascript:if(this.width>screen.width-220)this.width=screen.width-220\" border=1></a>", RegexOptions.IgnoreCase);
        }




        //弹出信息框
        public static void info(string name, int type, string url = "")
        {
            HttpContext context = HttpContext.Current;
            // Type 0 shows the alert then goes back, 1 closes the window, and 2 goes to url; any
            // other value writes nothing. JavaScriptStringEncode makes the text fit inside the
            // single-quoted script strings.
            switch (type)
            {
                case 0:
                    context.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(name) + "');history.back();</script>");
                    break;
                case 1:
                    context.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(name) + "');window.close();</script>");
                    break;
                case 2:
                    context.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(name) + "');window.location='" + HttpUtility.JavaScriptStringEncode(url) + "'</script>");
                    break;
                default: ;
                    break;
            }
        }

        //MD5消息摘要算法**********************
        //不可逆转的加密算法, 用于密码存储
        public static string MD5(string str, string type)
        {
            // Type "0" gives the 32-character hash and any other type the 16-character one; null
            // or empty input gives "" without hashing.
            if ((str != "") && (str != null))
            {
                if (type == "0")
                {
                    return MD532(str);
                }
                else
                {
                    return MD516(str);
                }
            }
            else
            {
                return ("");
            }
        }

        //32位 MD5 加密方法
        public static string MD5320(string str)
        {
            if ((str != "") && (str != null))
            {
                // Hashes the UTF-8 bytes and writes each byte as lowercase hex.
                MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
                byte[] bs = Encoding.UTF8.GetBytes(str);
                byte[] hs = x.ComputeHash(bs);
                string mymd5 = "";
                foreach (byte b in hs)
                {
                    mymd5 += b.ToString("x");
                }
                return (mymd5);
            }
            else
            {
                return ("");
            }
        }

        /// <summary>
        /// MD5 加密 32位
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MD532(string str)
        {
            if ((str != "") && (str != null))
            {
                // Returns the MD5 of the text as 32 uppercase hex characters.
                return (System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5"));
            }
            else
            {
                return ("");
            }
        }
        /// <summary>
        /// MD5 加密 16位
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MD516(string str)
        {
            if ((str != "") && (str != null))
            {
                // Lowercases the 32-character hash and keeps characters 8 to 23, its middle 16, so
                // the case differs from MD532's output.
                return (System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower().Substring(8, 16));
            }
            else
            {
                return ("");
            }
        }

        //将华丽的垃圾转变为洁净！
        public static string SqlFilter(string Contents)
        {
            if (Contents != null)
            {
                // Any occurrence of the listed words or characters (case-insensitive) makes the
                // replaced text differ from the input. The request then gets an error message, and
                // Response.End stops it by throwing ThreadAbortException, so the return is never
                // reached. Text with no match is returned unchanged, and null is returned as null.
                if (System.Text.RegularExpressions.Regex.Replace(Contents, @"exec |insert |select |delete |'|=|update |chr\(|master\(|mid\(|truncate\(|char\(|declare\(| or | and |;and | backup | nchar |drop table |delete from |net user | net localgroup |xp_cmdshell|;|<script|</script", "", RegexOptions.IgnoreCase) != Contents)
                {
                    HttpContext.Current.Response.Write("非法参数！");
                    HttpContext.Current.Response.End();
                }
            }
            return Contents;
        }

        //将部分垃圾转变为洁净！
        public static string SqlFilter1(string Contents)
        {
            if (Contents != null)
            {
                // Unlike SqlFilter, this first removes the listed items (including < and > but not
                // =), then checks again. Text such as sel'ect x turns into select x once the quote
                // is gone, which the second pass catches before ending the request.
                Contents = System.Text.RegularExpressions.Regex.Replace(Contents, @"exec |insert |select |delete |'|update |chr\(|master\(|mid\(|truncate\(|char\(|declare\(| or | and |;and | backup | nchar |drop table |delete from |net user | net localgroup |xp_cmdshell|;|<|>", "", RegexOptions.IgnoreCase);
                if (System.Text.RegularExpressions.Regex.Replace(Contents, @"exec |insert |select |delete |'|update |chr\(|master\(|mid\(|truncate\(|char\(|declare\(| or | and |;and | backup | nchar |drop table |delete from |net user | net localgroup |xp_cmdshell|;|<|>", "", RegexOptions.IgnoreCase) != Contents)
                {
                    HttpContext.Current.Response.Write("非法参数！");
                    HttpContext.Current.Response.End();
                }
            }
            return Contents;
        }

        //Cookie、链接与令牌的 DES 密钥，取自 Web.config 的 cookiekey
        public static string Key { get { return System.Configuration.ConfigurationSettings.AppSettings["cookiekey"]; } }

        //密码加密函数，DES
        public static string Encrypt(string pToEncrypt, string sKey)
        {
            // Results are cached under "Encrypt" + text + key in the application Cache, so each
            // text-and-key pair is encrypted once and the value is shared by all users.
            if (HttpContext.Current.Cache["Encrypt" + pToEncrypt + sKey] == null || HttpContext.Current.Cache["Encrypt" + pToEncrypt + sKey].ToString() == "")
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // The text is read in the server's default ANSI code page; Decrypt decodes with
                // the same one.
                byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);
                // DES needs an 8-byte key, so the setting must be 8 ASCII characters or setting
                // Key throws. The same bytes serve as IV, so equal text always gives equal output.
                des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
                des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block; with the default PKCS7 padding, 5
                // bytes of input give 8 bytes and 8 give 16.
                cs.FlushFinalBlock();
                StringBuilder ret = new StringBuilder();
                foreach (byte b in ms.ToArray())
                {
                    // Two uppercase hex digits per byte, so 8 bytes become 16 characters.
                    ret.AppendFormat("{0:X2}", b);
                }
                HttpContext.Current.Cache["Encrypt" + pToEncrypt + sKey] = ret.ToString();
            }
            return HttpContext.Current.Cache["Encrypt" + pToEncrypt + sKey].ToString();
        }

        //解密密码，DES
        public static string Decrypt(string pToDecrypt, string sKey)
        {
            try
            {
                if (HttpContext.Current.Cache["Decrypt" + pToDecrypt + sKey] == null || HttpContext.Current.Cache["Decrypt" + pToDecrypt + sKey].ToString() == "")
                {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    // Each pair of hex digits becomes one byte; an odd final character is ignored.
                    byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
                    for (int x = 0; x < pToDecrypt.Length / 2; x++)
                    {
                        int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                        inputByteArray[x] = (byte)i;
                    }
                    des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
                    des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    // Cached under "Decrypt" + cipher text + key, mirroring Encrypt.
                    HttpContext.Current.Cache["Decrypt" + pToDecrypt + sKey] = System.Text.Encoding.Default.GetString(ms.ToArray());
                }
                return HttpContext.Current.Cache["Decrypt" + pToDecrypt + sKey].ToString();
            }
            catch
            {
                // Any failure, from bad hex to a wrong key or padding, returns the input
                // unchanged, so callers get text back either way.
                return pToDecrypt;
            }
        }
        //发送邮件区
        public static bool SendMail(string fromuser, string touser, string subject, string content, string server, string markname, string markpass)
        {
            // The MailAddress constructors run outside the try, so a malformed address throws
            // instead of returning false.
            MailAddress from = new MailAddress(fromuser);
            MailAddress to = new MailAddress(touser);
            MailMessage mMailMessage = new MailMessage(from, to);
            mMailMessage.Subject = subject;
            mMailMessage.Body = content;
            mMailMessage.IsBodyHtml = true;
            SmtpClient sc = new SmtpClient(server);
            sc.UseDefaultCredentials = false;
            sc.Credentials = new NetworkCredential(markname, markpass);
            sc.DeliveryMethod = SmtpDeliveryMethod.Network;
            try
            {
                // Any send failure is reported only as false.
                sc.Send(mMailMessage);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Writes problem in red, then the suggestion and the technical detail when they are not
        /// empty, each closed by a rule, and ends the response. The suggestion is printed before
        /// tech.
        /// </summary>
        public static void ReportError(string problem, string tech, string suggestion)
        {
            HttpContext context = HttpContext.Current;
            string reMsg = "<font color=red>" + problem + "</font><hr>";
            if (suggestion != "")
                reMsg += XmlLanguage.GetStr("DBUtility/Advice") + suggestion + "<hr>";
            if (tech != "")
                reMsg += XmlLanguage.GetStr("DBUtility/detail") + tech + "<hr>";
            context.Response.Write(reMsg);
            context.Response.End();


        }

        /// <summary>
        /// Instance method, so it needs a Tools object. Each dotted part is weighted by a power of
        /// 256: parts 1, 2, 3, 4 give 16777216 + 131072 + 768 + 4 = 16909060. long keeps the result
        /// from overflowing int when the first part is 128 or more. Fewer than four parts throws
        /// IndexOutOfRangeException.
        /// </summary>
        public long IpToNumber(string ip)
        {
            string[] arriP = null;
            arriP = ip.Split('.');
            return (
                (long.Parse(arriP[0]) * 256 * 256 * 256) +
                (long.Parse(arriP[1]) * 256 * 256) +
                (long.Parse(arriP[2]) * 256) +
                long.Parse(arriP[3]));
        }
        /// <summary>
        /// DataTable转为Json，移植请添加引用System.Text
        /// </summary>
        public static string DataTableToJson(DataTable ds)
        {
            string jsonString = string.Empty;
            try
            {
                if (ds.Rows.Count == 0) //DataTable中没有行时拋出异常 
                {
                    throw new Exception("DataSet中Tables为0");
                }
                jsonString = "[";
                for (int j = 0; j < ds.Rows.Count; j++)
                {
                    jsonString += "{";
                    for (int k = 0; k < ds.Columns.Count; k++)
                    {
                        // Every value is written as a JSON string, so a row with id 5 and an empty
                        // name gives {"id":"5","name":""}, and DBNull becomes "". Column names are
                        // written as they are.
                        jsonString += "\"" + ds.Columns[k].ColumnName + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(ds.Rows[j][k].ToString()) + "\"";
                        if (k != ds.Columns.Count - 1)
                        {
                            jsonString += ",";
                        }
                    }
                    jsonString += "}";
                    if (j != ds.Rows.Count - 1)
                    {
                        jsonString += ",";
                    }
                }
                jsonString += "]";
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception carrying only the message.
                throw new Exception(ex.Message);
            }
            return jsonString;
        }
        /// <summary>
        /// Puts the rows of all tables into one flat JSON array, with every value as a string.
        /// </summary>
        public static string DataSetToJson(DataSet ds) //DataSet转换为Json
        {
            string jsonString = string.Empty;
            try
            {
                if (ds.Tables.Count == 0) //DataSet中Tables为0，也会拋出异常 
                {
                    throw new Exception("DataSet中Tables为0");
                }
                jsonString = "[";
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    // A comma is added only when something is already written and this table has
                    // rows, so tables of 2, 0 and 1 rows give three objects with no empty gaps.
                    if (jsonString != "[" && ds.Tables[i].Rows.Count > 0)
                    {
                        jsonString += ",";
                    }
                    for (int j = 0; j < ds.Tables[i].Rows.Count; j++)
                    {
                        jsonString += "{";
                        for (int k = 0; k < ds.Tables[i].Columns.Count; k++)
                        {
                            jsonString += "\"" + ds.Tables[i].Columns[k].ColumnName + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(ds.Tables[i].Rows[j][k].ToString()) + "\"";
                            if (k != ds.Tables[i].Columns.Count - 1)
                            {
                                jsonString += ",";
                            }
                        }
                        jsonString += "}";
                        if (j != ds.Tables[i].Rows.Count - 1)
                        {
                            jsonString += ",";
                        }
                    }
                }
                jsonString += "]";
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return jsonString;
        }
    }
}

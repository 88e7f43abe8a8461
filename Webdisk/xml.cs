/*
 * Provides shared web helpers: localized text lookup from a static DataSet, the encoding declared
 * at the top of web.config, a per-user style read through the ASP.NET cache, client IP checks
 * against configured allow lists, folder-chain creation, and the login sequence. Login trims and
 * filters the credentials, may check a validation code, authenticates, then turns away locked,
 * unapproved or expired accounts. It may send the user on to a team host, and otherwise sets the
 * session, cookies and storage folder before reloading the parent window. Error paths redirect
 * with text from GetStr, so lang must be loaded before any of them run.
 */
using System;
using System.IO;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Webdisk.Model;
using Scripting;
namespace Webdisk
{
	/// <summary>
	/// xml 的摘要说明。
	/// </summary>
	public class xml
	{
		/// <summary>
		/// One table per section, and GetStr reads only row 0 of it; nothing in this class fills
		/// it.
		/// </summary>
		public static DataSet lang;
		public xml()
		{
		}

		/// <summary>
		/// 根据配置文件取得语言菜单文件
		/// </summary>
		/// <param name="path">需要获取路径aspx/xxxx</param>
		/// <returns>语言</returns>
		public static string GetStr(string path)
		{
			// Splits at the first slash: "DAL/IP" reads column "IP" of table "DAL"; a path with no
			// slash makes IndexOf return -1 and Substring throws ArgumentOutOfRangeException.
			return lang.Tables[path.Substring(0, path.IndexOf("/"))].Rows[0][path.Substring(path.IndexOf("/")+1,path.Length-(path.IndexOf("/")+1))].ToString();
		}

		/// <summary>
		/// 读取xml文件的编码
		/// </summary>
		/// <returns>代码</returns>
		public static string GetCode()
		{
			// Returned unchanged when no line of web.config carries a matching declaration.
			string code = "utf-8";
			StreamReader reader;
			if((reader = new StreamReader(System.Web.HttpContext.Current.Server.MapPath("~/") + "web.config"))!=null)
			{
				// Reads line by line until Peek reports end of stream or the first declaration
				// matches.
				while(reader.Peek()>0)
				{
					string line = reader.ReadLine();
					// Needs at least one space between the version value and encoding, and
					// captures the encoding value, e.g. <?xml version="1.0" encoding="utf-16"?>
					// yields utf-16.
					Regex reg = new Regex(@"<\?xml[ ]{1,}version[ ]{0,}=[ ]{0,}"".{1,}""[ ]{1,}encoding[ ]{0,}=[ ]{0,}""(.{1,})""[ ]{0,}\?>");
					Match mth = reg.Match(line);
					if(mth.Success)
					{
						code = mth.Groups[1].Value;
						break;
					}
				}
				reader.Close();
			}
			return code;
		}
		/// <summary>
		/// 根据配置文件取得界面文件
		/// </summary>
		/// <returns>界面路径</returns>
		public static string GetStyle()
		{
			// Identity is taken from the session first, then the username cookie, then the
			// myusername cookie; it stays empty when none exist.
			string user = "";
			//如果session存在，user=session，用户已登陆
			if(System.Web.HttpContext.Current.Session["username"] != null)
			{
				user=System.Web.HttpContext.Current.Session["username"].ToString();
			}
			else
			{
				if(System.Web.HttpContext.Current.Request.Cookies["username"] != null)
				{
					user = System.Web.HttpContext.Current.Request.Cookies["username"].Value.ToString();
				}
				else
				{
					if (System.Web.HttpContext.Current.Request.Cookies["myusername"] != null)
					{
						user = System.Web.HttpContext.Current.Request.Cookies["myusername"].Value.ToString();
					}
				}
			}
			// The key is "style" plus the user, so every anonymous visitor shares the key "style"
			// and the default from GetUserStyleMr; User is queried only when the key is missing.
			if(System.Web.HttpContext.Current.Cache["style" + user] == null)
			{
				User userinfo = new User();
				if (user != "")
				{
					System.Web.HttpContext.Current.Cache["style" + user] = userinfo.GetUserStyle(user);
				}
				else
				{
					System.Web.HttpContext.Current.Cache["style" + user] = userinfo.GetUserStyleMr();
				}
			} 
			return System.Web.HttpContext.Current.Cache["style" + user].ToString();
		}
		/// <summary>
		/// 是否在受信任IP中
		/// </summary>
		public static void CheckIP(string ip)
		{
			// An empty allowip turns the check off entirely.
			if(Config.allowip!="")
			{
				// Splitting on both \r and \n leaves empty entries between CRLF pairs; without a
				// star they are compared exactly and never equal a real address.
				string[] allowedIps=Config.allowip.Split("\n\r".ToCharArray());
				for(int i=0;i<allowedIps.Length;i++)
				{
					if(allowedIps[i].IndexOf("*")>-1)//如果是*客户端IP
					{
						// The character before the star is dropped too, so "192.168.*" becomes
						// "192.168" and only the first two octets of the client address are
						// compared.
						allowedIps[i]=allowedIps[i].Substring(0,allowedIps[i].IndexOf("*")-1);
						string[] ipDest=allowedIps[i].Split('.');
						string[] ipSrc=ip.Split('.');
						bool canLogin=true;
						for(int j=0;j<ipDest.Length;j++)
						{
							if(ipDest[j]!=ipSrc[j])
							{
								canLogin=false;
								break;
							}
						}
						if(canLogin)
						{
							return;
						}
					}
					else
					{//否则，严格匹配,如果配置的ip里存在这个ip，通过
						if(allowedIps[i]==ip)
						{
							return;
						}
					}
				}
				// No entry matched: the session is abandoned and the request is transferred to the
				// error page.
				HttpContext.Current.Session.Abandon();
				HttpContext.Current.Server.Transfer("message_err.aspx?info="+GetStr("DAL/IP"),true);
			}
		}

		/// <summary>
		/// 是否在受信任IP中
		/// </summary>
		public bool CheckIPreg(string ip)
		{
			// Same matching as CheckIP but returns a result and skips empty entries, so an empty
			// allowregip yields false instead of allowing everyone.
			string[] allowedIps=Config.allowregip.Split("\n\r".ToCharArray());
			for(int i=0;i<allowedIps.Length;i++)
			{
				if(allowedIps[i]=="")
				{
					continue;
				}
				if(allowedIps[i].IndexOf("*")>-1)//如果是*客户端IP
				{
					allowedIps[i]=allowedIps[i].Substring(0,allowedIps[i].IndexOf("*")-1);
					string[] ipDest=allowedIps[i].Split('.');
					string[] ipSrc=ip.Split('.');
					bool canLogin=true;
					for(int j=0;j<ipDest.Length;j++)
					{
						if(ipDest[j]!=ipSrc[j])
						{
							canLogin=false;
							break;
						}
					}
					if(canLogin)
					{
						return true;
					}
				}
				else
				{//否则，严格匹配,如果配置的ip里存在这个ip，通过
					if(allowedIps[i]==ip)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 创建目录
		/// </summary>
		/// <param name="str">目录名称</param>
		/// <returns>执行情况</returns>
		public bool CreatePath(string str)
		{
			// Example: "D:/files/a" becomes "D:\files\a\" after the replacements below.
			str=str.Replace("/","\\");//'/' 分隔的路径(Linux)也逐级建目录
			if(!str.EndsWith("\\"))
			{
				str=str+"\\";
			}
			str=str.Replace("\\\\","\\");
			try{
				FileSystemObjectClass fso;
				fso = new FileSystemObjectClass();
				string temp=str;
				// Starts from the first segment ("D:\") and appends one segment per pass, creating
				// "D:\files\" then "D:\files\a\" when missing, until the path equals the whole
				// string.
				string path=temp.Substring(0, temp.IndexOf("\\") + 1);
				temp = temp.Remove(0, temp.IndexOf("\\") + 1);
				while (path!=str)
				{
					path += temp.Substring(0, temp.IndexOf("\\") + 1);
					if (!Directory.Exists(path))
					{
						fso.CreateFolder(path);
					}	
					temp = temp.Remove(0, temp.IndexOf("\\") + 1);
				}
				fso=null;
				return true;
			}
			catch{
				return false;
			}
		}

		/// <summary>
		///  登陆
		/// </summary>
		/// <param name="type">类型1控制台2客户端</param>
		/// <param name="usernamestr">用户名</param>
		/// <param name="passstr">密码</param>
		/// <param name="save">保存</param>
		/// <param name="code">验证码</param>
		public void logincheck(int type,string usernamestr,string passstr,string save,string code)
		{
			HttpContext http = HttpContext.Current;
			User userinfo = new User();
			// A username the filter would change, including one with outer spaces, is rejected
			// rather than altered.
			if(Tools.FilterStrLogin(usernamestr.Trim())!=usernamestr)
			{
				http.Response.Redirect("~/message_err.aspx?info="+GetStr("DAL/illegalcharacter"),true);
				return;
			}
			usernamestr=Tools.FilterStrLogin(usernamestr.Trim());
			passstr=Tools.FilterStrLogin(passstr.Trim());
			//----------------检查用户验证码
			if(Config.ValidateCode=="1")
			{
				if(type==2)
				{
					if(http.Request.Cookies["CheckCode"]==null)
					{
						http.Response.Redirect("~/message_err.aspx?info="+GetStr("admin/cookies"),true);
						return;
					}
					string strValidateCode;
					if(http.Request["ValidateCode"]!=null && Tools.SqlFilter(http.Request["ValidateCode"])!="")
					{
						strValidateCode=Tools.SqlFilter(http.Request["ValidateCode"]);
					}
					else
					{
						strValidateCode=code;
					}
					if(!ValidateCode.IsShown(Tools.SqlFilter(strValidateCode)))
					{
						ClearLogin();
						http.Response.Redirect("~/message_err.aspx?info="+GetStr("admin/Incorrect"),true);
						return;
					}
				}
			}
			if(userinfo.Login(usernamestr,passstr) || userinfo.LoginOther(usernamestr,passstr))
			{
				//----------------检查锁定、审核与到期
				Model.reg userinfos = userinfo.GetUserInfo(usernamestr);
				// Redirect with true ends the request by throwing ThreadAbortException, so the End
				// call and later steps do not run.
				if(userinfos.Lock=="1")
				{
					ClearLogin();
					http.Response.Redirect("~/message_err.aspx?info="+GetStr("DAL/Usernamelocked"),true);
					http.Response.End();
				}
				if(userinfos.Mark=="0")
				{
					ClearLogin();
					http.Response.Redirect("~/message_err.aspx?info="+GetStr("DAL/notbeenapproved"),true);
					http.Response.End();
				}
				if(userinfos.Enddate.ToString().Length!=0)
				{
					if(userinfos.Enddate<DateTime.Now)
					{
						// An end date of 1900-01-01 or 0001-01-01 is not treated as expired.
						if(Convert.ToDateTime(userinfos.Enddate).ToString("yyyy-MM-dd")!="1900-01-01" && Convert.ToDateTime(userinfos.Enddate).ToString("yyyy-MM-dd")!="0001-01-01")
						{
							ClearLogin();
							http.Response.Redirect("~/message_info.aspx?info="+GetStr("DAL/expired")+"&url=pay.aspx",true);
							http.Response.End();
						}
					}
				}
				//----------------分团转向
				Team teamcon=new Team();
				Model.team tm=teamcon.GetTeamInfo(userinfos.Team);
				// When the team has its own host and it differs from the current authority, the
				// login continues there with the credentials in the query string.
				if(tm!=null && tm.TeamURL!="")
				{
					if(tm.TeamURL!= http.Request.Url.Authority)
					{
						http.Response.Redirect("http://"+tm.TeamURL+"/index.aspx?username="+usernamestr+"&password="+passstr,true);
					}
				}
				http.Session["username"]=userinfos.Name;
				//记住密码
				if(type==2)
				{
					// save is a day count read as Int16; "0" leaves both cookies without an
					// expiry.
					if(save!="0")
					{
						http.Response.Cookies["username"].Expires=System.DateTime.Now.AddDays(Convert.ToInt16(save));
						http.Response.Cookies["password"].Expires=System.DateTime.Now.AddDays(Convert.ToInt16(save));
					}
				}
				//----------------检查保存目录，如果没有则创建
				try 
				{
					Scripting.FileSystemObjectClass FileController = new FileSystemObjectClass();
					Model.team pathinfo = userinfo.GetUserPathInfo(usernamestr);
					// Team-path users get the folder from Other.GetPath; others get Userpath
					// created before their own subfolder, since CreateFolder does not create
					// parents.
					if(pathinfo!=null && pathinfo.TeamPath!="")
					{
						if(!FileController.FolderExists(Other.GetPath(usernamestr)))
						{
							FileController.CreateFolder(Other.GetPath(usernamestr));
						}
					}
					else
					{
						if(!FileController.FolderExists(http.Server.MapPath(Config.Userpath)))
						{
							FileController.CreateFolder(http.Server.MapPath(Config.Userpath));
						}
						if(!FileController.FolderExists(http.Server.MapPath(Config.Userpath+usernamestr)))
						{
							FileController.CreateFolder(http.Server.MapPath(Config.Userpath+usernamestr));
						}
					}
					FileController=null;
				}
				catch 
				{
					ClearLogin();
					http.Response.Redirect("~/message_err.aspx?info="+GetStr("DAL/Fail"),true);
					return;
				}
				// The username is URL-encoded and the password is stored encrypted with Tools.Key.
				http.Response.Cookies["username"].Value=http.Server.UrlEncode(usernamestr);
				http.Response.Cookies["password"].Value=Tools.Encrypt(passstr,Tools.Key);
				//登陆成功后页面转向
				http.Response.Write("<script>window.parent.location='webfile.aspx'</script>");
			}
			//登陆不成功
			else
			{
				// Any other type fails silently with no redirect.
				if(type==1 || type==2)
				{
					ClearLogin();
					http.Response.Redirect("~/message_err.aspx?info="+GetStr("DAL/Incorrectusernameorpassword"),true);
				}
			}
		}

		/// <summary>
		/// Expires both cookies by dating them ten days back and clears session values while
		/// keeping the session itself, unlike the Abandon in CheckIP.
		/// </summary>
		private void ClearLogin()
		{
			HttpContext.Current.Response.Cookies["username"].Expires=System.DateTime.Now.AddDays(-10);
			HttpContext.Current.Response.Cookies["password"].Expires=System.DateTime.Now.AddDays(-10);
			HttpContext.Current.Session.Clear();
		}

	}
}

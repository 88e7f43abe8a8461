/*
 * Two upload steps. Page_Load builds an encrypted parameter string for the client-side uploader.
 * It needs Session path and maxsize and picks the default or team FTP settings by the user's team.
 * It then encrypts a pipe-joined string of host, port, user, password, target folder, size limit,
 * a mode flag and a type list into para. The AjaxPro method pro runs after an upload arrives. It
 * resolves the user and rejects paths containing ".." or another user's folder without add
 * permission. It then records the file through FileOpr or inserts an AllPath row for a folder,
 * recomputes the owner's used space in megabytes and clears cached listings for that path.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.Model;
using Webdisk.DBUtility;
using AjaxPro;
using System.IO;
using CACECS;


namespace Webdisk
{
	public class ftpupload : System.Web.UI.Page
	{
		#region "代码生成器自动生成的代码"
		protected System.Web.UI.WebControls.Label txtpath;
		protected System.Web.UI.HtmlControls.HtmlInputHidden path;
		public string para;
		public string outstr;
		#endregion

		protected void Page_Load(object sender, System.EventArgs e)
		{

			// 注册Ajax
			AjaxPro.Utility.RegisterTypeForAjax(typeof(ftpupload));
			
			Ftp ftp = new Ftp() ;
			// 获取页面传来的cookie值
			Webdisk.DAL.User.GetLoginInfo();
			Webdisk.DAL.User user = new Webdisk.DAL.User() ;
			string username = Session["username"].ToString();
			// With no outcook cookie the login info is loaded again, and an empty session user is
			// sent to index.aspx.
			if(Request.Cookies["outcook"] == null || Request.Cookies["outcook"].Value == "")
			{
				Webdisk.DAL.User.GetLoginInfo();
				if(Session["username"] == null || Session["username"].ToString() == "")
				{
					Response.Redirect("index.aspx");
					Response.End();
				}
			}		
			// outstr stays null when no out value is given.
			if (Request.QueryString["out"]!=null)
				outstr="?out="+Request.QueryString["out"];
			if (Session["path"]!=null && Session["maxsize"]!=null)
			{
				txtpath.Text=Session["path"].ToString();
			}
			else
			{
				// Server.Transfer stops this page, so the rest of Page_Load can rely on both
				// session values.
				Server.Transfer("message_err.aspx?info=上传参数错误！",true);
				Response.End();
			}
			string Srck = "1" ;
			string Str = "" ;
			// Srck and Str travel together in the encrypted string: "0" with Config.NoType when
			// Uploadmode is "1", otherwise "1" with Config.AllowType.
			if(Webdisk.DAL.Config.Uploadmode == "1")
			{
				Srck = "0" ;
				Str = Webdisk.DAL.Config.NoType;
			}
			else
			{
				Str = Webdisk.DAL.Config.AllowType;
			}
			
			// 加密
			Object enStr;
			AnsiAES AES = new AnsiAESClass();

			
			
			DataRow dr = user.GetUserShow(username);
			// A user without a team gets the default settings, otherwise the team's; the stored
			// config needs at least four backtick fields for the split indexes below.
			if( dr["team"].ToString() == "")
			{
				string str = ftp.GetConfig();
				string[] split = str.Split('`');

				// Example plaintext for user "u1" and session path "/docs":
				// "h|21|u|p|/u1/docs|100|1|list", with 100 as maxsize.
				enStr = AES.Enc(split[0] + "|" + split[1] + "|" + split[2] + "|" + split[3] + "|/" + username + txtpath.Text  + "|" + Session["maxsize"].ToString() + "|" + Srck + "|" + Str , "YOUR_AES_KEY",128);
			}
			else 
			{
				string str = ftp.GetConfigTeam(dr["team"].ToString());
				string[] split = str.Split('`');

				enStr = AES.Enc(split[0] + "|" + split[1] + "|" + split[2] + "|" + split[3] + "|/" + username + txtpath.Text  + "|" + Session["maxsize"].ToString() + "|" + Srck + "|" + Str , "YOUR_AES_KEY",128);
			}
			para = enStr.ToString() ;
			path.Value = txtpath.Text;
		}
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public void pro(string str,string path)
		{
			// 与js中的字符个数对应 斜杠在js中被自动过滤，这不行认，只好到服务器进行处理！
			str = str.Replace(@"\",@"\\") ;
			Webdisk.DAL.User user = new Webdisk.DAL.User();
			
			string username="";
			// Without the outcook cookie the name comes from the session; otherwise it is the
			// URL-decoded myusername cookie.
			if (HttpContext.Current.Request.Cookies["outcook"]==null || HttpContext.Current.Request.Cookies["outcook"].Value=="")
			{
				Webdisk.DAL.User.GetLoginInfo();
				username = HttpContext.Current.Session["username"].ToString();
			}
			else
				username = HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.Cookies["myusername"].Value);

			// 加载路径信息
			if(str != "" && path!="")
			{
				// The trailing slash makes path + str a child path, for example "/docs" + "a.txt"
				// gives "/docs/a.txt".
				if( !path.EndsWith("/") )
					path += "/";
				
				string fName = "" ;
				bool isFile = false;
				str = str.Substring(str.LastIndexOf("\\")+1);
				// 只登记自己的目录或允许他人上传的目录里的内容（同 upload.aspx 的检查）
				string owner = path.StartsWith("/") ? username : path.Substring(0, path.IndexOf("/"));
				string my = HttpContext.Current.Session["username"] == null ? owner : HttpContext.Current.Session["username"].ToString();
				// For "u2/docs/" the permission check is given "/docs/"; a failed check returns
				// without recording anything.
				if (Array.IndexOf((path + str).Split('/', '\\'), "..") != -1 || (owner != Convert.ToString(HttpContext.Current.Session["username"]) && !new AllPath().GetAdd(my, path.Substring(path.IndexOf("/")), owner)))
					return;
				// 是文件夹
				if(Directory.Exists(Webdisk.DAL.Other.GetPath(username + path + str )))
					fName = Path.GetFileName(str.TrimEnd('/')) ;
				// 是文件
				else
				{
					fName = Path.GetFileName(str) ;
					isFile=true;
				}
				FileOpr fo=new FileOpr();
				if(path.StartsWith("/"))  //开始的目录 /test
				{
					
					if(isFile)
					{
						//判断ftp上传的文件是否是文件
						//完整路径
						string fullPath ;
						fullPath  = "";
						fullPath  =Webdisk.DAL.Other.GetPath(username+path+fName);
						// 防止干扰
						fullPath = fullPath.Replace(@"/",@"\").Trim();

						FileInfo fi= new FileInfo(fullPath);
						fo.AddFile(username,path,fName,fi.Length,"","",false);
					}
					else
					{
						// The folder row is inserted only when FileOpr reports it absent, so a
						// repeated call adds no duplicate.
						if(fo.IsExistDir1(username,path+fName)==false)
							user.ExeSql("insert into AllPath (UserName,Postion,DirName,LastTime,Root,Kind,isdel) values ('" + username.Replace("'","''") + "','" + path.Replace("'","''") + "','" + (fName ?? "").Replace("'","''") + "'," + 
								SQLHelperSQL.odate(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) +	",'1',0,'')");
						fo.readpath(username,path);
					}
					//修改使用的容量
					{
						// Used space is the whole user directory, divided twice by 1024 with
						// integer division: 5,500,000 bytes gives 5371 and then 5 MB.
						long Lengths= IOTools.CountLength(Webdisk.DAL.Other.GetPath(username));
						Webdisk.Model.reg regModel=new Webdisk.Model.reg();
						regModel.Name=username;
						regModel.Spacetotal=Convert.ToInt32(Lengths/1024/1024);
						user.UpdateSize(regModel);
					}
				}
				else
				{
					// For "u2/docs/", PEnd is 2, shareOwner is "u2" and linkPath below is
					// "/docs/".
					int PEnd=path.IndexOf("/");
					string shareOwner=path.Substring(0,PEnd);  //共享目录的个人名字
					
					if(isFile)
					{
						//判断ftp上传的文件是否是文件
						string fullPath ;
						fullPath = "";
						// Shared paths already start with the owner's name, so no username is
						// prepended, unlike the own-space branch.
						fullPath = Webdisk.DAL.Other.GetPath(path + fName.Remove(0,fName.LastIndexOf("\\")+1)) ;
						fullPath = fullPath.Replace(@"/",@"\").Trim() ;
						string linkPath = path.Substring(path.IndexOf("/",0));

						FileInfo fi = new FileInfo(fullPath) ;
						
						// The session user name is passed as the fifth AddFile argument when there
						// is one; otherwise it is an empty string.
						if(System.Web.HttpContext.Current.Session["username"] != null)
							fo.AddFile(shareOwner,linkPath,fName,fi.Length,System.Web.HttpContext.Current.Session["username"].ToString(),"",false);
                        else
							fo.AddFile(shareOwner,linkPath,fName,fi.Length,"","",false);
					}
					else
					{
						if(fo.IsExistDir1(shareOwner,path+fName)==false)
							user.ExeSql("insert into AllPath (UserName,Postion,DirName,LastTime,Root,Kind,isdel) values ('" + shareOwner.Replace("'","''") + "','" + path.Replace("'","''") + "','" + (fName ?? "").Replace("'","''") + "'," 
								+ SQLHelperSQL.odate(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) +	",'1',0,'')");
						fo.readpath(shareOwner,path);
					}
					//修改使用的容量
					{
						// Space is recounted for the sharing owner, not for the uploader.
						long Lengths= IOTools.CountLength(Webdisk.DAL.Other.GetPath(shareOwner));
						Webdisk.Model.reg regModel=new Webdisk.Model.reg();
						regModel.Name=shareOwner;
						regModel.Spacetotal=Convert.ToInt32(Lengths/1024/1024);
						user.UpdateSize(regModel);
					}
				}
				//清除相关的缓存
				string RemCachePath="";
				if (path.StartsWith("/")==false)
					RemCachePath=path;
				else
					RemCachePath=username+path;
				// Each listing variant for the folder is removed so the next view rebuilds it.
				if(HttpContext.Current.Cache[RemCachePath]!=null)
					HttpContext.Current.Cache.Remove(RemCachePath);
				if(HttpContext.Current.Cache[RemCachePath+"tu"]!=null)
					HttpContext.Current.Cache.Remove(RemCachePath+"tu");  //无大小图片
				if(HttpContext.Current.Cache["m_"+RemCachePath]!=null)
					HttpContext.Current.Cache.Remove("m_"+RemCachePath);
				if(HttpContext.Current.Cache["m_"+RemCachePath+"tu"]!=null)
					HttpContext.Current.Cache.Remove("m_"+RemCachePath+"tu");  //有大小图片
				if(HttpContext.Current.Cache["m_"+RemCachePath+"info"]!=null)
					HttpContext.Current.Cache.Remove("m_"+RemCachePath+"info");  //删除文件目录综合信息
				//刷新首页缓存
				if(HttpContext.Current.Request.Cookies["myusername"] != null)
				{
					// This entry is set to an empty string rather than removed, keyed by the
					// cookie user name plus the raw path.
					HttpContext.Current.Cache[HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.Cookies["myusername"].Value) + path] = "";
				}

			}
		}
	}
}

/*
 * Builds what the viewer page shows for a file named in the query string, branching on "type".
 * Types 1, 2 and 3 or 5 set link1, link2 or link3. Each link is either a ContentPane download URL,
 * when Config.Downmode is "1", or a direct path under Config.Userpath. Type 1 also adds an edit
 * link for extensions listed in Config.editpictype. For type 4, .doc and .xls files are copied to
 * a per-user file under usertmp and opened by a browser script, and any other extension is read as
 * text into showtxt. All of this runs only on the first load, not on postbacks.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Scripting;
using System.IO;
using Webdisk.DAL;
using Webdisk.Model;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class showpic : System.Web.UI.Page
	{
		public string showtxt;
		protected string editpic,link1,link2,link3;

		private void Page_Load(object sender, System.EventArgs e)
		{

				// 在此处放置用户代码以初始化页面
				if(!Page.IsPostBack)
				{
					// Carries the caller's GUID into each ContentPane link. Without one, the links
					// still end with a bare "&GUID=" parameter.
					string GUID="&GUID=";

					if(Request["GUID"]!=null)
						GUID="&GUID="+Server.UrlEncode(Request["GUID"].ToString());

					// A missing type, filepath or filename redirects to index.aspx.
					// Response.Redirect ends the response by default, so the branches below never
					// run with these values null.
					if(Request["type"]==null || Request["type"].ToString()=="")
					{
						Response.Redirect("index.aspx");
					}
					else if(Request["filepath"]==null)
					{
						Response.Redirect("index.aspx");
					}
					else if(Request["filename"]==null)
					{
						Response.Redirect("index.aspx");
					}

					if(Tools.SqlFilter(Request["type"].ToString())=="1")
					{
						if(Config.Downmode=="1")
						{
							link1="ContentPane.aspx?down=ok&see=1&filename="+Server.UrlEncode(Request["filename"].ToString())+"&filepath="+Server.UrlEncode(Request["filepath"].ToString())+GUID;
						}
						else
						{
							link1=Config.Userpath+HttpUtility.HtmlEncode(Request["filepath"].ToString());
						}
						string fileName = Tools.SqlFilter(Request.QueryString["filename"].ToString());
						// Takes the text from the last dot to the end, then drops the dot and
						// lowercases it, e.g. "photo.JPG" gives ".JPG" and then "jpg". The search
						// runs back from the last character over Length-1 characters, so a name
						// whose only dot is its first character finds -1 and Substring throws.
						string Extension = fileName.Substring(fileName.LastIndexOf(".",fileName.Length-1,fileName.Length-1),fileName.Length-fileName.LastIndexOf(".",fileName.Length-1,fileName.Length-1));
						Extension=Extension.Remove(0,1).ToLower();
						// IndexOf tests for a substring of the configured list, so any extension
						// that appears anywhere inside that string matches.
						if(Config.editpictype.IndexOf(Extension)!=-1)						
							editpic="<a href='editpic.aspx?filename="+Server.UrlEncode(Request["filename"].ToString())+"&filepath="+Server.UrlEncode(Request["filepath"].ToString())+"'>"+xml.GetStr("show/Editthisimage")+"</a>";
					}
					else if(Tools.SqlFilter(Request["type"].ToString())=="2")
					{					
						if(Config.Downmode=="1")
						{
							link2="ContentPane.aspx?down=ok&see=1&filename="+Server.UrlEncode(Request["filename"].ToString())+"&filepath="+Server.UrlEncode(Request["filepath"].ToString())+GUID;
						}
						else
						{
							link2=Config.Userpath+HttpUtility.HtmlEncode(Request["filepath"].ToString());
						}
					}
					else if(Tools.SqlFilter(Request["type"].ToString())=="3" || Tools.SqlFilter(Request["type"].ToString())=="5")
					{
						if(Webdisk.DAL.Config.Downmode=="1")
						{
							link3="ContentPane.aspx?down=ok&see=1&filename="+Server.UrlEncode(Request["filename"].ToString())+"&filepath="+Server.UrlEncode(Request["filepath"].ToString())+GUID;
						}
						else
						{
							link3=Config.Userpath+HttpUtility.HtmlEncode(Request["filepath"].ToString());
						}
					}
					else if(Tools.SqlFilter(Request["type"].ToString())=="4")
					{
						string filePath=Tools.SqlFilter(Request.QueryString["filepath"].ToString());
						// Paths containing "../" with either slash style are sent back to
						// index.aspx before any file is touched.
						if(filePath.Replace("\\","/").IndexOf("../")!=-1)
						{
							Response.Redirect("index.aspx");
						}
						// Unlike the type 1 branch, this extension keeps its dot and its case.
						// Only lowercase ".doc" and ".xls" reach the copy branches, and ".DOC"
						// falls through to default.
						string extension=filePath.Substring(filePath.LastIndexOf(".",filePath.Length-1,filePath.Length-1),filePath.Length-filePath.LastIndexOf(".",filePath.Length-1,filePath.Length-1));
						switch(extension)
						{
							case ".doc":	
								// Creates usertmp under the page's folder if it is absent. Each
								// user then has one copy per extension, named
								// username+"tmp"+extension, which is overwritten on every open.
								FileSystemObjectClass Fso=new FileSystemObjectClass();
								if(Fso.FolderExists(MapPath("usertmp")))
								{
								}
								else
								{
									Fso.CreateFolder(MapPath("usertmp"));
								}
								Fso=null;
								
								File.Copy(Other.GetPath(filePath),MapPath("usertmp")+"\\"+Session["username"].ToString()+"tmp"+extension,true);
								// The script runs in the browser and points the editing object at
								// the copy's URL under usertmp, not at the stored file.
								Response.Write("<Script>var openDocObj;openDocObj = new ActiveXObject('SharePoint.OpenDocuments.1');openDocObj.EditDocument('"+Other.GetWebSite()+"/usertmp/"+Session["username"].ToString()+"tmp"+extension+"');</Script>");

								
							break;
							case ".xls":
								Fso=new FileSystemObjectClass();
								if(Fso.FolderExists(MapPath("usertmp")))
								{
								}
								else
								{
									Fso.CreateFolder(MapPath("usertmp"));
								}
								Fso=null;
								
								File.Copy(Other.GetPath(filePath),MapPath("usertmp")+"\\"+Session["username"].ToString()+"tmp"+extension,true);
								Response.Write("<Script>var openDocObj;openDocObj = new ActiveXObject('SharePoint.OpenDocuments.1');openDocObj.EditDocument('"+Other.GetWebSite()+"/usertmp/"+Session["username"].ToString()+"tmp"+extension+"');</Script>");

							break;							
							default:
							// Reads the whole file with the encoding named by xml.GetCode() and
							// passes it through Tools.ConvertStr before exposing it as showtxt.
							StreamReader txt = new StreamReader(Other.GetPath(Tools.SqlFilter(Request["filepath"].ToString())),System.Text.Encoding.GetEncoding(xml.GetCode()));
							showtxt=Tools.ConvertStr(txt.ReadToEnd());
							txt.Close();
							break;
						}
					}
				}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

/*
 * Lets a user view and change the short note stored for one file or directory, in a page that is
 * opened as a popup window. Page_Load splits the Path query value into an owner name and a folder,
 * checks access for other users' folders, and keeps both values in ViewState. On the first request
 * it fills the label and textarea from ap.GetNote. Submit1_ServerClick writes the new note with an
 * SQL update against allpath using those ViewState values, clears two cache entries for the
 * folder, then reloads the opener and closes the popup.
 */
using System;

using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DBUtility;
using Webdisk.DAL;
namespace Webdisk
{
	/// <summary>
	/// note 的摘要说明。
	/// </summary>
	public class note : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.WebControls.Label lblnote;
		protected System.Web.UI.HtmlControls.HtmlTextArea content;

		private void Page_Load(object sender, System.EventArgs e)
		{

			
			// 在此处放置初始化页的用户代码
			Level.GetLoginInfo();
			// A Path that does not start with "/" carries an owner name before the first slash, so
			// another user's folder is being opened; a leading "/" means the session user's own
			// folder.
			if (Request.QueryString["Path"].Substring(0,1)!="/")
			{
		
				// IndexOf searches only the first Length-1 characters, so a final slash is
				// skipped: if the filter leaves "alice/docs/" unchanged, the slash at index 5 is
				// found, path becomes "/docs/" and username "alice". With no earlier slash,
				// IndexOf returns -1 and Substring throws.
				string path=Tools.SqlFilter(Request.QueryString["Path"]).Substring(Tools.SqlFilter(Request.QueryString["Path"]).IndexOf("/",0,Tools.SqlFilter(Request.QueryString["Path"]).Length-1));
				string username=Tools.SqlFilter(Request.QueryString["Path"]).Substring(0,Tools.SqlFilter(Request.QueryString["Path"]).IndexOf("/",0,Tools.SqlFilter(Request.QueryString["Path"]).Length-1));

				// Kept in ViewState because the postback handler builds its update filter from
				// these values.
				ViewState["username"]=username;
				ViewState["path1"]=path;

				if (ap.GetEdit(Session["username"].ToString(),path,username))
				{
					
				}
				else
				{
					// Without edit rights, the page continues only if ap.GetAdd returns true or
					// the owner is the session user.
					if (ap.GetAdd(Session["username"].ToString(),path,username) || username==Session["username"].ToString())
					{
						
					}
					else
					{
						// The popup shows the message and closes, and Response.End stops the page
						// before the note is loaded.
						Response.Write("<script>alert('"+xml.GetStr("note/notauthorized")+"');window.close();</script>");
						Response.End();
					}
				}
		
			}
			else
			{
				ViewState["username"]=Session["username"].ToString();
				ViewState["path1"]=Tools.SqlFilter(Request.QueryString["Path"]);
			}
			// Filled only on the first request, so a postback keeps the text the user typed.
			if (this.Page.IsPostBack==false)
			{
				if (Request.QueryString["filename"]!=null)
				{
					lblnote.Text=HttpUtility.HtmlEncode(Tools.SqlFilter(Request.QueryString["filename"].ToString()));
					// A filename parameter selects a file note and passes "2"; otherwise dirname
					// is required and "1" is passed.
					content.Value=ap.GetNote(ViewState["username"].ToString(),ViewState["path1"].ToString(),Tools.SqlFilter(Request.QueryString["filename"].ToString()),"2");
				}
				else
				{
					lblnote.Text=HttpUtility.HtmlEncode(Tools.SqlFilter(Request.QueryString["dirname"].ToString()));
					content.Value=ap.GetNote(ViewState["username"].ToString(),ViewState["path1"].ToString(),Tools.SqlFilter(Request.QueryString["dirname"].ToString()),"1");
				}
			}
		}


		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Submit1.ServerClick += new System.EventHandler(this.Submit1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		/// <summary>
		/// Created with each page instance and shared by Page_Load and the click handler.
		/// </summary>
		User u=new User();
		AllPath ap=new AllPath();

		private void Submit1_ServerClick(object sender, System.EventArgs e)
		{
			// Notes longer than 255 characters are refused through Tools.info, and nothing is
			// written.
			if (content.Value.Length>255)
			{
				Tools.info(xml.GetStr("note/cannotexceed"),0,"");
			}
			else
			{
				if (Request.QueryString["filename"]!=null)
				{
					u.ExeSql("update allpath set [note]='"+Tools.SqlFilter(content.Value)+"' where [username]='"+ViewState["username"].ToString()+"' and postion='"+ViewState["path1"].ToString()+"' and filename='"+Tools.SqlFilter(Request.QueryString["filename"].ToString())+"'");
				}
				else
				{
					u.ExeSql("update allpath set [note]='"+Tools.SqlFilter(content.Value)+"' where [username]='"+ViewState["username"].ToString()+"' and postion='"+ViewState["path1"].ToString()+"' and dirname='"+Tools.SqlFilter(Request.QueryString["dirname"].ToString())+"'");
				}
				// Rebuilds the owner-prefixed form of Path: session user alice with Path "/docs/"
				// gives "alice/docs/".
				string name="";
				if (Request.QueryString["Path"].ToString().StartsWith("/"))
				{
					name=Session["username"]+Request.QueryString["Path"].ToString();
				}
				else
				{
					name=Request.QueryString["Path"].ToString();
				}
				// Drops any cached entry under that key and its "tu" variant.
				if (Cache[name]!=null)
				{
					Cache.Remove(name);
				}
				if (Cache[name+"tu"]!=null)
				{
					Cache.Remove(name+"tu");
				}
				// Reloads the opener window so it picks up the new note, then closes this popup.
				Response.Write("<script>alert('"+xml.GetStr("note/Modifysuccessfully")+"');window.opener.location.reload();window.close();</script>");
			}
		}

	}
}

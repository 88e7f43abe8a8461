/*
 * Saves a reply to one ly entry from a popup window. Page_Load ends the request when no id is
 * given. On submit the login is restored through Level.GetLoginInfo, the id must parse as an
 * integer, and the update only matches a row with that id owned by the session user. The popup
 * then closes and reloads its opener.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class ly_reply : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.HtmlControls.HtmlInputText ly_user;
		protected System.Web.UI.HtmlControls.HtmlTextArea ly_content;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary2;
		protected System.Web.UI.WebControls.Label Label1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Request["id"]==null)
			{
				Response.End();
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

		private void Submit1_ServerClick(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			int id;
			// A non-numeric id returns silently without writing anything.
			if(!int.TryParse(Request["id"].ToString(), out id))
			{
				return;
			}
			User v=new User();
			// The username condition limits the update to the current user's own entries, so an id
			// owned by someone else changes no rows. If the session still has no username here,
			// ToString throws.
			v.ExeSql("update ly set ly_reply='"+Tools.SqlFilter(ly_content.Value)+"',reply_time='"+System.DateTime.Now.ToString()+"' where id="+id+" and username='"+Session["username"].ToString()+"'");
			Response.Write ("<script>window.opener.location.reload();window.close();</script>");
		}
	}
}

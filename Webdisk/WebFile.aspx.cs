/*
 * Handles a page for a signed-in user. On each load it records the client address, the login time
 * and an incremented logincount, then fills public strings: the advertisement, footer, title and
 * site URL. Without a session user, it sends the parent window to index.aspx.
 */
using System;

namespace Webdisk
{
	/// <summary>
	/// WebFile 的摘要说明。
	/// </summary>
	public class webfile : System.Web.UI.Page
	{
		/// <summary>
		/// These stay null when there is no session user, because that branch ends the response.
		/// </summary>
		public string adv3;
		public string Title;
		public string bottom;
		public string urlstr;
		private void Page_Load(object sender, System.EventArgs e)
		{
			Webdisk.DAL.User user=new Webdisk.DAL.User();
			Webdisk.DAL.Level.GetLoginInfo();

			if(Session["username"]!=null)
			{
				user.ExeSql("update reg set ip='"+Webdisk.DBUtility.Tools.SqlFilter(Request.UserHostAddress)+"',uplogin='"+System.DateTime.Now.ToString()+"',logincount=logincount+1 where uusername='"+Webdisk.DBUtility.Tools.SqlFilter(Session["username"].ToString())+"'");
				Webdisk.DAL.Level level=new Webdisk.DAL.Level();

				System.Data.DataRow drow;
				adv3=Webdisk.DAL.Config.Adv3;
				bottom=Webdisk.DAL.Config.bottom;
				drow=user.GetUserShow(Session["username"].ToString());
				// DataRow returns DBNull rather than null for empty columns, and DBNull.ToString()
				// is "". An unset spacetitle therefore falls back to Config.Title through the
				// inner check.
				if(drow["spacetitle"]!=null)
				{
				if(drow["spacetitle"].ToString()!="")
					this.Title=drow["spacetitle"].ToString();
				else
					this.Title=Webdisk.DAL.Config.Title;
				}
				else
					this.Title=Webdisk.DAL.Config.Title;

				// When noshow2 is "1", a money value above zero clears the advertisement.
				if(Webdisk.DAL.Config.noshow2=="1")
				{
					if(int.Parse(user.GetUserLevelItem(Session["username"].ToString() ,  "money"))>0)
						adv3="";
				}
				urlstr=Webdisk.DAL.Other.GetWebUrl();
				}
			else 
			{
				// Setting window.parent.location moves the enclosing page, not just this frame;
				// Response.End stops further output.
				Response.Write("<script>window.parent.location='index.aspx'</script>");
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}

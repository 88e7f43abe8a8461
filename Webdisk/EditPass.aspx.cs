/*
 * Changes a user's password from query-string values, then may redirect back within the same site.
 * Page_Load first checks the old password through User.Login. Only when that succeeds does it
 * rewrite the stored value for that user. The redirect step runs whether or not the change
 * happened.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;

namespace Webdisk
{
	/// <summary>
	/// EditPass 的摘要说明。
	/// </summary>
	public class EditPass : System.Web.UI.Page
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
			User user=new  User();
			// The user name and the old password both pass through SqlFilter before the login
			// check, and password2 is written only when this returns true.
			if(user.Login(Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString()),Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["password1"].ToString())))
			{
				// The new password is hashed with Tools.MD5 using Config.passtype before it is
				// stored, and the row is chosen by the same filtered user name used for the login.
				user.ExeSql("update reg set upassword='"+ Webdisk.DBUtility.Tools.MD5(Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["password2"].ToString()),Config.passtype)+"' where uusername='"+ Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString())+"'");
			}
			if(Request["return"]!=null)
			{
				Uri target;//只转向本站内的地址
				// The return value is resolved against the current URL, so '/a.aspx' becomes an
				// absolute address on this host. The redirect happens only when scheme, host and
				// port match the request's; otherwise the page just ends.
				if(Request["return"].ToString()!="" && Uri.TryCreate(Request.Url,Request["return"].ToString(),out target) && target.GetLeftPart(UriPartial.Authority)==Request.Url.GetLeftPart(UriPartial.Authority))
				{
					Response.Redirect(target.AbsoluteUri);
				}
			}

		}

		#region Web Form Designer generated code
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}

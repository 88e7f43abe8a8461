/*
 * Changes the administrator password. Submit1_Click checks that the first box is filled and that
 * both boxes match. It then passes the new password and the admin name held in
 * Session["adminabcd"] to Admin.ChangePassword, and reports each outcome through a script alert.
 */
namespace Webdisk
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DAL;

	/// <summary>
	///修改管理密码: admin_editpass 的摘要说明。
	/// </summary>
	public class admin_editpass : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Submit1;
		protected System.Web.UI.WebControls.TextBox adminpass1;
		protected System.Web.UI.WebControls.TextBox adminpass2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
			// Ties the page's view state to the current session ID, so view state posted from
			// another session fails validation.
			ViewStateUserKey = Session.SessionID;
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器
		///		修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Submit1.Click += new System.EventHandler(this.Submit1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Submit1_Click(object sender, System.EventArgs e)
		{
			if (adminpass1.Text=="")
			{
				// An empty password alerts and reloads the page.
				Response.Write("<script>alert('"+xml.GetStr("admin_editpass/password")+"');window.location='admin_editpass.aspx'</script>");
			} else if (adminpass1.Text!=adminpass2.Text)
			{
				// A mismatch only alerts and does not redirect.
				Response.Write("<script>alert('"+xml.GetStr("admin_editpass/Passwordstypedtwotimesarenotsame")+"')</script>");
			} else
			{
				Webdisk.DAL.Admin admin=new Admin();
				// Session["adminabcd"] names the account whose password is changed.
				admin.ChangePassword(adminpass1.Text,Session["adminabcd"].ToString());
				Response.Write("<script>alert('"+xml.GetStr("admin_editpass/ssuccessfullymodified")+"');window.location='admin_editpass.aspx'</script>");
			}
		}
	}
}

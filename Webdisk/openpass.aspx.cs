/*
 * Shows the dir query value, passed through Tools.SqlFilter, in Label1. When dir is absent, the
 * label keeps the text from its markup.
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
	/// openpass 的摘要说明。
	/// </summary>
	public class openpass : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置初始化页的用户代码
			if (Request.QueryString["dir"]!=null)
			{
				// The value is only filtered, not HTML-encoded, before it is placed in the label.
				Label1.Text=Tools.SqlFilter(Request.QueryString["dir"].ToString());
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}

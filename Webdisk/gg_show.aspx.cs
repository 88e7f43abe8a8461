/*
 * Shows one record, chosen by its id, in two labels: its title and its content. The record is read
 * through Other.GetGGShow.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using Webdisk.Model;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	/// <summary>
	/// gg_show 的摘要说明。
	/// </summary>
	public class gg_show : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label title;
		protected System.Web.UI.WebControls.Label content;

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent attaches Page_Load before base.OnInit runs, so the handler is in
		/// place before the Load event fires.
		/// </summary>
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Request["id"] looks in the query string, form, cookies and server variables; with no
			// id the labels keep their markup defaults.
			if(Request["id"]!=null)
			{
				Other other=new Other();
				DataRow dr=other.GetGGShow(Tools.SqlFilter(Request["id"].ToString()));
				title.Text=dr["title"].ToString();
				content.Text=dr["content"].ToString();
			}
		}
	}
}

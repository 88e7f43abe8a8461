/*
 * Turns the text passed in "txt" into a short-URL id and writes the template passed in "url" into
 * Hidden1, with its {fileurl} placeholder replaced by the site address followed by that id. If the
 * text already has a stored id, that id is reused. Otherwise a new shorturl row is inserted and
 * its id is read back. A request without "txt" ends with an empty response.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls; 
using Webdisk.DAL;

namespace Webdisk
{
	public class shorturl : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Request["txt"]==null)
			{
				Response.End();
			}
			else
			{
				string ShortUrlID="";
				Other myother = new Other();

				// The lookup and the insert both use the same filtered text, so a repeated request
				// for the same text finds the stored row instead of adding a second one.
				if(myother.IsExist(Webdisk.DBUtility.Tools.SqlFilter1(Request["txt"].ToString()))==false)
				{
					myother.ExeSql("insert into shorturl (url,usetime) values ('"+Webdisk.DBUtility.Tools.SqlFilter1(Request["txt"].ToString())+"','"+DateTime.Now.ToString()+"')");
					ShortUrlID=myother.GetShortUrlID();
				}
				else
				{
					ShortUrlID=myother.GetShortUrlIDStr(Webdisk.DBUtility.Tools.SqlFilter1(Request["txt"].ToString()));
				}
				// Request["url"] is read without a null check, so it must be sent whenever "txt"
				// is.
				Hidden1.Value=Request["url"].ToString().Replace("{fileurl}",Other.GetWebSite()+"/??"+ShortUrlID);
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

/*
 * Checks an upload code typed by a visitor and, if it matches a stored folder, sends the visitor
 * to the upload page for that folder. An empty or unknown code ends on a message page. A match
 * stores the folder path in session and redirects.
 */
using System;
using Webdisk.DBUtility; 
using Webdisk.DAL;
using Webdisk.Model;
using System.Data;
namespace Webdisk
{
	public class uploadfile : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.HtmlControls.HtmlInputText code;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.Label txtpath;
		protected System.Web.UI.WebControls.Button btn_upload;
		protected System.Web.UI.WebControls.Label notype;
		protected System.Web.UI.WebControls.Panel Panel2;
		protected System.Web.UI.HtmlControls.HtmlInputHidden maxsize;
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidpath;
		protected System.Web.UI.WebControls.Panel Panel3;

		private string strSql;
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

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
			this.Button1.ServerClick += new System.EventHandler(this.Button1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void Button1_ServerClick(object sender, System.EventArgs e)
		{
			// An empty code never reaches the database; the visitor is moved to the info page with
			// the text stored under the uploadfile/password key.
			if(this.code.Value=="")
			{
				Server.Transfer("message_info2.aspx?info="+xml.GetStr("uploadfile/password"),true);	
				return;
			}
			
			// Rows come newest first, so when several AllPath rows share the code, the one with
			// the highest id is used.
			strSql="select UserName,Postion,DirName from AllPath where UploadCode='"+Tools.SqlFilter(this.code.Value)+"' order by id desc";
			AllPath objInfo = new AllPath();
			DataSet Info;
			Info =objInfo.GetHomeApply(strSql);
			if(Info.Tables[0].Rows.Count>0)
			{
				// The folder path is username, postion and dirname joined with no separator; the
				// same string is kept under uploadcodepath and passed as path to upload.aspx.
				Session["uploadcodepath"]=Info.Tables[0].Rows [0] ["username"].ToString()+Info.Tables[0].Rows [0] ["postion"].ToString()+Info.Tables[0].Rows [0] ["dirname"].ToString ();
				Response.Redirect("upload.aspx?out=2&path="+Info.Tables[0].Rows [0] ["username"].ToString()+Info.Tables[0].Rows [0] ["postion"].ToString()+Info.Tables[0].Rows [0] ["dirname"].ToString ());
				Info.Dispose();
			}
			else
			{
				Server.Transfer("message_err.aspx?info="+xml.GetStr("uploadfile/Incorrect"),true);	
			}

		}
	}
}

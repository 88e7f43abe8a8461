/*
 * Lists every row of the copyurl table in a grid for an admin and deletes a row when the grid's
 * delete command fires. Each load first checks the session flag, then rebinds the grid from
 * GetCopyUrlAll. A delete rebinds again so the removed row disappears. Three string helpers format
 * cell text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Scripting;
namespace Webdisk
{
	public class admin_copyurl : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
        DAL.Other ot = new DAL.Other();

		private void Page_Load(object sender, System.EventArgs e)
		{
            // A missing or empty flag skips the check and the page continues; only a non-empty
            // flag without "f4" is stopped.
            if (Session["adminabcdflag"] == null || Session["adminabcdflag"].ToString() == "")
            {
            }
            else
            {
                if (Session["adminabcdflag"].ToString().IndexOf("f4") == -1)
                {
                    Response.Write(xml.GetStr("admin/notauthorized"));
                    Response.End();
                }
            }
            // Binds on every load, postbacks included, before any command handler runs.
            DataSet ds = ot.GetCopyUrlAll();
            DataGrid.DataSource = ds.Tables[0].DefaultView;
            DataGrid.DataBind();
            ds.Dispose();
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
			this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_DeleteCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void DataGrid_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
            // The id is the text of the clicked row's first cell, so the grid's first column must
            // hold the row id.
            ot.ExeSql("delete from copyurl where id=" + e.Item.Cells[0].Text);
            // Rebinding is needed because Page_Load bound the grid before this delete ran.
            DataSet ds = ot.GetCopyUrlAll();
            DataGrid.DataSource = ds.Tables[0].DefaultView;
            DataGrid.DataBind();
            ds.Dispose();
            DAL.Admin adm = new DAL.Admin();
            adm.WriteLog(xml.GetStr("admin_copyurl/copy"), xml.GetStr("admin_copyurl/del") + e.Item.Cells[0].Text);
		}
		public string show(string str)
		{
			if(str=="1")
				return "√";
			else
				return "";
		}

		public string show1(string str)
		{
            // Only angle brackets are escaped: "<b>" becomes "&lt;b&gt;", and ampersands stay as
            // they are.
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            return str;
		}
		public string show2(string str)
		{
			// An empty value is shown as the localized "all" text.
			if(str=="")
				return xml.GetStr("admin_copyurl/all");
			else
				return str;
		}
	}
}

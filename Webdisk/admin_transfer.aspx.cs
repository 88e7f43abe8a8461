/*
 * Lists transfer records in a grid and deletes one when its delete command fires, then logs the
 * deletion. Page_Load rebinds the grid from Other.GetTransfer on every request, postbacks
 * included. Access requires f3 in a non-empty session flag.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Webdisk
{
	/// <summary>
	/// admin_transfer 的摘要说明。
	/// </summary>
	public class admin_transfer : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;

		Webdisk.DAL.Other mytf=new Webdisk.DAL.Other();

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(Session["adminabcdflag"]!=null)
			{
				if(Session["adminabcdflag"].ToString()!="")
				{
					if(Session["adminabcdflag"].ToString().IndexOf("f3")==-1)
					{
						Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}
			DataSet ds=mytf.GetTransfer();
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
		}

		/// <summary>
		/// Maps a stored type code to its localized label: 1 file, 2 dir, 3 user, 4 gg; any other
		/// value returns an empty string.
		/// </summary>
		public string show(string str)
		{
			switch(str)
			{
				case "4":
					return xml.GetStr("admin_transfer/gg");
				case "3":
					return xml.GetStr("admin_transfer/user");
				case "2":
					return xml.GetStr("admin_transfer/dir");
				case "1":
					return xml.GetStr("admin_transfer/file");
			}
			return "";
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
			this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_DeleteCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void DataGrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			// The id comes from the row's first cell through int.Parse, so a non-numeric cell
			// throws before any SQL runs; the grid is then reloaded so the removed row disappears.
			mytf.ExeSql("delete from Transfer where id="+int.Parse(e.Item.Cells[0].Text)+"");
			DataSet ds=mytf.GetTransfer();
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
			Webdisk.DAL.Admin ad=new Webdisk.DAL.Admin();
			ad.WriteLog(xml.GetStr("admin_transfer/admintra"),xml.GetStr("admin_transfer/del")+e.Item.Cells[0].Text);
		}

	}
}

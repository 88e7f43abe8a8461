/*
 * Lists the rows returned by other.GetGG in a grid and lets an admin delete one by id. Page_Load
 * binds the grid on every request, including postbacks. The delete handler rebinds the grid, logs
 * the deleted id and then empties the whole application cache.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;

namespace Webdisk
{
	public class admin_gg : Page
	{
		protected DataGrid DataGrid;

		private Other other = new Other();

		private void Page_Load(object sender, EventArgs e)
		{
			// Refuses non-empty flags that lack "f2"; a missing or empty flag passes this check.
			if (Session["adminabcdflag"] != null && Session["adminabcdflag"].ToString() != "")
			{
				if (Session["adminabcdflag"].ToString().IndexOf("f2") == -1)
				{
					base.Response.Write(xml.GetStr("admin/notauthorized"));
					base.Response.End();
				}
			}
			System.Data.DataSet ds = other.GetGG();
			DataGrid.DataSource = ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			DataGrid.DeleteCommand += new DataGridCommandEventHandler(this.DataGrid_DeleteCommand);
			base.Load += new System.EventHandler(this.Page_Load);
		}

		private void DataGrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			// The id is read from the text of the row's first cell, so that column must hold the
			// numeric id.
			other.ExeSql("delete from gg where id=" + e.Item.Cells[0].Text);
			System.Data.DataSet ds = other.GetGG();
			DataGrid.DataSource = ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
			Admin admin = new Admin();
			admin.WriteLog(xml.GetStr("admin_gg/ggadmin"), xml.GetStr("admin_gg/delgg") + e.Item.Cells[0].Text);
			System.Collections.IDictionaryEnumerator CacheEnum = base.Cache.GetEnumerator();
			while (CacheEnum.MoveNext())
			{
				string name = CacheEnum.Key.ToString();
				if (base.Cache[name] != null)
				{
					base.Cache.Remove(name);
				}
			}
		}
	}
}

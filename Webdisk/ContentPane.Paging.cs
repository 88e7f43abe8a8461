/*
 * Handles paging, sorting and column choice for the content grid in two modes chosen by the
 * showtype3 cookie. When the cookie is "0", the DataGrid's own page index and page count drive
 * paging. Otherwise the page number and total are kept in ViewState, and showFiles refills the
 * data before binding. Each paging handler moves the position first, then calls BindGrid, then
 * showPageCount, so the labels match the page just bound.
 */
namespace Webdisk
{
	using System;
	using System.Web ;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DAL;
	using Webdisk.Model;
	using Level = Webdisk.DAL.Level;
	using System.Web.UI;

	/// <summary>
	///	ContentPane 的摘要说明。
	/// </summary>
	public partial class ContentPane : System.Web.UI.Page
	{
		protected string limit1="";
		protected string limit2="";
		protected int filecount=0;
		protected int pathcount=0;
		protected int numResults=0;
		protected int alternate=0;

		AllPath allpath=new AllPath();
		User user=new User();
		FileOpr file=new FileOpr();
		Level level=new Level();
		Other tools=new Other();
		string[] data=null;

		private void showPageCount()
		{
		    // Any value other than "0" selects ViewState paging. Both keys default to 1, so the
		    // labels read page 1 of 1 before any total has been stored.
		    if(Request.Cookies["showtype3"].Value !="0")
			{
				if (ViewState["CurrentPage"]==null)
				{
				    ViewState["CurrentPage"]=1;
				}

				if(ViewState["TotalPage"]==null)
				{
                    ViewState["TotalPage"]=1;
				}

				lblCurrentIndex.Text=xml.GetStr("ContentPane/Currentpage")+" "+ViewState["CurrentPage"]+" "+xml.GetStr("ContentPane/page");
				lblPageCount.Text=xml.GetStr("ContentPane/Intotal")+" "+ViewState["TotalPage"]+" "+xml.GetStr("ContentPane/page");
			}
			else 
			{
				// CurrentPageIndex is zero-based, so 1 is added for display: index 0 of 5 pages
				// shows as page 1 of 5.
				lblCurrentIndex.Text=xml.GetStr("ContentPane/Currentpage")+" "+(DataGrid.CurrentPageIndex+1)+" "+xml.GetStr("ContentPane/page");
				lblPageCount.Text=xml.GetStr("ContentPane/Intotal")+" "+DataGrid.PageCount+" "+xml.GetStr("ContentPane/page");
			}                   
		}

		private void DataGrid_PageIndexChanged(object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			DataGrid.CurrentPageIndex=e.NewPageIndex;
			BindGrid();
			showPageCount();
		}

		#region 分页控制lb_Click
		private void lb_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// The button's CommandArgument is "last", "prev", "next" or a page index. In grid mode
			// any other value is parsed with Convert.ToInt32, while in ViewState mode it resets to
			// page 1.
			string cmdName=((ImageButton)sender).CommandArgument.ToString();
			switch (cmdName)
			{
				case "last":
					if(Request.Cookies["showtype3"].Value !="0")
					ViewState["CurrentPage"] = ViewState["TotalPage"].ToString();
					else
					DataGrid.CurrentPageIndex = (DataGrid.PageCount-1);
					break;
				case "prev":
					if(Request.Cookies["showtype3"].Value !="0")
					{
						// The bounds checks keep the page within 1..TotalPage, or 0..PageCount-1
						// in grid mode, so prev on the first page and next on the last change
						// nothing.
						if(int.Parse( ViewState["CurrentPage"].ToString())>1 ) 
							ViewState["CurrentPage"] = (int.Parse( ViewState["CurrentPage"].ToString()) - 1);
					}
					else
					{
						if (DataGrid.CurrentPageIndex>0)
							DataGrid.CurrentPageIndex = (DataGrid.CurrentPageIndex - 1);
					}
					break;
				case "next":
					if(Request.Cookies["showtype3"].Value !="0")
					{
						if( int.Parse( ViewState["CurrentPage"].ToString()) <(int.Parse(ViewState["TotalPage"].ToString()))) 
							ViewState["CurrentPage"] = (int.Parse( ViewState["CurrentPage"].ToString()) + 1);
					}
					else
					{
						if (DataGrid.CurrentPageIndex<(DataGrid.PageCount-1))
							DataGrid.CurrentPageIndex = (DataGrid.CurrentPageIndex + 1);
					}
					break;
				default:
					if(Request.Cookies["showtype3"].Value !="0")
					{
						ViewState["CurrentPage"]=1;
					}
					else
					{
						DataGrid.CurrentPageIndex = System.Convert.ToInt32(cmdName);
					}
					break;
			}
			// Only ViewState mode reloads the file list before binding; in grid mode BindGrid
			// alone rebinds at the new index.
			if(Request.Cookies["showtype3"].Value !="0")
			{
				showFiles();
			}
			BindGrid();
			showPageCount();
		}

		#endregion

		#region  SELECT鼠标控制 DataGrid_ItemDataBound
		private void DataGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Every row already in the grid gets the same client function for both mouse events,
			// and this is repeated as each item binds.
			foreach(DataGridItem d in DataGrid.Items)
			{
				d.Attributes.Add("onmouseover","over(this)");
				d.Attributes.Add("onmouseout","over(this)");
			}
		}

		#endregion

		#region 文字排序sort1_SelectedIndexChanged
		private void sort1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Joins field and direction into one sort expression for BindGrid, so "name" and
			// "DESC" give "name DESC".
			ViewState["Sort"]=this.sort1.SelectedValue+" "+this.sort2.SelectedValue;
			BindGrid();
		}

		#endregion

		#region 修改显示列sort3_SelectedIndexChanged
		private void sort3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The column choice persists in a cookie, and the page reloads for the current path,
			// which is URL-encoded so spaces and separators survive the query string.
			Response.Cookies["Columns"].Value=this.sort3.SelectedValue;
			Response.Redirect("ContentPane.aspx?path="+Server.UrlEncode(this.currentPathTxt.Text),true) ;
		}

		#endregion
	}
}

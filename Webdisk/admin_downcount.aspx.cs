/*
 * Reports download statistics from DownShow for an admin whose session flag allows "c6". The
 * typesel value picks one of four views: plain rows, totals per username, totals per converted
 * DownTime, or totals per FromUrl. Each view has its own grid, and all of them share one Pager and
 * one sort handler. BindGrid rebuilds a WHERE clause from the filter boxes every time, pages the
 * chosen view with the sort and page state in ViewState, and shows the total download size through
 * ShowSize.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Wuqi.Webdiyer;
namespace Webdisk
{
	public class admin_downcount : System.Web.UI.Page
	{
        DAL.User user = new DAL.User();
		protected System.Web.UI.WebControls.TextBox date1;
		protected System.Web.UI.WebControls.TextBox date2;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Label sum;
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		protected System.Web.UI.HtmlControls.HtmlInputText username;
		protected System.Web.UI.HtmlControls.HtmlInputText url;
        protected System.Web.UI.WebControls.DataGrid Datagrid1;
        protected System.Web.UI.WebControls.DataGrid Datagrid2;
        protected System.Web.UI.WebControls.DataGrid Datagrid3;
        protected System.Web.UI.WebControls.DropDownList typesel;

		private void Page_Load(object sender, System.EventArgs e)
        {
            // A missing or empty flag skips the check; a non-empty flag without "c6" ends the
            // request.
            if (Session["adminabcdflag"] == null)
            {
            }
            else
            {
                if (Session["adminabcdflag"].ToString() != "")
                {
                    if (Session["adminabcdflag"].ToString().IndexOf("c6") == -1)
                    {
                        Response.Write(xml.GetStr("admin/notauthorized"));
                        Response.End();
                    }
                }
            }
            if (!Page.IsPostBack)
            {
                // Runs only on the first load and before the first BindGrid, so the first listing
                // and total are read after it.
                user.DelDownCount("", DAL.Config.Downcount);
                this.date1.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
                this.date2.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
                ViewState["Sort1"] = "id";
                ViewState["Sort2"] = "DESC";
                ViewState["where"] = "";
                // int.Parse throws if DAL.Config.linecount is not an integer.
                ViewState["pagesize"] = int.Parse(DAL.Config.linecount);
                ViewState["pageno"] = 1;
                BindGrid();
            }
        }

        public void BindGrid()
        {
            // The filter is rebuilt from the current box values on every bind, so a stored filter
            // from an earlier request is never reused.
            ViewState["where"] = "";
            if (username.Value != "")
            {
                // Quotes are doubled inside the literal, so O'Neil matches username='O''Neil'.
                ViewState["where"] = ViewState["where"] + " and (username='" + this.username.Value.Replace("'", "''") + "')";
            }
            // Both dates pass through ConvertSQL and the bounds are inclusive; either date may be
            // left empty for an open range.
            if (date1.Text != "")
                ViewState["where"] = ViewState["where"] + " and [downtime]>=" +user.ConvertSQL( date1.Text);
            if (date2.Text != "")
                ViewState["where"] = ViewState["where"] + " and [downtime]<=" +user.ConvertSQL( date2.Text);

            if (url.Value != "")
                ViewState["where"] = ViewState["where"] + " and FromUrl like '%" + this.url.Value.Replace("'", "''") + "%'";
            // Each clause starts with " and", so the "1=1" prefix keeps the condition valid. No
            // filters gives "1=1", and username bob gives "1=1 and (username='bob')".
            ViewState["where"] = "1=1" + ViewState["where"].ToString();

            // A typesel value outside "0" to "3" binds no grid, but the total below is still
            // computed.
            switch (typesel.SelectedValue)
            {
                case "0":
                    DAL.StoreProcedure.PageNation(DataGrid, Pager, "DownShow", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), user.GetAllCount("select count(id) from DownShow where " + ViewState["where"].ToString()), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");
                    break;
                case "1":
                    // Each grouped view passes GetAllCountAll a count grouped the same way as its
                    // select. The select gives one row per username, with the summed DownSize and
                    // the download count as UserCount.
                    DAL.StoreProcedure.PageNationDown(Datagrid1, Pager, "DownShow", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), user.GetAllCountAll("select count(username) from DownShow where " + ViewState["where"].ToString() + " group by username"), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "group by username order by ", "UserName, " + DBUtility.SQLHelperSQL.GetStringSum("DownSize") + " AS DownSize, COUNT(id) AS UserCount");
                    break;
                case "2":
                    DAL.StoreProcedure.PageNationDown(this.Datagrid2, Pager, "DownShow", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), user.GetAllCountAll("select count(DownTime) from DownShow where " + ViewState["where"].ToString() + " group by " + DBUtility.SQLHelperSQL.GetStringDateCov("DownTime")), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "group by " + DBUtility.SQLHelperSQL.GetStringDateCov("DownTime") + " order by ", DBUtility.SQLHelperSQL.GetStringDateCov("DownTime") + " AS DownTime, " + DBUtility.SQLHelperSQL.GetStringSum("DownSize") + " AS DownSize,COUNT(id) AS UserCount");
                    // The date column must sort on the same converted expression the query groups
                    // by, matching the Sort1 default set in typesel_SelectedIndexChanged.
                    this.Datagrid2.Columns[0].SortExpression = DBUtility.SQLHelperSQL.GetStringDateCov("DownTime");
                    break;
                case "3":
                    DAL.StoreProcedure.PageNationDown(this.Datagrid3, Pager, "DownShow", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), user.GetAllCountAll("select count(FromUrl) from DownShow where " + ViewState["where"].ToString() + " group by FromUrl"), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "group by FromUrl order by ", "FromUrl, " + DBUtility.SQLHelperSQL.GetStringSum("DownSize") + " AS DownSize, COUNT(id) AS UserCount");
                    break;
            }
            // The total uses the same WHERE clause as the grid, so it follows the filters but not
            // the grouping or paging.
            sum.Text = ShowSize(user.GetAllCountCount(ViewState["where"].ToString()));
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
            this.Button2.Click += new System.EventHandler(this.Button2_Click);
            this.typesel.SelectedIndexChanged += new System.EventHandler(this.typesel_SelectedIndexChanged);
            this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.Datagrid1.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.Datagrid2.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.Datagrid3.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        /// <summary>
        /// All four grids share this handler, with the same toggle as other sortable pages.
        /// Clicking the current ASC column flips it to DESC, and any other click gives ASC. pageno
        /// is not reset.
        /// </summary>
        private void DataGrid_SortCommand(object sender, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            if (ViewState["Sort1"].ToString() == e.SortExpression)
            {
                if (ViewState["Sort2"].ToString() == "ASC")
                {
                    ViewState["Sort2"] = "DESC";
                }
                else
                {
                    ViewState["Sort1"] = e.SortExpression;
                    ViewState["Sort2"] = "ASC";
                }
            }
            else
            {
                ViewState["Sort1"] = e.SortExpression;
                ViewState["Sort2"] = "ASC";
            }
            BindGrid();
        }
        private void Pager_PageChanged(object src, PageChangedEventArgs e)
        {
            // Stores the new page index, then rebinds with the current filters and sort.
            ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }
		#endregion

		private void Button2_Click(object sender, System.EventArgs e)
		{
			// Rebinds with the current box values but keeps the stored pageno, so a narrower
			// filter can land on a page past its end.
			BindGrid();
		}
		public string ShowSize(string FileSize)
		{
			// An empty string returns empty text. A non-numeric value makes Convert.ToInt64 throw.
			if(FileSize!="")
			{
				long size=System.Convert.ToInt64(FileSize);
				// Limits are inclusive and results are rounded to two decimals. 1024 gives "1024
				// Byte", 1536 gives "1.5 KB", 1048576 gives "1024 KB", and 1048577 gives "1 MB".
				if(size<=1024*1024*1024)
				{
					if(size<=1024*1024)
					{
						if(size<=1024)
						{
							return size.ToString() + " Byte";	
						}
						else
						{
							return Math.Round(size/1024.0,2) + " KB";	
						}
					}
					else
					{
						return Math.Round(size/(1024.0*1024.0),2) + " MB";	
					}
				}
				else
				{
					return Math.Round(size/(1024.0*1024.0*1024.0),2) + " GB";
				}
			}
			else
			{
				return "";
			}
		}
        private void typesel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Shows only the grid for the chosen view. Sort1 is set to a column that view's select
            // provides: id, the DownSize sum, the converted DownTime, or fromurl.
            switch (typesel.SelectedValue)
            {
                case "0":
                    this.DataGrid.Visible = true;
                    this.Datagrid1.Visible = false;
                    this.Datagrid2.Visible = false;
                    this.Datagrid3.Visible = false;
                    ViewState["Sort1"] = "id";
                    break;
                case "1":
                    this.DataGrid.Visible = false;
                    this.Datagrid1.Visible = true;
                    this.Datagrid2.Visible = false;
                    this.Datagrid3.Visible = false;
                    ViewState["Sort1"] = DBUtility.SQLHelperSQL.GetStringSum("DownSize");
                    break;
                case "2":
                    this.DataGrid.Visible = false;
                    this.Datagrid1.Visible = false;
                    this.Datagrid2.Visible = true;
                    this.Datagrid3.Visible = false;
                    ViewState["Sort1"] = DBUtility.SQLHelperSQL.GetStringDateCov("DownTime");
                    break;
                case "3":
                    this.DataGrid.Visible = false;
                    this.Datagrid1.Visible = false;
                    this.Datagrid2.Visible = false;
                    this.Datagrid3.Visible = true;
                    ViewState["Sort1"] = "fromurl";
                    break;
            }
            // Switching views always restarts at page 1 with a descending sort and a page size
            // re-read from configuration.
            ViewState["Sort2"] = "DESC";
            ViewState["where"] = "";
            ViewState["pagesize"] = int.Parse(DAL.Config.linecount);
            ViewState["pageno"] = 1;
            BindGrid();
        }
	}
}

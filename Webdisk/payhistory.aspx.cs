/*
 * Lists, in a sortable and paged DataGrid, the orders whose username or fromusername is the
 * session's user. Sort column, direction, page size and page number live in ViewState; the sort
 * and page events update them and call BindGrid. BindGrid rebuilds the filter from the session and
 * passes it with the total row count to StoreProcedure.PageNation. showtype and showyx format
 * order columns for display.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.Model;
using Level = Webdisk.DAL.Level;

namespace Webdisk{
	/// <summary>
	/// payhistory 的摘要说明。
	/// </summary>
	public class payhistory : System.Web.UI.Page
	{
        private User user = new User();
        protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected Wuqi.Webdiyer.AspNetPager   Pager;
        private Other other = new Other();

		private void Page_Load(object sender, System.EventArgs e)
		{
            Level.GetLoginInfo();
			if (!this.Page.IsPostBack)
			{
				//初始化 ViewState 状态
				ViewState["Sort1"] = "id";
				// First load shows the newest ids first, on page 1, with the page size from
				// Config.linecount.
				ViewState["Sort2"] = "DESC";
				ViewState["where"] = "";
				ViewState["pagesize"]=int.Parse(Config.linecount);
				ViewState["pageno"]   =1;


				//绑定列表
				BindGrid();
				
            }
		}

   
        /// <summary>
        /// Maps an order value to its level name through other.GetOrdLevelName; null or empty gives
        /// an empty string.
        /// </summary>
        public string showtype(string str)
        {
            if (str != null && str != "")
            {
                return other.GetOrdLevelName(str);
            }
            return "";
        }
        /// <summary>
        /// Shows a check mark only for the exact string "1".
        /// </summary>
        public string showyx(string str)
        {
            if (str == "1")
            {
                return "√";
            }
            return "";
        }
		#region Web窗体设计器生成的代码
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
            this.DataGrid.SortCommand += new DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
			this.Pager.PageChanged+=new Wuqi.Webdiyer.PageChangedEventHandler(this.PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void DataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// Clicking the column already sorted ascending flips it to descending; any other click
			// sorts that column ascending, e.g. from id DESC, clicking id gives id ASC and
			// clicking again gives id DESC. The page number is kept.
			if(ViewState["Sort1"].ToString() == e.SortExpression && ViewState["Sort2"].ToString() == "ASC")
			{
				ViewState["Sort2"] = "DESC";
			}
			else
			{
				ViewState["Sort1"] = e.SortExpression;
				ViewState["Sort2"] = "ASC";
			}

			BindGrid();
		}




		//绑定分页列表的函数
		public void BindGrid()
		{
            // Throws a NullReferenceException if the session holds no username; quotes are doubled
            // because the name goes into the SQL filter.
            string sqlUser = Session["username"].ToString().Replace("'", "''");
            ViewState["where"] = "username='" + sqlUser + "' or fromusername='" + sqlUser + "'";
            // The same filter is used for the page query and the count, so the pager's total
            // matches the rows it pages through.
            StoreProcedure.PageNation(
				DataGrid,
				Pager,
				"ord",
				int.Parse(ViewState["pagesize"].ToString()),  
				int.Parse(ViewState["pageno"].ToString()),
				ViewState["where"].ToString(),
                user.GetAllCount("select count(id) from ord where " + ViewState["where"].ToString()),
				ViewState["Sort1"].ToString() ,
				ViewState["Sort2"].ToString(),
				"order by ",
				"*"
				);
		}

		private void PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			// Stores the new page index, then rebinds with the current sort.
			ViewState["pageno"]=e.NewPageIndex;
			BindGrid();
		}


	}
}

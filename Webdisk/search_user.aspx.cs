/*
 * Lists registered users from the reg table with paging, sorting and a name search. Every handler
 * keeps the query state in ViewState: the where text, the sort column and direction, the page size
 * and the page number. Each one updates that state and then calls BindGrid, which passes it with a
 * matching row count to StoreProcedure.PageNation. Page_Load decides whether the grid is shown
 * from a config setting and the search key, and it rebuilds the where text on every request. The
 * first request also seeds the default sort and paging values. Checkbox mo switches between a
 * substring match and an exact match on uusername, and both add umark='1'.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Wuqi.Webdiyer;
namespace Webdisk
{
    /// <summary>
    /// search_user 搜索用户
    /// </summary>
    public class search_user : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DataGrid DataGrid;
        protected System.Web.UI.HtmlControls.HtmlInputText key;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.WebControls.Panel Panel1;
        protected System.Web.UI.WebControls.CheckBox mo;
        protected Wuqi.Webdiyer.AspNetPager Pager;
        protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;

        #region Load Event
        private void Page_Load(object sender, System.EventArgs e)
        {
            // When the list setting is anything other than "1", the grid and pager are shown only
            // once the filtered search key is non-empty; with "1" they are always shown.
            if ((Webdisk.DAL.Config.userlist != "1"))//判断管理员是否开通用户列表
            {
                if (Webdisk.DBUtility.Tools.SqlFilter(key.Value) == "")
                {
                    DataGrid.Visible = false;
                    Pager.Visible = false;
                }
                else
                {
                    DataGrid.Visible = true;
                    Pager.Visible = true;
                }
            }
            else
            {
                DataGrid.Visible = true;
                Pager.Visible = true;
            }
            // The filter is rebuilt on every request, postbacks included, so the where text
            // matches the current textbox and checkbox before any event handler binds.
            if (key.Value != "")
            {
                if (mo.Checked == true)
                {
                    ViewState["where"] = "uusername like '%" + Webdisk.DBUtility.Tools.SqlFilter(key.Value) + "%' and umark='1'";
                    BindGrid();
                }
                else
                {
                    ViewState["where"] = "uusername='" + Webdisk.DBUtility.Tools.SqlFilter(key.Value) + "' and umark='1'";
                    BindGrid();
                }
            }
            else
            {
                ViewState["where"] = "umark='1'";
            }
            // On the first request only, the default sort is id descending, the page size comes
            // from the configured line count and paging starts at page 1.
            if (!this.Page.IsPostBack)
            {
                ViewState["Sort1"] = "id";
                ViewState["Sort2"] = "DESC";
                ViewState["pagesize"] = int.Parse(Webdisk.DAL.Config.linecount);
                ViewState["pageno"] = 1;
                BindGrid();
            }
        }
        #endregion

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
            this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.AspNetPager_PageChanged);
            this.Submit2.ServerClick += new System.EventHandler(this.Button2_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// BindGrid uses this to count the matching rows for the pager's total.
        /// </summary>
        Webdisk.DAL.User ur = new Webdisk.DAL.User();
        #region 分页
        private void AspNetPager_PageChanged(object sender, Wuqi.Webdiyer.PageChangedEventArgs e)
        {
            // Stores the page the pager reports, then rebinds with the filter and sort left
            // unchanged.
            ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }
        #endregion

        #region sort 
        private void DataGrid_SortCommand(object sender, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            // Sorting by a new column starts ascending, and clicking the current column again
            // flips the direction. For example, from id DESC, clicking id gives id ASC, and then
            // clicking uusername gives uusername ASC.
            if (ViewState["Sort1"].ToString() != e.SortExpression)
            {
                ViewState["Sort1"] = e.SortExpression;
                ViewState["Sort2"] = "ASC";
            }
            else
            {
                if (ViewState["Sort2"].ToString() == "ASC")
                {
                    ViewState["Sort2"] = "DESC";
                }
                else
                {
                    ViewState["Sort2"] = "ASC";
                }
            }

            BindGrid();
        }
        #endregion

        #region 绑定数据集
        public void BindGrid()
        {
            // The count query uses the same where text as the page query, so the pager's total
            // agrees with the rows shown; an empty where counts the whole table.
            if (ViewState["where"].ToString() == "")
            {
                Webdisk.DAL.StoreProcedure.PageNation(DataGrid, Pager, "[reg]", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), ur.GetAllCount("select count(id) from reg"), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");
            }
            else
            {
                Webdisk.DAL.StoreProcedure.PageNation(DataGrid, Pager, "[reg]", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), ur.GetAllCount("select count(id) from reg where " + ViewState["where"].ToString()), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");
            }
        }
        #endregion

        #region 查询
        private void Button2_Click(object sender, System.EventArgs e)
        {
            // Wired to Submit2's server click. Each branch resets to page 1 so that a smaller
            // result set is never asked for a page beyond its end.
            if (key.Value != "")//查询关键字不为空
            {
                if (mo.Checked == true)
                {
                    ViewState["where"] = "uusername like '%" + Webdisk.DBUtility.Tools.SqlFilter(key.Value) + "%' and umark='1'";
                    ViewState["pageno"] = 1;
                    BindGrid();
                }
                else
                {
                    ViewState["where"] = "uusername='" + Webdisk.DBUtility.Tools.SqlFilter(key.Value) + "' and umark='1'";
                    ViewState["pageno"] = 1;
                    BindGrid();
                }
            }
            else//如果查询关键字为空则查询所有用户
            {
                ViewState["where"] = "umark='1'";
                ViewState["pageno"] = 1;
                BindGrid();
            }
        }
        #endregion

        #region DataGrid_ItemDataBound 事件处理
        private void DataGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            // Adds both mouse handlers to every row currently in the grid's Items, and each
            // handler calls the client-side over function.
            foreach (DataGridItem DataGridItem in DataGrid.Items)
            {
                DataGridItem.Attributes.Add("onmouseover", "over(this)");
                DataGridItem.Attributes.Add("onmouseout", "over(this)");
            }
        }
        #endregion
    }
}

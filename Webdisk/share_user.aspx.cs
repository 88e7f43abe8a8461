/*
 * Shows a sortable, paged grid of rows from the reg table that have umark='1', optionally narrowed
 * by a search key. Page_Load ends the response when no type query value is given. It then decides
 * grid visibility from Config.userlist, and on the first request seeds ViewState with the filter,
 * sort column, sort direction, page size and page number. The sort, pager and search handlers each
 * update those ViewState entries and call BindGrid. BindGrid passes them, along with a matching
 * row count, to StoreProcedure.PageNation to fill DataGrid and Pager. ViewState is the shared
 * state, so every handler depends on the first-request setup in Page_Load.
 */
namespace Webdisk
{
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using Webdisk.DAL;
    using Webdisk.DBUtility;
    using Webdisk.Model;
    using Wuqi.Webdiyer;
    

    public class share_user : Page
    {
        protected DataGrid DataGrid;
        protected HtmlInputButton Submit2;
        protected HtmlInputHidden HdnSelectedValues;
        protected HtmlInputText key;
        protected Button Button2;
        protected AspNetPager Pager;
        protected Label Label1;
        protected HtmlInputHidden type;
        
        /// <summary>
        /// Supplies the total row count that BindGrid hands to the pager.
        /// </summary>
        private User bll = new User();

        private void Page_Load(object sender, EventArgs e)
        {
            // Without a type value the response ends here, so nothing below runs.
            if (Request.QueryString["type"] == null) // 如果没有參数传入，强制关闭窗口
                Response.End();

            type.Value = Tools.SqlFilter(Request.QueryString["type"].ToString());
            // With Config.userlist other than "1", the grid and pager are hidden until a non-empty
            // search key is entered; with "1" they are always shown.
            if (Config.userlist != "1")
            {
                if (Tools.SqlFilter(key.Value) != "")
                {
                    DataGrid.Visible = true;
                    Pager.Visible = true;
                }
                else
                {
                    DataGrid.Visible = false;
                    Pager.Visible = false;

                }
            }
            else
            {
                DataGrid.Visible = true;
                Pager.Visible = true;
            }
            if (!Page.IsPostBack)
            {
                if (key.Value != "")
                {
                    // The key is passed through QuoteText before being spliced into the where
                    // text.
                    ViewState["where"] = "uusername='" + QuoteText(key.Value) + "' and umark='1'";
                    BindGrid();
                }
                else
                {
                    ViewState["where"] = "umark='1'";
                }
            }
            if (!Page.IsPostBack)
            {
                ViewState["Sort1"] = "id";
                ViewState["Sort2"] = "DESC";
                // Config.linecount must parse as an integer, or int.Parse throws.
                ViewState["pagesize"] = int.Parse(Config.linecount);
                ViewState["pageno"] = 1;
                BindGrid();
            }
        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN:该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit so that the Load and control handlers
            // are attached before those events fire.
            base.OnInit(e);
        }
        
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {    
            this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound1);
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChange);
            this.Submit2.ServerClick += new EventHandler(this.Submit2_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// 实现数据项的排序。
        /// </summary>
        private void DataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
        {
            // Clicking the current sort column flips its direction, while a different column
            // starts ascending. For example, id DESC, then a click on id gives id ASC, then a
            // click on another column gives that column ASC.
            if (ViewState["Sort1"].ToString() == e.SortExpression)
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
            else
            {
                ViewState["Sort1"] = e.SortExpression;
                ViewState["Sort2"] = "ASC";
            }
            BindGrid();
        }

        /// <summary> 
        /// 每次数据连接后更新CheckBox选择状态.
        /// </summary>
        private void DataGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
        { 
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
                return;
            
            //检测某一行是否已经被选择
            if (HdnSelectedValues.Value.IndexOf(((System.Web.UI.WebControls.Literal)(e.Item.Cells[1].FindControl("TitleShow"))).Text) >= 0)
            {   
                HtmlInputCheckBox ChkSelect= (HtmlInputCheckBox) (e.Item.Cells[0].FindControl("ChkSelect"));
                ChkSelect.Checked = true; //如果被选定，则选定该行的CheckBox
            }
        }
               
        private void Pager_PageChange(object sender, PageChangedEventArgs e)
        {
            // The new index is kept in ViewState so later sorts rebind the same page.
            ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }
    
        public void BindGrid()
        {
            // The count query reuses the same where text, so the pager total matches the filtered
            // rows.
            if (ViewState["where"].ToString() != "")
            {
                Webdisk.DAL.StoreProcedure.PageNation(DataGrid, Pager, "[reg]", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), bll.GetAllCount("select count(id) from reg where " + ViewState["where"].ToString()), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");
                return;
            }
            Webdisk.DAL.StoreProcedure.PageNation(DataGrid, Pager, "[reg]", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), bll.GetAllCount("select count(id) from reg"), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");
        }

        private void Submit2_ServerClick(Object sender, EventArgs e)
        {
            if (key.Value != "")
            {
                string text = QuoteText(key.Value);
                // Every column except recommend must equal the key exactly; recommend matches the
                // key anywhere inside it through LIKE.
                ViewState["where"] = "umark='1' and (uusername ='" + text + "' or realname='" + text + "' or url='" + text + "' or qq='" + text + "' or msn='" + text + "' or recommend like '%" + text + "%')";
            }
            else
            {
                ViewState["where"] = "umark='1'";
            }
            // Searching restarts at page 1 so a smaller result set is not asked for a page past
            // its end.
            ViewState["pageno"] = 1;
            BindGrid();
        }

        private static string QuoteText(string value)
        {
            // Any single quote left by Tools.SqlFilter is doubled, so a'b becomes a''b inside the
            // quoted SQL literal.
            return Tools.SqlFilter(value).Replace("'", "''");
        }

        /// <summary>
        /// This handler runs once per bound item, yet on each call it walks every row already in
        /// DataGrid.Items, so earlier rows get the attributes again.
        /// </summary>
        private void DataGrid_ItemDataBound1(object sender, DataGridItemEventArgs e)
        {
            //行绑定
            foreach (DataGridItem i in DataGrid.Items)
            {
                // Both mouse events call the same client function over(this).
                i.Attributes.Add("onmouseover", "over(this)");
                i.Attributes.Add("onmouseout", "over(this)");
            }

        }

    }
}

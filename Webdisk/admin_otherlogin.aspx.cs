/*
 * Lists the login table's records in a sortable, paged grid for administrators whose session flag
 * is empty or contains "b3". It also lets them filter by exact user name and delete selected rows
 * by id. Sort column, direction, page size, page number and filter are kept in ViewState, so each
 * postback handler changes one setting and then calls BindGrid to run the query again. Any other
 * session gets a not-authorized message and the response ends.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Webdisk
{
    /// <summary>
    /// 子账户登录记录
    /// </summary>
    public class admin_otherlogin : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DataGrid DataGrid;
        protected Wuqi.Webdiyer.AspNetPager Pager;
        protected System.Web.UI.WebControls.TextBox key;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.WebControls.Button btndel;
        protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;

        /// <summary>
        /// Shared data-access object: BindGrid uses it for the row count and btndel_Click uses it
        /// for the deletes.
        /// </summary>
        private Webdisk.DAL.User user = new Webdisk.DAL.User();

        protected void Page_Load(object sender, EventArgs e)
        {
            // 空权限标记是超级管理员(isadmin=1)，与其他管理页一样全部放行
            if (Session["adminabcdflag"] == null || Session["adminabcdflag"].ToString() == "" || Session["adminabcdflag"].ToString().IndexOf("b3") != -1)
            {
                // Defaults are set only on the first request; postbacks keep the ViewState values
                // that sorting and paging have changed.
                if (!this.Page.IsPostBack)
                {
                    ViewState["Sort1"] = "id";
                    ViewState["Sort2"] = "DESC";
                    // Page size comes from configuration text, and int.Parse throws if that text
                    // is not a whole number.
                    ViewState["pagesize"] = int.Parse(Webdisk.DAL.Config.linecount);
                    ViewState["pageno"] = 1;
                    // BindGrid rebuilds the filter from the search box on every call, so this
                    // value is replaced before the query runs.
                    ViewState["where"] = "root='1'";
                    BindGrid();
                }
            }
            else
            {
                // Response.End stops the page here, so no grid data is sent to an unauthorized
                // session.
                Response.Write(xml.GetStr("admin/notauthorized"));
                Response.End();
            }
        }

        /// <summary>
        /// 判断权限
        /// </summary>
        public string Show(string limit1, string limit2, string limit3, string limit4, string limit5, string limit6, string limit7, string limit8, string limit9, string limit10, string limit11, string limit12, string limit13, string limit14, string limit15)
        {
            string rs = "";
            // A flag counts as granted only when it is exactly "1". All fifteen granted gives the
            // no-limit label and none granted gives the all-prohibited label, so null or any other
            // text reads as not granted.
            if (limit1 == "1" && limit2 == "1" && limit3 == "1" && limit4 == "1" && limit5 == "1" && limit6 == "1" && limit7 == "1" && limit8 == "1" && limit9 == "1" && limit10 == "1" && limit11 == "1" && limit12 == "1" && limit13 == "1" && limit14 == "1" && limit15 == "1")
            {
                rs = xml.GetStr("admin_otherlogin/Nolimit");
            }
            else if (limit1 != "1" && limit2 != "1" && limit3 != "1" && limit4 != "1" && limit5 != "1" && limit6 != "1" && limit7 != "1" && limit8 != "1" && limit9 != "1" && limit10 != "1" && limit11 != "1" && limit12 != "1" && limit13 != "1" && limit14 != "1" && limit15 != "1")
            {
                rs = xml.GetStr("admin_otherlogin/Allprohibited");
            }
            else
            {
                // Each granted flag appends a comma and its label. For example, with flags 1 and 3
                // set, rs becomes ",<Adding label>,<Deleting label>" before the leading comma is
                // trimmed.
                if (limit1 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Adding");
                }
                if (limit2 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Modification");
                }
                if (limit3 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Deleting");
                }
                if (limit4 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Upload");
                }
                if (limit5 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Sharing");
                }
                if (limit6 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Download");
                }
                if (limit7 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Pickup");
                }
                if (limit8 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Uploadcode");
                }
                if (limit9 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Forwarding");
                }
                if (limit10 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/ZIP");
                }
                if (limit11 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Spacesetup");
                }
                if (limit12 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Buddyadding");
                }
                if (limit13 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Messagemanagement");
                }
                if (limit14 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Shortmessage");
                }
                if (limit15 == "1")
                {
                    rs += "," + xml.GetStr("admin_otherlogin/Chargingandupgradingspace");
                }

                // This branch is reached only when at least one flag is "1", so rs starts with a
                // comma here, and removing one character leaves a plain comma-separated list.
                if (rs.StartsWith(","))
                {
                    rs = rs.Remove(0, 1);
                }
            }
            return rs;
        }

        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent attaches Page_Load and the grid, pager and button handlers;
            // without this call none of them would run.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.AspNetPager1_PageChanged);
            this.Button2.Click += new System.EventHandler(this.Button2_Click);
            this.btndel.Click += new System.EventHandler(this.btndel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region 排序
        protected void DataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            // Clicking the current sort column flips its direction, while clicking another column
            // switches to that column in ascending order. For example, with id DESC active,
            // clicking id gives id ASC, and clicking username gives username ASC.
            if (ViewState["Sort1"].ToString() == e.SortExpression)
            {
                if (ViewState["Sort2"].ToString() == "ASC")
                {
                    this.ViewState["Sort2"] = "DESC";
                }
                else
                {
                    this.ViewState["Sort2"] = "ASC";
                }
            }
            else
            {
                ViewState["Sort1"] = e.SortExpression;
                this.ViewState["Sort2"] = "ASC";
            }
            BindGrid();
        }
        #endregion

        #region 分页处理
        protected void AspNetPager1_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
        {
            // Stores the page the pager asked for so BindGrid queries that page; sort and filter
            // settings in ViewState stay as they were.
            ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }
        #endregion

        #region 查询
        protected void Button2_Click(object sender, EventArgs e)
        {
            // BindGrid reads the filter from the search box itself, so the search button only
            // needs to run the query again.
            BindGrid();
        }
        #endregion


        #region 绑定数据
        /// <summary>
        /// 绑定数据
        /// </summary>
        public void BindGrid()
        {
            // A non-empty search matches the user name exactly, with single quotes doubled so the
            // text stays inside the SQL string literal. An empty box selects every row.
            if (key.Text != "")
            {
                ViewState["where"] = "username='" + key.Text.Replace("'", "''") + "'";
            }
            else
            {
                ViewState["where"] = "1=1";
            }
            // The same where text feeds both the paged query and the count query, so the pager's
            // total matches the rows it pages through.
            Webdisk.DAL.StoreProcedure.PageNation(DataGrid, Pager, "login", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), user.GetAllCount("select count(id) from login where " + ViewState["where"].ToString()), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");
            // Clearing the selection after each rebind keeps ids chosen before the refresh from
            // being sent with the next delete.
            HdnSelectedValues.Value = "";
        }
        #endregion

        #region 删除
        protected void btndel_Click(object sender, EventArgs e)
        {
            // An empty selection skips the deletes, but the log entry and the rebind below still
            // happen.
            if (this.HdnSelectedValues.Value != "")
            {
                string[] strs = null;
                strs = this.HdnSelectedValues.Value.Split(',');
                // The loop starts at index 1, so the first split element is never used. For a
                // value such as ",12,15", that element is the empty text before the first comma,
                // and ids 12 and 15 are deleted.
                for (int i = 1; i <= strs.Length - 1; i++)
                {
                    // Only entries made entirely of digits are put into the delete statement;
                    // anything else is skipped without a message.
                    if (System.Text.RegularExpressions.Regex.IsMatch(strs[i], "^\\d+$"))
                    {
                        user.ExeSql("delete from login where id=" + strs[i]);
                    }
                }
            }
            DAL.Admin a1 = new DAL.Admin();
            a1.WriteLog(xml.GetStr("admin_otherlogin/subaccounts"), xml.GetStr("admin_otherlogin/Delete"));
            BindGrid();
        }
        #endregion

    }
}

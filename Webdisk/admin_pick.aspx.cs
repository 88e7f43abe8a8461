/*
 * Admin page that lists AllPath rows carrying a non-empty pick code, optionally narrowed to one
 * exact username, in a sortable, paged DataGrid. Sort, page size and page number live in
 * ViewState. BindGrid rebuilds the SQL filter from scratch on every call, so each handler first
 * changes that state and then calls BindGrid. Cancel clears the codes of selected rows, delete
 * also calls DelFile for each row, and the date button purges codes picked at or before a chosen
 * date.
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
    /// 提取码
    /// </summary>
    public class admin_pick : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DataGrid DataGrid;
        protected Wuqi.Webdiyer.AspNetPager Pager;
        protected System.Web.UI.WebControls.TextBox key;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.WebControls.Button btncancel;
        protected System.Web.UI.WebControls.Button btndel;
        protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.WebControls.TextBox enddate;

        private Webdisk.DAL.User user = new Webdisk.DAL.User();
        protected void Page_Load(object sender, EventArgs e)
        {
            // 空权限标记是超级管理员(isadmin=1)，与其他管理页一样全部放行
            if (Session["adminabcdflag"] == null || Session["adminabcdflag"].ToString() == "" || Session["adminabcdflag"].ToString().IndexOf("c5") != -1)
            {
                // State is set only on the first request; on postbacks ViewState carries the sort
                // and page forward, and resetting it here would undo the user's choices.
                if (!this.Page.IsPostBack)
                {
                    ViewState["Sort1"] = "id";
                    ViewState["Sort2"] = "DESC";
                    ViewState["where"] = "";
                    // int.Parse throws if the linecount setting is not numeric, which fails the
                    // first page load.
                    ViewState["pagesize"] = int.Parse(Webdisk.DAL.Config.linecount);
                    ViewState["pageno"] = 1;
                    BindGrid();
                    enddate.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
                }
            }
            else
            {
                Response.Write(xml.GetStr("admin/notauthorized"));
                // Response.End stops the request after the refusal, so no other part of the page
                // runs.
                Response.End();
            }
        }

        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
        {
            // Handlers are wired before base.OnInit so they are attached before Load and the
            // postback events fire.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.AspNetPager1_PageChanged);
            this.Button2.Click += new System.EventHandler(this.Button2_Click);
            this.btncancel.Click += new System.EventHandler(this.btncancel_Click);
            this.btndel.Click += new System.EventHandler(this.btndel_Click);
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region 绑定数据
        /// <summary>
        /// 绑定数据
        /// </summary>
        public void BindGrid()
        {
            // The filter restarts from the pick-code base on each call, so an old username clause
            // never piles up. For example, key o'neil becomes username='o''neil'.
            ViewState["where"] = "not pickcode is null and pickcode<>''";
            if (key.Text != "")
            {
                ViewState["where"] = ViewState["where"].ToString() + " and username='" + key.Text.Replace("'", "''") + "'";
            }
            // The same where string feeds both the count query and the page query, so the pager's
            // total matches the rows it pages through.
            Webdisk.DAL.StoreProcedure.PageNation(DataGrid, Pager, "AllPath", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(), user.GetAllCount("select count(id) from AllPath where " + ViewState["where"].ToString()), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "id,UserName,Postion,FileName,PickCode,PickTime");
        }
        #endregion

        #region 排序
        protected void DataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            // Clicking the current column toggles the direction, so id DESC becomes id ASC. A
            // different column starts at ASC, and the page number is kept.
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
            ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }
        #endregion


        #region 取消
        protected void btncancel_Click(object sender, EventArgs e)
        {
            if (this.HdnSelectedValues.Value != "")
            {
                string[] strs = null;
                strs = this.HdnSelectedValues.Value.Split(',');
                // Starting at index 1 drops the first piece of the split; for a value such as
                // ",12,15" that piece is the empty text before the leading comma.
                for (int i = 1; i <= strs.Length - 1; i++)
                {
                    // Only all-digit ids pass this check, because each id is joined straight into
                    // the SQL text.
                    if (System.Text.RegularExpressions.Regex.IsMatch(strs[i], "^\\d+$"))
                    {
                        user.ExeSql("update AllPath set pickcode='' where id=" + strs[i]);
                        // Runs after the update, so the row is removed only if it is also unshared
                        // (share null or '0'); a shared row survives with just its code cleared.
                        user.ExeSql("delete from AllPath where id=" + strs[i] + " and (pickcode is null or pickcode='') and (share is null or share='0')");
                    }
                }
                BindGrid();
            }
        }
        #endregion

        #region 查询
        protected void Button2_Click(object sender, EventArgs e)
        {
            ViewState["pageno"] = 1;
            BindGrid();
        }
        #endregion

        #region 删除
        protected void btndel_Click(object sender, EventArgs e)
        {
            if (this.HdnSelectedValues.Value != "")
            {
                string[] strs = null;
                strs = this.HdnSelectedValues.Value.Split(',');
                DAL.AllPath allpath = new DAL.AllPath();
                for (int i = 1; i <= strs.Length - 1; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(strs[i], "^\\d+$"))
                    {
                        // DelFile receives the id while the AllPath row still exists, before its
                        // code is cleared and the row is possibly deleted.
                        allpath.DelFile(strs[i]);
                        user.ExeSql("update AllPath set pickcode='' where id=" + strs[i]);
                        user.ExeSql("delete from AllPath where id=" + strs[i] + " and (pickcode is null or pickcode='') and (share is null or share='0')");
                    }
                }
                BindGrid();
            }
        }
        #endregion

        #region 删除过时提取码
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (enddate.Text != "")
            {
                // Rows with a null share are deleted outright. A row whose share is '0' is not
                // null, so unlike in cancel it is kept and only loses its code in the next
                // statement.
                user.ExeSql("delete from allpath where share is null and picktime<='" + enddate.Text.Replace("'", "''") + "'");
                user.ExeSql("update allpath set pickcode='' where not share is null and picktime<='" + enddate.Text.Replace("'", "''") + "'");
                BindGrid();
            }
            else
            {
                // An empty date only writes an alert script and leaves the table and the grid
                // untouched.
                Response.Write("<script>alert('请选择时间！');</script>");
                return;
            }
        }
        #endregion
    }
}

/*
 * Lists the signed-in user's rows in the AllPath table that have a non-empty pick code, page by
 * page, and lets the user remove codes one at a time or in bulk. Sort column, sort direction,
 * filter, page size and page number live in ViewState, and every handler changes them and then
 * calls BindGrid to query again. Removing a code first blanks it, then deletes the row only when
 * it has no code and is not shared, so a shared file keeps its row and just loses its code.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Wuqi.Webdiyer;

namespace Webdisk
{
    public class codelist : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DataGrid DataGrid;
        protected System.Web.UI.WebControls.Button Button3;
        protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
        protected Wuqi.Webdiyer.AspNetPager Pager;
        protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;

        private Webdisk.DAL.User user=new Webdisk.DAL.User();
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // The login check runs on every request, postbacks included, before any handler acts.
            Webdisk.DAL.Level.GetLoginInfo();
            
            if (Page.IsPostBack)
                return;
            
            // The first view sorts by id in descending order, one page at a time, with the page
            // size taken from Config.linecount.
            ViewState["Sort1"] = "id";
            ViewState["Sort2"] = "DESC";
            ViewState["where"] = "";
            ViewState["pagesize"] = int.Parse(Config.linecount);
            ViewState["pageno"] = 1;
            BindGrid();
        }
        
        public void BindGrid()
        {
            // The filter is rebuilt on each bind, and the same text feeds the count query so that
            // the pager's total matches the rows shown.
            ViewState["where"]="username='"+Session["username"].ToString()+"' and not pickcode is null and pickcode<>''";

            StoreProcedure.PageNation(DataGrid,Pager,"AllPath",
            int.Parse(ViewState["pagesize"].ToString()), 
            int.Parse(ViewState["pageno"].ToString()), 
            ViewState["where"].ToString(),
            user.GetAllCount("select count(id) from AllPath where "+ViewState["where"].ToString()),
            ViewState["Sort1"].ToString(),
            ViewState["Sort2"].ToString(),
            "order by ","id,Postion,FileName,PickCode");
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
            this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_DeleteCommand);
            this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
            this.Submit2.ServerClick += new System.EventHandler(this.Button2_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
        
        private void DataGrid_SortCommand(object sender, DataGridSortCommandEventArgs e)
        {
            // Clicking the current sort column flips its direction; clicking a different column
            // starts it in ascending order.
            if (this.ViewState["Sort1"].ToString() == e.SortExpression)
            {
                if (this.ViewState["Sort2"].ToString() == "ASC")
                    this.ViewState["Sort2"] = "DESC";
                else
                    this.ViewState["Sort2"] = "ASC";
            }
            else
            {
                this.ViewState["Sort1"] = e.SortExpression;
                this.ViewState["Sort2"] = "ASC";
            }

            BindGrid();
        }

        private void DataGrid_DeleteCommand(object source, DataGridCommandEventArgs e)
        {
            Webdisk.DAL.Level.GetLoginInfo();
            
            // The row id is read from the grid's first cell.
            user.ExeSql("update AllPath set pickcode='' where username='"+Session["username"].ToString()+"' and id="+e.Item.Cells[0].Text);
            // The row is deleted only when it now has no code and is not shared, so a shared file
            // stays listed among the shared files.
            user.ExeSql("delete from AllPath where username='"+Session["username"].ToString()+"' and id="+e.Item.Cells[0].Text+" and (pickcode is null or pickcode='') and (share is null or share='0')");

            BindGrid();
        }

        private void Pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
        {
            ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }

        private void Button2_Click(object sender, System.EventArgs e)
        {
            if (HdnSelectedValues.Value != "")
            {
                Webdisk.DAL.Level.GetLoginInfo();
                string[] arr;
                arr = HdnSelectedValues.Value.Split(',');
                // The first element after the split is always skipped; for example ",12,15" splits
                // into "", "12" and "15", so ids 12 and 15 are processed. Entries that are not
                // numbers are ignored.
                for (int j = 1; j <= arr.Length - 1; j++)
                {
                    int id;
                    if (!int.TryParse(arr[j], out id))
                        continue;
                    user.ExeSql("update AllPath set pickcode='' where username='" + Session["username"].ToString() + "' and id=" + id.ToString());
                    user.ExeSql("delete from AllPath where username='"+Session["username"].ToString()+"' and id=" + id.ToString() + " and (pickcode is null or pickcode='') and (share is null or share='0')");
                }
                
                BindGrid();
            }
        }
        
        private void DataGrid_ItemDataBound(System.Object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            // Each bound item re-applies the client-side over(this) handlers to every row bound so
            // far.
            foreach (System.Web.UI.WebControls.DataGridItem di in DataGrid.Items)
            {
                di.Attributes.Add("onmouseover", "over(this)");
                di.Attributes.Add("onmouseout", "over(this)");
            }
        }
    }
}

/*
 * Pages, sorts and deletes rows of the shorturl table for an admin whose session flag allows "a9".
 * Sort column, sort direction, page size and page number live in ViewState. They are set on the
 * first load, changed by the sort, pager and delete handlers, and read by BindGrid on each rebind.
 * Rows can be removed by the ids collected in a hidden field, or all at once up to a chosen
 * usetime.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Wuqi.Webdiyer;
using System.Text.RegularExpressions;
namespace Webdisk
{
	public class admin_copyurl_see : System.Web.UI.Page
	{
        DAL.Other ot = new DAL.Other();
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected Wuqi.Webdiyer.AspNetPager Pager;
        protected System.Web.UI.WebControls.Button btndel;
		protected System.Web.UI.WebControls.TextBox usetime;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
        DAL.User user = new DAL.User();
        DAL.Admin admin = new DAL.Admin();

		private void Page_Load(object sender, System.EventArgs e)
		{
            if (Session["adminabcdflag"] == null)
            {
            }
            else
            {
                if (Session["adminabcdflag"].ToString() != "")
                {
                    if (Session["adminabcdflag"].ToString().IndexOf("a9") == -1)
                    {
                        Response.Write(xml.GetStr("admin/notauthorized"));
                        Response.End();
                    }
                }
            }
            if (!Page.IsPostBack)
            {
                // Clicking the date box calls the client-side CalendarWebControl script to pick a
                // value.
                this.usetime.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
                ViewState["Sort1"] = "id";
                ViewState["Sort2"] = "DESC";
                // int.Parse throws if DAL.Config.linecount is not an integer.
                ViewState["pagesize"] = int.Parse(DAL.Config.linecount);
                ViewState["pageno"] = 1;
                BindGrid();
            }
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
            this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
			this.btndel.Click += new System.EventHandler(this.btndel_Click);
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion


		private void btndel_Click(object sender, System.EventArgs e)
		{
            string[] del = null;
            if (HdnSelectedValues.Value != "")
            {
                del = HdnSelectedValues.Value.Split(',');
                // The loop starts at index 1, so the value is read as a list with a leading comma:
                // ",5,12" splits into "", "5" and "12", and ids 5 and 12 are deleted.
                for (int j = 1; j <= del.Length - 1; j++)
                {
                    // Only all-digit pieces are used; anything else is skipped silently.
                    if (Regex.IsMatch(del[j], @"^\d+$"))
                    {
                        user.ExeSql("delete from shorturl where id=" + del[j]);
                    }
                }
            }
			BindGrid();
            admin.WriteLog(xml.GetStr("admin_copyurl_see/addlab"),xml.GetStr("admin_copyurl_see/addlab"));
		}

		public void BindGrid()
		{
            // Passes the table, page size, page number, an empty filter, the total from count(id),
            // and the sort column and direction held in ViewState to PageNation along with
            // DataGrid and Pager.
            DAL.StoreProcedure.PageNation(DataGrid, Pager, "shorturl", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), "", user.GetAllCount("select count(id) from shorturl"), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");
            // The hidden field is cleared after each bind, so ids selected before a rebind are not
            // deleted again on a later click.
            HdnSelectedValues.Value = "";
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
            // The usetime text goes through ConvertSQL, and every row with usetime at or before it
            // is deleted.
            user.ExeSql("delete from shorturl where usetime<=" + user.ConvertSQL(this.usetime.Text));
			BindGrid();
            admin.WriteLog(xml.GetStr("admin_copyurl_see/addlab"),xml.GetStr("admin_copyurl_see/addlab"));
		}

        //排序
        private void DataGrid_SortCommand(object sender, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            // Clicking the current ASC column flips it to DESC, and any other click sorts
            // ascending. Clicking "title" twice gives ASC then DESC. pageno is left unchanged.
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
        //翻页
        private void Pager_PageChanged(object src, PageChangedEventArgs e)
        {
            ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }
	}
}

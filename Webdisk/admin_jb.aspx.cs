/*
 * Lists the rows of the jb table in a paged, sortable grid and lets an admin delete one row, a
 * checked set of rows, or every row. The sort column, sort direction, filter, page size and page
 * number are kept in ViewState. Page_Load sets them on the first request, and each handler changes
 * them and then calls BindGrid, which hands them to StoreProcedure.PageNation. Every delete is
 * followed by a rebind and a log entry through Admin.WriteLog.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class admin_jb : System.Web.UI.Page
	{
		User U=new User();
		Admin A=new Admin();
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.Button btnlock;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected System.Web.UI.WebControls.Button Button1;
		protected Wuqi.Webdiyer.AspNetPager Pager;

		#region 绑定函数

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// On a postback, a non-empty adminabcdflag without "a6" ends the response before any
			// handler runs. A missing or empty flag lets the postback through.
			if(this.Page.IsPostBack && Session["adminabcdflag"]!=null && Session["adminabcdflag"].ToString()!="" && Session["adminabcdflag"].ToString().IndexOf("a6")==-1)
			{
				Response.Write(xml.GetStr("admin/notauthorized"));
				Response.End();
			}
			if(!this.Page.IsPostBack)
			{
				// Both allowed branches set the same defaults: newest id first, no filter and page
				// 1. The page size is Config.linecount parsed as an int, so a non-numeric setting
				// throws here.
				if((Session["adminabcdflag"]==null)||(Session["adminabcdflag"].ToString()==""))
				{
					ViewState["Sort1"]="id";
					ViewState["Sort2"]="DESC";
					ViewState["where"]="";
					ViewState["pagesize"]=int.Parse(DAL.Config.linecount);
					ViewState["pageno"]=1;
					BindGrid();

					return;
				}
				else if(Session["adminabcdflag"].ToString().IndexOf("a6")!=-1)
				{
					ViewState["Sort1"]="id";
					ViewState["Sort2"]="DESC";
					ViewState["where"]="";
					ViewState["pagesize"]=int.Parse(DAL.Config.linecount);
					ViewState["pageno"]=1;
					BindGrid();

					return;
				}
				else
				{
					Response.Write(xml.GetStr("admin/notauthorized"));
					Response.End();
				}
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
			this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_DeleteCommand);
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
			this.btnlock.Click += new System.EventHandler(this.btnlock_Click);
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion		

		#region  版本兼容区

		/// <summary>
		/// 绑定数据表。改为在绑定之前，首先进行分页操作。
		/// </summary>
		public void BindGrid()
		{
			// The row total used for paging is counted over the whole jb table. The where string
			// stays empty unless some handler sets it.
			StoreProcedure.PageNation(DataGrid,Pager,"jb",int.Parse((ViewState["pagesize"]).ToString()),int.Parse(ViewState["pageno"].ToString()),ViewState["where"].ToString(),U.GetAllCount("select count(id) from jb"),ViewState["Sort1"].ToString(),ViewState["Sort2"].ToString(),"order by ","*");
    
		}

		#endregion	

		#region 排序，创建日期
		private void DataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// Clicking the column that is already sorted ascending flips it to DESC. Any other
			// click sorts ascending by the clicked column. Example: id DESC, then a click on id
			// gives id ASC, and a second click gives id DESC.
			if((ViewState["Sort1"].ToString()==e.SortExpression)&&(ViewState["Sort2"].ToString()=="ASC"))
			{
				ViewState["Sort2"]="DESC";
			}
			else
			{
				ViewState["Sort1"]=e.SortExpression;
				ViewState["Sort2"]="ASC";
			}
			BindGrid();
		}
		#endregion


		#endregion

		#region  页面事件

		#region 删除
		private void Pager_PageChanged(object sender,Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			// Storing the new index lets later sorts and deletes rebind the same page.
			ViewState["pageno"]=e.NewPageIndex;
			BindGrid();
		}
		private void DataGrid_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Cell 1 of the clicked row holds the id used both in the delete and in the log text.
			U.ExeSql("delete from jb where id="+e.Item.Cells[1].Text);
			BindGrid();
			A.WriteLog(xml.GetStr("admin_jb/complaints"),xml.GetStr("admin_jb/ID")+e.Item.Cells[1].Text+xml.GetStr("admin_jb/Complaining"));	
		}
		#endregion

		#region 选择性删除
		private void btnlock_Click(object sender, System.EventArgs e)
		{
			string[] arr;
			if(HdnSelectedValues.Value!="")
			{
				// The loop starts at index 1, so the first element is skipped. For example, ",5,7"
				// splits into "", "5", "7" and deletes rows 5 and 7. Entries that are not all
				// digits never reach the SQL.
				arr=HdnSelectedValues.Value.Split(",".ToCharArray());
				for(int i=1;i<=arr.Length-1;i++)
				{
					if(System.Text.RegularExpressions.Regex.IsMatch(arr[i],@"^\d+$"))
					{
						U.ExeSql("delete from jb where id="+arr[i]);
					}
				}
			}
			BindGrid();	
			// The log entry is written even when no row was selected.
			A.WriteLog(xml.GetStr("admin_jb/complaints"),xml.GetStr("admin_jb/Delete"));	
		}
		#endregion

		#region 全部删除
		private void Button1_Click(object sender, System.EventArgs e)
		{
			U.ExeSql("delete from jb");
			BindGrid();	
			A.WriteLog(xml.GetStr("admin_jb/complaints"),xml.GetStr("admin_jb/Empty"));	
		}
		#endregion

		#endregion

		
	}
}

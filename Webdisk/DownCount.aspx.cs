/*
 * Lists the logged-in user's download records from the DownShow table one page at a time through
 * an AspNetPager, with clickable column sorting. Sort column, direction, page size and page number
 * live in ViewState. Every handler changes one of them and calls BindGrid, which counts the
 * matching rows and passes everything to StoreProcedure.PageNation.
 */
namespace Webdisk
{
	using System;
	using System.Web ;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DAL;
	using Webdisk.Model;
	using System.Data.SqlClient;
	using System.Web.UI;
	using Wuqi.Webdiyer;
	using Level = Webdisk.DAL.Level;

	/// <summary>
	/// downcount 的摘要说明。
	/// </summary>
	public class downcount : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.Label lblcount;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		User user=new User();

		private void Page_Load(object sender, System.EventArgs e)
		{
			//在此处放置用户代码以初始化页面
			if(!this.Page.IsPostBack)
			{
				Level.GetLoginInfo();
				this.lblcount.Text=Config.Downcount;

				// Runs only on the first request and before the first count, so the row total
				// given to the pager excludes the removed records.
				this.user.DelDownCount(Session["username"].ToString(),Config.Downcount);//删除用户已经过期的下载记录

				// Defaults are newest first by id, page size from Config.linecount, and page 1.
				this.ViewState["Sort1"]="id";
				this.ViewState["Sort2"]="DESC";
				this.ViewState["where"]="";
				this.ViewState["pagesize"]=int.Parse(Config.linecount);
				this.ViewState["pageno"]=1;
				BindGrid();
			}
		}

		#region 绑定数据
		public void BindGrid()
		{
			// Single quotes in the user name are doubled so it stays inside the SQL string
			// literal. The same clause is rebuilt on each bind and feeds both the count and the
			// page query.
			this.ViewState["where"]="username='"+Session["username"].ToString().Replace("'","''")+"'";
			int rowscount=user.GetAllCount("select count(id) from DownShow where "+this.ViewState["where"].ToString());
			StoreProcedure.PageNation( this.DataGrid,this.Pager
				,"DownShow", int.Parse(this.ViewState["pagesize"].ToString()),int.Parse(this.ViewState["pageno"].ToString()), this.ViewState["where"].ToString(),rowscount,this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","*");
		}
		#endregion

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
			this.DataGrid.SortCommand+=new DataGridSortCommandEventHandler(DataGrid_SortCommand);
			this.DataGrid.ItemDataBound+=new DataGridItemEventHandler(DataGrid_ItemDataBound);
			this.Pager.PageChanged+=new PageChangedEventHandler(Pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region 直接排序
		private void DataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			// Clicking the current sort column flips between ASC and DESC; a different column
			// starts at ASC.
			if(this.ViewState["Sort1"].ToString()==e.SortExpression)
			{
				if(this.ViewState["Sort2"].ToString()=="ASC")
					this.ViewState["Sort2"]="DESC";
				else
					this.ViewState["Sort2"]="ASC";
			}
			else
			{
				this.ViewState["Sort1"]=e.SortExpression;
				this.ViewState["Sort2"]="ASC";
			}
			this.BindGrid();
		}
		#endregion


		#region 页面跳转页面改变事件处理
		private void Pager_PageChanged(object sender, PageChangedEventArgs e)
		{
			// Only the page number changes, so sort and filter carry over from ViewState.
			this.ViewState["pageno"]=e.NewPageIndex;
			this.BindGrid();
		}
		#endregion

		#region  SELECT鼠标控制 DataGrid_ItemDataBound
		private void DataGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			foreach(DataGridItem d in DataGrid.Items)
			{
				d.Attributes.Add("onmouseover","over(this)");
				d.Attributes.Add("onmouseout","over(this)");
			}
		}

		#endregion
	}

}

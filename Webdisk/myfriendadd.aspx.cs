/*
 * Shows the friend rows in the other direction from myfriend: those whose friendname column equals
 * the session user, optionally narrowed to one username typed in the search box. Page_Load,
 * paging, search and delete follow the same flow as myfriend. Each handler updates ViewState or
 * deletes a row, then calls BindGrid to query the current page and its total count.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DBUtility;
	using Webdisk.DAL;
    using Webdisk.Model;
    using Wuqi.Webdiyer;
    using Level = Webdisk.DAL.Level;

    /// <summary>
    /// myfriendadd 的摘要说明。
    /// </summary>
    public class myfriendadd : System.Web.UI.Page
    {
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		private User bll = new User();
		protected System.Web.UI.HtmlControls.HtmlInputText key;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button2;
		protected Wuqi.Webdiyer.AspNetPager Pager;

		private void Page_Load(object sender, System.EventArgs e)
		{
			//在此处放置用户代码以初始化页面
			Level.GetLoginInfo();
			if (!Page.IsPostBack)
			{
				// When a LoginOther cache entry exists, the login row matched by username and the
				// decrypted password cookie must have limit12 equal to "1"; otherwise the response
				// ends after the message.
				if(Cache["LoginOther" + Session["username"].ToString()]!=null)
				{
					Webdisk.DAL.Login LoginBll=new Webdisk.DAL.Login();
					DataRow item = LoginBll.GetShow(Session["username"].ToString(),Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key));
					if(item["limit12"].ToString()!="1")
					{
						Tools.info(xml.GetStr("myfriend/notauthorized"),0,"");
						Response.End();
					}
				}

			   this.ViewState["Sort1"] ="id";
				this.ViewState["Sort2"] ="DESC";

				this.ViewState["where"] = "";
				// The page size and page number kept in ViewState survive postbacks, so the pager
				// handler only has to replace pageno.
				this.ViewState["pagesize"] = int.Parse(Config.linecount);
				this.ViewState["pageno"] = 1;
            
				BindGrid();
			}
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
		
		
		private void InitializeComponent()
		{    
			this.DataGrid.DeleteCommand +=new DataGridCommandEventHandler(DataGrid_DeleteCommand);
			this.DataGrid.ItemDataBound +=new DataGridItemEventHandler(DataGrid_ItemDataBound);
			this.Pager.PageChanged +=new PageChangedEventHandler(Pager_PageChanged);
			this.Button2.ServerClick += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		public void BindGrid()
		{
			// The session user is matched against friendname here; the search then filters on
			// userName, the other end of each row.
			this.ViewState["where"] ="friendname='"+Session["username"].ToString()+"'";
			if(key.Value!="")
			{
				this.ViewState["where"]=this.ViewState["where"]+"and userName='"+key.Value.Replace("'","''")+"'";	
			}
                           
             // Both the page query and the count query use the where clause built above, so the
             // pager's total matches the rows shown.
             StoreProcedure.PageNation(DataGrid, Pager, "friend", int.Parse(this.ViewState["pagesize"].ToString()), int.Parse(this.ViewState["pageno"].ToString()), this.ViewState["where"].ToString(), bll.GetAllCount("select count(id) from friend where " + this.ViewState["where"].ToString()), this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), "order by ", "*");
		}

		private void DataGrid_DeleteCommand(object source, DataGridCommandEventArgs e) 
		{
            // Cells[0] of the clicked row supplies the id, so the grid's first column must hold
            // it.
            bll.ExeSql("delete from Friend where id=" + e.Item.Cells[0].Text);
			BindGrid();
		}

		private void Pager_PageChanged(Object sender, PageChangedEventArgs e)
		{
            this.ViewState["pageno"] = e.NewPageIndex;
			BindGrid();
		}

		
		private void Button2_Click(object sender, System.EventArgs e)
		{
			this.ViewState["pageno"]=1;
			BindGrid();
		}
		
		private void DataGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			// Each bound row gets the same over(this) client call for mouse enter and leave.
			foreach(DataGridItem item in DataGrid.Items)
			{
				item.Attributes.Add("onmouseover","over(this)");
				item.Attributes.Add("onmouseout","over(this)");
			}
		}
    }
}

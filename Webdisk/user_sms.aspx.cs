/*
 * Shows the signed-in user's messages in a sortable, paged grid, and moves selected messages to
 * the trash or deletes them. The request value type picks the folder. BindGrid builds the filter
 * from type and the session username, and every handler that changes the page, the sort or the
 * rows ends by calling it again. Type 1, type 4, and a missing or empty type list messages
 * addressed to the user; other values list messages the user sent. ShowType and
 * Submit1_ServerClick repeat this split. Sort column, direction, page size and page number live in
 * view state.
 */
using System;
using System.Data ;
using System.Text.RegularExpressions;
using Webdisk.DBUtility;
using Webdisk.DAL;
using Webdisk.Model;
using Level = Webdisk.DAL.Level;

namespace Webdisk
{
	public class user_sms : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox key;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.DropDownList friend;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		protected System.Web.UI.WebControls.Label curr;
		private User objBLL = new User();
		private void Page_Load(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			//检查是否有权限
			if (Cache["LoginOther" + Session["username"].ToString()] != null)
			{
				Login objUser = new Login();
				DataRow dr;
				dr=objUser.GetShow(Session["username"].ToString(), Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key)); 
				// Checked only when the cache holds a LoginOther entry for the user: the account
				// row is reloaded with the cookie password, and the page is refused unless limit14
				// is 1.
				if(dr["limit14"].ToString()!="1")
				 {
					Server.Transfer("message_err.aspx?info="+xml.GetStr("user_sms/notauthorized"),true);
					Response.End();
				 }
			}
			if (!this.Page.IsPostBack)
			{
				// 载入本页面时的事件处理代码
				this.ViewState["Sort1"] ="SendTime";
				this.ViewState["Sort2"]="DESC";
				this.ViewState["where"] = ""; 
				this.ViewState["pagesize"] =int.Parse (Webdisk.DAL.Config.linecount); 
				this.ViewState["pageno"] = 1; 
				BindGrid();
				if (Request["type"]!=null && Request["type"].ToString()!="")
				 {
					// Inbox and trash hide the third column and other folders hide the fourth;
					// with no type the third is hidden, as for the inbox.
					if(Tools.SqlFilter(Request["type"].ToString())=="1" || Tools.SqlFilter(Request["type"].ToString())=="4")	
						DataGrid.Columns[2].Visible=false ;
					else
						DataGrid.Columns[3].Visible=false ;

					// Sets the folder caption from the localized strings; a type outside 1 to 4
					// leaves curr unchanged.
					switch(Request["type"].ToString()) 
					{ 
					 case "1":  
	                     curr.Text = xml.GetStr("user_sms/Inbox");
						 break; 
					 case "2":  
	                     curr.Text = xml.GetStr("user_sms/sendsms");
						 break;
					 case "3":  
	                     curr.Text = xml.GetStr("user_sms/sendout");
						 break;
					 case "4":  
	                     curr.Text = xml.GetStr("user_sms/trash");
						 break;
					 default:
						 break;
					}
				 }
				else
					DataGrid.Columns[2].Visible=false ;
			}
		
		}

		public void BindGrid()
		{ 			 			
			// With no type the filter shows received messages of type 1. For example, type 3 gives
			// From_User equal to the user with type='3', and type 4 gives To_User with type='4'.
			if(Request["type"]==null || Tools.SqlFilter(Request["type"].ToString())=="")
			{
				this.ViewState["where"] = "To_User='"+Session["username"].ToString()+"' and type='1'";				 
			}
			else if(Tools.SqlFilter(Request["type"].ToString())!="" && Tools.SqlFilter(Request["type"].ToString())!="1" && Tools.SqlFilter(Request["type"].ToString())!="4")
				this.ViewState["where"] = "From_User='"+Session["username"].ToString()+"' and type='"+Tools.SqlFilter(Request["type"].ToString())+"'";
			else
				this.ViewState["where"] = "To_User='"+Session["username"].ToString()+"' and type='"+Tools.SqlFilter(Request["type"].ToString())+"'";

			StoreProcedure.PageNation(DataGrid, Pager, "message", int.Parse(this.ViewState["pagesize"].ToString()), int.Parse(this.ViewState["pageno"].ToString()), this.ViewState["where"].ToString(),objBLL.GetAllCount("select count(id) from message where "+this.ViewState["where"].ToString()),this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","*");
					 			  
		}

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
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_Sort);
			this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChange);
			this.Submit1.ServerClick += new System.EventHandler(this.Submit1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void DataGrid_Sort(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)	
		{
			// Clicking the column already sorted ascending flips it to descending; any other click
			// sorts that column ascending, including a click on the current column while it is
			// descending. Starting from SendTime DESC, two clicks on SendTime give ASC and then
			// DESC.
			if(this.ViewState["Sort1"].ToString()==e.SortExpression &&
				this.ViewState["Sort2"].ToString()=="ASC")
				this.ViewState["Sort2"]="DESC";
			else
			{
				this.ViewState["Sort1"]=e.SortExpression;
				this.ViewState["Sort2"]="ASC";
			}
			BindGrid();
		}

		public String ShowType(String ext)
		{
			String Type = "";

			// In the received and trash folders an empty ext gives the unread icon and anything
			// else the read icon. Types 3 and 2 get their own sent icons, and any other type
			// returns an empty string.
			if(Request["type"]==null)
			{
				if(ext=="")
					//未读信件
					Type = "<img src='pics/m_news.gif'>";
				else
					Type = "<img src='pics/m_olds.gif'>";
 
			}
			else if(Tools.SqlFilter(Request["type"].ToString())!="" && Tools.SqlFilter(Request["type"].ToString())!="1" && Tools.SqlFilter(Request["type"].ToString())!="4")
			{
				//已发送
				if(Request["type"].ToString()=="3")
				Type = "<img src='pics/m_issend_1.gif'>";
				else if(Request["type"].ToString()=="2") 
                    Type = "<img src='pics/m_issend_2.gif'>";
			}
 			else
			{
				if(Tools.SqlFilter(Request["type"].ToString())=="1")
				{
					if(ext=="")
						//未读信件
						Type = "<img src='pics/m_news.gif'>";
					else
						Type = "<img src='pics/m_olds.gif'>";
				}

				if(Tools.SqlFilter(Request["type"].ToString())=="4")
				{
					if(ext=="")
						//未读信件
						Type = "<img src='pics/m_news.gif'>";
					else
						Type = "<img src='pics/m_olds.gif'>";
				}
			}		

			return Type;
		}

		private void Pager_PageChange(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			this.ViewState["pageno"] = e.NewPageIndex; 
			BindGrid();
		}

		private void Submit1_ServerClick(object sender, System.EventArgs e)
		{
            int i;
			if(HdnSelectedValues.Value!="")
			{
			char[] splitChar = {','};
			string[] values;
			values = HdnSelectedValues.Value.Split(splitChar);

			string owner;
			// Received and trash rows must be addressed to the user, and sent rows must come from
			// the user; this clause is appended to every statement below.
			if(Request["type"]==null || Tools.SqlFilter(Request["type"].ToString())=="" || Tools.SqlFilter(Request["type"].ToString())=="1" || Tools.SqlFilter(Request["type"].ToString())=="4")
				owner = " and To_User='"+Session["username"].ToString()+"'";
			else
				owner = " and From_User='"+Session["username"].ToString()+"'";

                // Index 0 is skipped, as in the hidden value ',3,8', where '' comes first; only
                // all-digit entries are used.
                for (i = 1; i <= values.Length - 1; i++)
			{
 					if(Request["type"]==null || Tools.SqlFilter(Request["type"].ToString())=="" )
					{
						if(Regex.IsMatch(values[i],@"^\d+$"))
							objBLL.ExeSql("update message set type='4' where id="+values[i]+owner);
					}
					else
					{
						// Outside the trash a selected message is moved to type 4; inside the
						// trash it is deleted from the table.
						if(Tools.SqlFilter(Request["type"].ToString())!="4")
						{
							if(Regex.IsMatch(values[i],@"^\d+$"))
								objBLL.ExeSql("update message set type='4' where id="+values[i]+owner);
						}
						else
						{
							if(Regex.IsMatch(values[i],@"^\d+$"))
								objBLL.ExeSql("delete from message where id="+values[i]+owner);
						}
					}
			}
			
			}
			
			BindGrid();
		}

		private void DataGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{	// 捕获鼠标移动选中
			// Runs for each bound item and walks the grid's whole Items collection each time,
			// giving every row the same over(this) call for both mouse over and mouse out.
			foreach(System.Web.UI.WebControls.DataGridItem di in this.DataGrid.Items) 
			{ 
				di.Attributes.Add("onmouseover", "over(this)"); 
				di.Attributes.Add("onmouseout", "over(this)"); 
			} 		
		}
	}
}

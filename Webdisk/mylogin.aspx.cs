/*
 * Lists, pages and deletes the rows of the login table whose username equals the session user.
 * Access is checked on the first load only. A session with a LoginOther cache entry for its
 * username, or whose user lacks limit12, is transferred to the error page. Show turns fifteen flag
 * values from a row into one text for display, built from strings looked up through xml.GetStr.
 * Pager and delete events change ViewState or the table, then call BindGrid again.
 */
namespace Webdisk
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DAL;
	using Webdisk.DBUtility;
    using Webdisk.Model;
    using Wuqi.Webdiyer;
    using Level = Webdisk.DAL.Level;

    /// <summary>
    /// mylogin 的摘要说明。
    /// </summary>
    public class mylogin : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		private User bll = new User();
		protected Wuqi.Webdiyer.AspNetPager Pager;

		private void Page_Load(object sender, System.EventArgs e)
		{
            //在此处放置用户代码以初始化页面
            Level.GetLoginInfo();
            if (!Page.IsPostBack)
            {
                if (Cache["LoginOther" + Session["username"].ToString()] != null)
                {

                    // Passing true to Server.Transfer keeps the current form and query string for
                    // the error page.
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("mylogin/notauthorized"), true);
                    Response.End();
                }
                // Besides the LoginOther check, the user's own level must grant limit12.
                if (bll.GetUserLevelItem(Session["username"].ToString(), "limit12") != "1")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("mylogin/notauth"), true);
                    Response.End();
                }

                this.ViewState["Sort1"] = "id";
                this.ViewState["Sort2"] = "DESC";
                this.ViewState["where"] = "";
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
			this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
			this.Pager.PageChanged +=new PageChangedEventHandler(Pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		public void BindGrid()
		{
			// The where clause depends only on the session, so there is no search filter.
			this.ViewState["where"] ="username='"+Session["username"].ToString()+"'";
                           
            // The count query shares the where clause with the page query, which keeps the pager
            // total in line with the rows.
            StoreProcedure.PageNation(DataGrid, Pager, "login", int.Parse(this.ViewState["pagesize"].ToString()), int.Parse(this.ViewState["pageno"].ToString()), this.ViewState["where"].ToString(), bll.GetAllCount("select count(id) from login where " + this.ViewState["where"].ToString()), this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), "order by ", "*");
        }

		private void DataGrid_DeleteCommand(object source, DataGridCommandEventArgs e) 
		{
            // The row id comes from the text of the first cell, so that column must show it.
            bll.ExeSql("delete from login where id=" + e.Item.Cells[0].Text);
			BindGrid();
		}

		/// <summary>
		/// Each argument counts as set only when it equals "1" exactly. Any other value, including
		/// "" or null, counts as not set.
		/// </summary>
		public string Show(string lo1,string lu1,string lc1,string lr1,string ld1,string lsc1,string lf1,string lp1,string lw1,string lm1,string ll1,string ls1,string lch1,string lmc1,string lad)
		{
			string showstr="";
               
			// When all fifteen flags are set, one "no limit" text replaces the list.
			if(lo1=="1" && lu1=="1" && lc1=="1" && lr1=="1" && ld1=="1" && lsc1=="1" && lf1=="1" && lp1=="1" && lw1=="1" && lm1=="1" && ll1=="1" && ls1=="1" && lch1=="1" && lmc1=="1" && lad=="1")
			{
				showstr=xml.GetStr("mylogin/Nolimit");
			}
			else if(lo1!="1" && lu1!="1" && lc1!="1" && lr1!="1" && ld1!="1" && lsc1!="1" && lf1!="1" && lp1!="1" && lw1!="1" && lm1!="1" && ll1!="1" && ls1!="1" && lch1!="1" && lmc1!="1" && lad!="1")
			{
				showstr=xml.GetStr("mylogin/Allforbidden");
			}
			else
			{
				// Every set flag adds a comma and its label, in parameter order. For example, with
				// only lo1 and lc1 set, the text becomes "," plus the Add label, then "," plus the
				// Deleting label, and the first comma is trimmed below.
				if(lo1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Add");
				}
				if(lu1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Modifying");
				}
				if(lc1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Deleting");
				}
				if(lr1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Upload");
				}
				if(ld1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Sharing");
				}
				if(lsc1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Download");
				}
				if(lf1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/verificationcode");
				}
				if(lp1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/uploadcode");
				}
				if(lw1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Forwarding");
				}
				if(lm1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Compressing");
				}
				if(ll1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Settingthespace");
				}
				if(ls1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Adding");
				}
				if(lch1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/messages");
				}
				if(lmc1=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/shortmessage");
				}
				if(lad=="1")
				{
					showstr=showstr+","+xml.GetStr("mylogindetail/Rechargingandupgrading");
				}

				// Only the first label carries an unwanted leading comma; removing one character
				// leaves the list comma-separated.
				if(showstr.StartsWith(","))
					showstr=showstr.Remove(0,1);
			}
			return showstr;
		}

		private void Pager_PageChanged(Object sender, PageChangedEventArgs e)
		{
            // The new page index is stored before rebinding, because BindGrid reads pageno from
            // ViewState.
            this.ViewState["pageno"] = e.NewPageIndex;
			BindGrid();
		}

		private void DataGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			foreach(DataGridItem item in DataGrid.Items)
			{
				item.Attributes.Add("onmouseover","over(this)");
				item.Attributes.Add("onmouseout","over(this)");
			}
		}


	}
}

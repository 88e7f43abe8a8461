/*
 * Lists, filters and bulk-edits rows of the ord table. ViewState keeps the sort column, direction,
 * WHERE text, page size and page number across postbacks, and each handler changes that state or
 * the table and then calls BindGrid. BindGrid rebuilds the filter from the search controls, has
 * StoreProcedure.PageNation fill the grid and pager, and shows the money total for the same
 * filter. The bulk buttons act on ids held in a hidden field and write an admin log entry.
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
	public class admin_ord : System.Web.UI.Page
	{
		Webdisk.DAL.Other ot=new Webdisk.DAL.Other();
		Webdisk.DAL.User user=new Webdisk.DAL.User();
		Webdisk.DAL.Admin adm=new Webdisk.DAL.Admin();


		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Button btnlock;
		protected System.Web.UI.WebControls.Button btnunlock;
		protected System.Web.UI.WebControls.Button btnmark;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected System.Web.UI.WebControls.Button clear;
		protected System.Web.UI.HtmlControls.HtmlInputText key;
		protected System.Web.UI.WebControls.TextBox date1;
		protected System.Web.UI.WebControls.TextBox date2;
		protected System.Web.UI.WebControls.DropDownList state;
		protected System.Web.UI.WebControls.Label sum;


		private void Page_Load(object sender, System.EventArgs e)
		{
			// Only a non-empty flag lacking the a3 right is refused; without a session flag the
			// page runs.
			if(Session["adminabcdflag"]!=null)
			{
				if ((Session["adminabcdflag"].ToString() != "") && (Session["adminabcdflag"].ToString().IndexOf("a3") == -1))
				{
					Response.Write(Webdisk.xml.GetStr("admin/notauthorized"));
					Response.End();
				}
			}
			if(!this.Page.IsPostBack)
			{
				date1.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
				date2.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
				
				// First load sorts by id descending on page 1, with the page size read from
				// Config.linecount.
				this.ViewState["Sort1"] ="id" ;
                this.ViewState["Sort2"] ="DESC";
                this.ViewState["where"] ="";
                this.ViewState["pagesize"] = int.Parse (Webdisk.DAL.Config.linecount);
				this.ViewState["pageno"] =1;
				BindGrid();
		}
		}

		#region Web Form 設計工具產生的程式碼
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 此為 ASP.NET Web Form 設計工具所需的呼叫。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
		/// 這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{    
			
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
			this.btnlock.Click += new System.EventHandler(this.btnlock_Click);
			this.btnunlock.Click += new System.EventHandler(this.btnunlock_Click);
			this.btnmark.Click += new System.EventHandler(this.btnmark_Click);			
			this.clear.Click += new System.EventHandler(this.clear_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion



		private void Button2_Click(object sender, System.EventArgs e)
		{
			
			this.ViewState["where"] = "";
			
			BindGrid();
		}

		private void DataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			
			// Clicking the current sort column flips ASC to DESC and anything else to ASC; a new
			// column always starts ASC, e.g. two clicks on money give ASC then DESC.
			if (this.ViewState["Sort1"].ToString () == e.SortExpression)
			{
				if (this.ViewState["Sort2"].ToString () == "ASC")
				{
					this.ViewState["Sort2"] = "DESC";
				}
				else
				{
					this.ViewState["Sort1"] = e.SortExpression; 
					this.ViewState["Sort2"] = "ASC";
				} 
			}
			else
			{
				this.ViewState["Sort1"] = e.SortExpression; 
				this.ViewState["Sort2"] = "ASC";
			}
			BindGrid();
	}

		private void Pager_PageChanged(object sender, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			this.ViewState["pageno"] =e.NewPageIndex ;    
			BindGrid();
		}

		public void BindGrid() 
		{
		
			// The WHERE text is rebuilt from the filter controls on every call, so any value
			// stored in ViewState beforehand is replaced.
			this.ViewState["where"] = "";
			if (key.Value != "")
			{
				// Single quotes are doubled because the key is placed inside quoted literals.
				string keyValue = key.Value.Replace("'", "''");
				this.ViewState["where"] = this.ViewState["where"] + " and (username='" + keyValue + "' or ord='" + keyValue + "')";
			}
			if (date1.Text !="") 
			{
				this.ViewState["where"] = this.ViewState["where"] + " and [datetime]>=" + (user.ConvertSQL(date1.Text));
			}
			if (date2.Text !="") 
			{
				this.ViewState["where"] = this.ViewState["where"] + " and [datetime]<=" + (user.ConvertSQL(date2.Text));
			}
			if (state.SelectedValue=="1") 
			{
				this.ViewState["where"] = this.ViewState["where"] + " and done='1'";
			}
			if (state.SelectedValue=="2") 
			{
				this.ViewState["where"] = this.ViewState["where"] + " and done=''";
			}
			// Prefixing 1=1 lets each filter be appended as " and ..."; key bob with state 1 gives
			// 1=1 and (username='bob' or ord='bob') and done='1'. State 2 selects an empty done,
			// and other states add nothing.
			this.ViewState["where"] = "1=1"+this.ViewState["where"];

			// The same WHERE text feeds the row count used for paging and, below, the money total.
			Webdisk.DAL.StoreProcedure.PageNation(DataGrid,Pager,"ord",int.Parse (this.ViewState["pagesize"].ToString()),int.Parse (this.ViewState["pageno"].ToString()),this.ViewState["where"].ToString (),user.GetAllCount ("select count(id) from ord where " + this.ViewState["where"].ToString()),this.ViewState["Sort1"].ToString (),this.ViewState["Sort2"].ToString (),"order by ","*");
			HdnSelectedValues.Value="";
			sum.Text=Convert.ToString(user.GetAllCount("select sum(money) from [ord] where " + this.ViewState["where"].ToString()));
		}



		private void btnlock_Click(object sender, System.EventArgs e)
		{
			string[] selectedValueCollection=null; 
		
			if (HdnSelectedValues.Value!="")
			{
				selectedValueCollection = HdnSelectedValues.Value.Split(',');

				// The loop starts at index 1, skipping the first split element, so a value like
				// ,5,9 yields ids 5 and 9; any element that is not all digits is skipped, and each
				// remaining id is deleted.
				for (int i=1;i<=selectedValueCollection.Length-1;i++)
				{
			
					if (System.Text.RegularExpressions.Regex.IsMatch(selectedValueCollection[i],@"^\d+$")==true)
					{
						user.ExeSql("delete from ord where id=" + selectedValueCollection[i]);
					}
				}
			} 
			BindGrid();
			adm.WriteLog(Webdisk.xml.GetStr("admin_ord/orders"),Webdisk.xml.GetStr("admin_ord/Delete"));
		}

		/// <summary>
		/// Same selection handling as btnlock_Click, but sets done to '1' for each id.
		/// </summary>
		private void btnunlock_Click(object sender, System.EventArgs e)
		{
			string[] selectedValueCollection=null; 
		
			if (HdnSelectedValues.Value!="")
			{
				selectedValueCollection = HdnSelectedValues.Value.Split(',');

				for (int i=1;i<=selectedValueCollection.Length-1;i++)
				{
			
					if (System.Text.RegularExpressions.Regex.IsMatch(selectedValueCollection[i],@"^\d+$")==true)
					{
						user.ExeSql("update ord set done='1' where id=" + selectedValueCollection[i]);
					}
				}
			} 
			BindGrid();
			adm.WriteLog(Webdisk.xml.GetStr("admin_ord/orders"),Webdisk.xml.GetStr("admin_ord/Valid"));
		}

		/// <summary>
		/// Same selection handling as btnlock_Click, but sets done back to an empty string.
		/// </summary>
		private void btnmark_Click(object sender, System.EventArgs e)
		{
			string[] selectedValueCollection=null; 
		
			if (HdnSelectedValues.Value!="")
			{
				selectedValueCollection = HdnSelectedValues.Value.Split(',');

				for (int i=1;i<=selectedValueCollection.Length-1;i++)
				{
			
					if (System.Text.RegularExpressions.Regex.IsMatch(selectedValueCollection[i],@"^\d+$")==true)
					{
						user.ExeSql("update ord set done='' where id=" + selectedValueCollection[i]);
					}
				}
			} 
			BindGrid();
			adm.WriteLog(Webdisk.xml.GetStr("admin_ord/orders"),Webdisk.xml.GetStr("admin_ord/Invalid"));

		}

		/// <summary>
		/// Returns an empty string for null or empty input; otherwise the name from
		/// GetOrdLevelName.
		/// </summary>
		public string showtype(string str)
		{
			if (str!=null )
			{
				if (str!="")
				{
					return ot.GetOrdLevelName (str);
				}
			}
			return "";
		}
		/// <summary>
		/// Gives a check mark only for "1", so an empty done shows blank.
		/// </summary>
		public string showyx(string str)
		{
			if (str=="1")
			{
				return "√";
			}
			return "";
		}

		/// <summary>
		/// Deletes every order whose done is empty across the whole table, whatever the current
		/// filter or selection.
		/// </summary>
		private void clear_Click(object sender, System.EventArgs e)
		{
			user.ExeSql ("delete from ord where done=''");
			BindGrid ();
			adm.WriteLog(Webdisk.xml.GetStr("admin_ord/orders"),Webdisk.xml.GetStr("admin_ord/Delete"));
		}
}
}

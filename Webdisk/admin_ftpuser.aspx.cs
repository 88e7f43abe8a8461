/*
 * Admin page that lists FTP accounts from the UserAccounts table in a sorted, filtered grid of 20
 * rows per page, and changes those accounts in bulk. The sort column, sort direction, username
 * filter and current page are kept in ViewState and passed to StoreProcedure.PageNationFTP on
 * every rebind. Lock, unlock, delete and the MaxUsers, Expiration and QuotaMax edits act on the
 * usernames posted in HdnSelectedValues. When the all box is checked, the three edits act instead
 * on every row the current filter matches. Each action clears the affected cache entries, rebinds
 * the grid, empties the selection and writes an admin log entry.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Wuqi.Webdiyer;
using Webdisk.DAL;

namespace Webdisk
{
	public class admin_ftpuser : Page
	{
		protected DataGrid DataGrid;

		protected Wuqi.Webdiyer.AspNetPager Pager;

		protected TextBox key;

		protected Button Button2;

		protected Button btnlock;

		protected Button btnunlock;

		protected Button btndelete;

		/// <summary>
		/// Comma-separated usernames picked in the grid; every handler skips the first split
		/// element, so ",alice,bob" selects alice and bob.
		/// </summary>
		protected HtmlInputHidden HdnSelectedValues;

		protected Button Button1;

		protected Button Button3;

		protected Button Button4;

		protected TextBox MaxUsers;

		protected TextBox Expiration;

		protected TextBox QuotaMax;

		/// <summary>
		/// When checked, the MaxUsers, Expiration and QuotaMax edits ignore the selection and
		/// update every row matching the current filter.
		/// </summary>
		protected CheckBox all;

		private User user = new User();

		private DAL.Ftp ftp = new DAL.Ftp();

		private Admin admin = new Admin();

		private void Page_Load(object sender, EventArgs e)
		{
			// Refuses admins whose non-empty permission flag lacks "b4"; a missing or empty flag
			// passes this check, and Response.End stops the rest of the page from running.
			if (Session["adminabcdflag"] != null && Session["adminabcdflag"].ToString() != "" && Session["adminabcdflag"].ToString().IndexOf("b4") == -1)
			{
				base.Response.Write(xml.GetStr("admin/notauthorized"));
				base.Response.End();
			}
			try
			{
				// Defaults are set only on the first request (id descending, no filter, page 1);
				// postbacks reuse whatever the handlers later stored in ViewState.
				if (!this.Page.IsPostBack)
				{
					this.ViewState["Sort1"] = "id";
					this.ViewState["Sort2"] = "DESC";
					this.ViewState["where"] = "";
					this.ViewState["page"] = 1;
					StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, (int)this.ViewState["page"], "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
				}
			}
			catch
			{
				// Any failure while loading the first page replaces the grid with the FTP error
				// text and ends the response.
				base.Response.Write(xml.GetStr("admin_ftpuser/FTP"));
				base.Response.End();
			}
			// The confirmation prompts are attached on every request, so each batch button asks
			// before it posts back.
			btnlock.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_ftpuser/lock") + "');");
			btnunlock.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_ftpuser/unlock") + "');");
			btndelete.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_ftpuser/delete") + "');");
			Expiration.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			DataGrid.SortCommand += new DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
			Pager.PageChanged += new PageChangedEventHandler(this.Pager_PageChanged);
			Button2.Click += new System.EventHandler(this.Button2_Click);
			btnlock.Click += new System.EventHandler(this.btnlock_Click);
			btnunlock.Click += new System.EventHandler(this.btnunlock_Click);
			btndelete.Click += new System.EventHandler(this.btndelete_Click);
			Button1.Click += new System.EventHandler(this.Button1_Click);
			Button3.Click += new System.EventHandler(this.Button3_Click);
			Button4.Click += new System.EventHandler(this.Button4_Click);
			base.Load += new System.EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Clicking the column already sorted ascending flips it to descending; any other click
		/// sorts that column ascending. From the initial id DESC, clicking id gives id ASC, and a
		/// second click gives id DESC; the stored page is kept.
		/// </summary>
		private void DataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			if (this.ViewState["Sort1"].ToString() == e.SortExpression && this.ViewState["Sort2"].ToString() == "ASC")
			{
				this.ViewState["Sort2"] = "DESC";
			}
			else
			{
				this.ViewState["Sort1"] = e.SortExpression;
				this.ViewState["Sort2"] = "ASC";
			}
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, (int)this.ViewState["page"], "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
		}

		private void Button2_Click(object sender, EventArgs e)
		{
			if (key.Text != "")
			{
				// Exact username match, with single quotes doubled so a name like o'neil stays
				// inside the SQL string literal; this clause is reused later by the all-rows
				// edits.
				this.ViewState["where"] = "1=1 and username='" + key.Text.Replace("'", "''") + "'";
			}
			else
			{
				this.ViewState["where"] = "";
			}
			// A new search always requests page 1.
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, 1, "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
		}

		private void btnlock_Click(object sender, EventArgs e)
		{
			if (HdnSelectedValues.Value != "")
			{
				string[] values = HdnSelectedValues.Value.Split(',');
				// Passes 1 to UpdateAccounts for each selected username, then drops that user's
				// cached entries.
				for (int i = 1; i <= values.Length - 1; i++)
				{
					ftp.UpdateAccounts(1, values[i]);
					RemoveCache(values[i]);
				}
			}
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, 1, "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
			admin.WriteLog(xml.GetStr("admin_ftpuser/FTPUser"), xml.GetStr("admin_ftpuser/Lockuserbybatch"));
		}

		private void btnunlock_Click(object sender, EventArgs e)
		{
			if (HdnSelectedValues.Value != "")
			{
				string[] values = HdnSelectedValues.Value.Split(',');
				for (int i = 1; i <= values.Length - 1; i++)
				{
					// Same loop as locking, but passes 0 to UpdateAccounts.
					ftp.UpdateAccounts(0, values[i]);
					RemoveCache(values[i]);
				}
			}
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, 1, "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
			admin.WriteLog(xml.GetStr("admin_ftpuser/FTPUser"), xml.GetStr("admin_ftpuser/Unlockuserbybatch"));
		}

		private void btndelete_Click(object sender, EventArgs e)
		{
			if (HdnSelectedValues.Value != "")
			{
				string[] values = HdnSelectedValues.Value.Split(',');
				for (int i = 1; i <= values.Length - 1; i++)
				{
					ftp.DelAccounts(values[i]);
					RemoveCache(values[i]);
				}
			}
			// When the last page shows a single row, the grid index steps back: index 4 becomes 3,
			// while index 2 or below resets to 0.
			if (DataGrid.CurrentPageIndex == DataGrid.PageCount - 1)
			{
				if (DataGrid.Items.Count == 1)
				{
					if (DataGrid.CurrentPageIndex - 1 > 1)
					{
						DataGrid.CurrentPageIndex--;
					}
					else
					{
						DataGrid.CurrentPageIndex = 0;
					}
				}
			}
			// Unlike lock and unlock, the refetch uses the page stored in ViewState rather than
			// page 1.
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, (int)this.ViewState["page"], "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
			admin.WriteLog(xml.GetStr("admin_ftpuser/FTPUser"), xml.GetStr("admin_ftpuser/Deleteuserbybatch"));
		}

		/// <summary>
		/// Maps the expiration value "1980-01-01" to the localized no-limit text; any other string
		/// is shown unchanged, so the match depends on that exact text format.
		/// </summary>
		public string show1(string str)
		{
			if (str == "1980-01-01")
			{
				return xml.GetStr("admin_ftpuser/Nolimit");
			}
			return str;
		}

		/// <summary>
		/// "0" means no limit; otherwise the value is divided by 1024 twice using integer division,
		/// so "10485760" shows 10 and "1572864" shows 1. Non-numeric input makes Convert.ToInt64
		/// throw.
		/// </summary>
		public string show2(string str)
		{
			if (str == "0")
			{
				return xml.GetStr("admin_ftpuser/Nolimit");
			}
			return Convert.ToString(Convert.ToInt64(str) / 1024 / 1024);
		}

		/// <summary>
		/// Ticks a flag stored as either "1" or the boolean text "True"; anything else, including
		/// "0" and "False", renders blank.
		/// </summary>
		public string show3(string str)
		{
			if (str == "1")
			{
				return "√";
			}
			if (str == "True")
			{
				return "√";
			}
			return "";
		}

		/// <summary>
		/// Removes the cache entry keyed by the username itself plus seven keys built by prefixing
		/// it; any key not present is skipped.
		/// </summary>
		public void RemoveCache(string str)
		{
			if (base.Cache[str] != null)
			{
				base.Cache.Remove(str);
			}
			if (base.Cache["GetWebUrl" + str] != null)
			{
				base.Cache.Remove("GetWebUrl" + str);
			}
			if (base.Cache["GetAdv3" + str] != null)
			{
				base.Cache.Remove("GetAdv3" + str);
			}
			if (base.Cache["levelinfo2" + str] != null)
			{
				base.Cache.Remove("levelinfo2" + str);
			}
			if (base.Cache["levelinfo1" + str] != null)
			{
				base.Cache.Remove("levelinfo1" + str);
			}
			if (base.Cache["UserShow" + str] != null)
			{
				base.Cache.Remove("UserShow" + str);
			}
			if (base.Cache["UserLevel" + str] != null)
			{
				base.Cache.Remove("UserLevel" + str);
			}
			if (base.Cache["Userteam" + str] != null)
			{
				base.Cache.Remove("Userteam" + str);
			}
		}

		/// <summary>
		/// Empties the entire application cache; the all-rows edits use this because the usernames
		/// they touch are not listed one by one.
		/// </summary>
		public void RemoveAll()
		{
			System.Collections.IDictionaryEnumerator CacheEnum = base.Cache.GetEnumerator();
			while (CacheEnum.MoveNext())
			{
				string name = CacheEnum.Key.ToString();
				if (base.Cache[name] != null)
				{
					base.Cache.Remove(name);
				}
			}
		}

		private void Pager_PageChanged(object sender, PageChangedEventArgs e)
		{
			// Stores the new page so later sorts and deletes refetch that same page.
			this.ViewState["page"] = e.NewPageIndex;
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, (int)this.ViewState["page"], "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
		}

		private void Button1_Click(object sender, EventArgs e)
		{
			if (MaxUsers.Text == "")
			{
				// Empty input only shows an alert; the grid is still rebound and the log entry is
				// still written below.
				base.Response.Write("<script>alert('" + xml.GetStr("admin_ftpuser/inputmaxuser") + "')</script>");
			}
			else if (all.Checked)
			{
				if (this.ViewState["where"].ToString() != "")
				{
					// The search filter saved in ViewState becomes the where clause, so the update
					// touches exactly the rows the grid is filtered to, or the whole table when
					// there is no filter. Convert.ToInt64 throws FormatException on non-numeric
					// input.
					ftp.ExeSql("update UserAccounts set MaxUsers=" + Convert.ToInt64(MaxUsers.Text).ToString() + " where " + this.ViewState["where"].ToString());
				}
				else
				{
					ftp.ExeSql("update UserAccounts set MaxUsers=" + Convert.ToInt64(MaxUsers.Text).ToString());
				}
				RemoveAll();
			}
			else if (HdnSelectedValues.Value != "")
			{
				string[] values = HdnSelectedValues.Value.Split(',');
				for (int i = 1; i <= values.Length - 1; i++)
				{
					ftp.ExeSql("update UserAccounts set MaxUsers=" + Convert.ToInt64(MaxUsers.Text).ToString() + " where username='" + values[i].Replace("'", "''") + "'");
					RemoveCache(values[i]);
				}
			}
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, 1, "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
			admin.WriteLog(xml.GetStr("admin_ftpuser/FTPUser"), xml.GetStr("admin_ftpuser/editmaxuser"));
		}

		private void Button3_Click(object sender, EventArgs e)
		{
			if (Expiration.Text == "")
			{
				base.Response.Write("<script>alert('" + xml.GetStr("admin_ftpuser/inputdate") + "')</script>");
			}
			else if (all.Checked)
			{
				if (this.ViewState["where"].ToString() != "")
				{
					// The date is written as typed, with any single quotes doubled.
					ftp.ExeSql("update UserAccounts set Expiration='" + Expiration.Text.Replace("'", "''") + "' where " + this.ViewState["where"].ToString());
				}
				else
				{
					ftp.ExeSql("update UserAccounts set Expiration='" + Expiration.Text.Replace("'", "''") + "'");
				}
				RemoveAll();
			}
			else if (HdnSelectedValues.Value != "")
			{
				string[] values = HdnSelectedValues.Value.Split(',');
				for (int i = 1; i <= values.Length - 1; i++)
				{
					ftp.ExeSql("update UserAccounts set Expiration='" + Expiration.Text.Replace("'", "''") + "' where username='" + values[i].Replace("'", "''") + "'");
					RemoveCache(values[i]);
				}
			}
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, 1, "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
			admin.WriteLog(xml.GetStr("admin_ftpuser/FTPUser"), xml.GetStr("admin_ftpuser/editdate"));
		}

		private void Button4_Click(object sender, EventArgs e)
		{
			if (QuotaMax.Text == "")
			{
				base.Response.Write("<script>alert('" + xml.GetStr("admin_ftpuser/inputspace") + "')</script>");
			}
			else if (all.Checked)
			{
				if (this.ViewState["where"].ToString() != "")
				{
					// The entered number is stored as typed, while show2 displays this column
					// divided by 1048576.
					ftp.ExeSql("update UserAccounts set QuotaMax=" + Convert.ToInt64(QuotaMax.Text).ToString() + " where " + this.ViewState["where"].ToString());
				}
				else
				{
					ftp.ExeSql("update UserAccounts set QuotaMax=" + Convert.ToInt64(QuotaMax.Text).ToString());
				}
				RemoveAll();
			}
			else if (HdnSelectedValues.Value != "")
			{
				string[] values = HdnSelectedValues.Value.Split(',');
				for (int i = 1; i <= values.Length - 1; i++)
				{
					ftp.ExeSql("update UserAccounts set QuotaMax=" + Convert.ToInt64(QuotaMax.Text).ToString() + " where username='" + values[i].Replace("'", "''") + "'");
					RemoveCache(values[i]);
				}
			}
			StoreProcedure.PageNationFTP(DataGrid, Pager, "UserAccounts", 20, 1, "*", this.ViewState["Sort1"].ToString(), this.ViewState["Sort2"].ToString(), this.ViewState["where"].ToString());
			HdnSelectedValues.Value = "";
			admin.WriteLog(xml.GetStr("admin_ftpuser/FTPUser"), xml.GetStr("admin_ftpuser/editspace"));
		}
	}
}

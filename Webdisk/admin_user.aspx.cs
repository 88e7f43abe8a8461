/*
 * Runs an admin page that lists registered users in a sortable, paged grid and applies bulk
 * actions to them: lock or unlock, approve or unapprove, delete, empty storage, and change level,
 * group or expiry date. Users can also be sent a message or an email. The current filter, sort
 * field, sort direction, page size and page number live in ViewState, and BindGrid reads all of
 * them to redraw the grid. Each action works either on every row matching the stored filter (when
 * the "all" box is checked) or on the names in the hidden comma-separated field. Most actions then
 * evict cached entries for the affected users, write an admin log entry and rebind.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Webdisk.DAL;
using Webdisk.Model;
using Webdisk.DBUtility;

namespace Webdisk
{
	/// <summary>
	/// Code-behind for the user administration page; the protected fields are bound to controls of
	/// the same ID in the markup.
	/// </summary>
	public class admin_user : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.TextBox key;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected System.Web.UI.WebControls.Button Button8;
		protected System.Web.UI.WebControls.Button Button9;
		protected System.Web.UI.WebControls.Button Button4;
		protected System.Web.UI.WebControls.Button Button5;
		protected System.Web.UI.WebControls.Button Button10;
		protected System.Web.UI.WebControls.Button unlock;
		protected System.Web.UI.WebControls.Button mark;
		protected System.Web.UI.WebControls.Button delete;
		protected System.Web.UI.WebControls.Button clear;
		protected System.Web.UI.WebControls.Button btnlock;
		protected System.Web.UI.WebControls.Button btnmark;
		protected System.Web.UI.WebControls.Button btndelete;
		protected System.Web.UI.WebControls.Button btnclear;
		protected System.Web.UI.WebControls.Button btnunlock;
		protected System.Web.UI.WebControls.Button btnunmark;
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected System.Web.UI.WebControls.DropDownList level;
		protected System.Web.UI.WebControls.Button Button3;
		protected System.Web.UI.WebControls.TextBox enddate;
		protected System.Web.UI.WebControls.Button Button6;
		protected System.Web.UI.WebControls.Button Button7;
		protected System.Web.UI.WebControls.DropDownList team;
		protected System.Web.UI.WebControls.Button Button11;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
		protected System.Web.UI.HtmlControls.HtmlInputText Title;
		protected System.Web.UI.HtmlControls.HtmlTextArea Content;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary2;
		protected System.Web.UI.WebControls.Button btnsend;
		protected System.Web.UI.HtmlControls.HtmlInputButton sendsms;
		protected System.Web.UI.HtmlControls.HtmlInputButton sendmail;
		protected System.Web.UI.WebControls.CheckBox all;
		protected System.Web.UI.WebControls.Button Button12;
		protected System.Web.UI.WebControls.CheckBox mo;
		/// <summary>
		/// Pager control whose page-change event sets ViewState["pageno"]; BindGrid passes it to
		/// StoreProcedure.PageNation together with the row count.
		/// </summary>
		protected Wuqi.Webdiyer.AspNetPager Pager;

        /// <summary>
        /// Shared data-access instances used by the handlers for SQL updates, bulk operations and
        /// log writes.
        /// </summary>
        private Webdisk.DAL.User udal = new Webdisk.DAL.User();
        private Webdisk.DAL.Admin admindal = new Webdisk.DAL.Admin();
		
		/// <summary>
		/// Runs on every request, postbacks included, so the access check and the confirm-dialog
		/// wiring below always run before any button handler.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// An admin session value is required; without it the request is redirected to
			// index.aspx.
			if ((this.Session["adminabcd"] != null)&&(this.Session["adminabcd"].ToString() != ""))
			{
                if (Session["adminabcdflag"] != null)
                {
                    if (Session["adminabcdflag"].ToString() != "")
                    {
                        // A non-empty permission flag must contain "b1" or the response ends with
                        // the not-authorized text; a null or empty flag passes without this check.
                        if (Session["adminabcdflag"].ToString().IndexOf("b1") == -1)
                        {
                            Response.Write(xml.GetStr("admin/notauthorized"));
                            Response.End();
                        }
                    }

                }
                // The date box opens a client-side calendar on click, and its value is read later
                // by Button6_Click_1.
                enddate.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
				if (!this.Page.IsPostBack)
				{
					// A "sql" query parameter together with a saved admin search restores that
					// filter, prefixed with "1=1" so the saved text can begin with "and";
					// otherwise the filter is empty, meaning all rows.
					if (Request["sql"] != null && Session["adminsearch"] != null)
						ViewState["where"] = "1=1" + Session["adminsearch"].ToString();
					else
						ViewState["where"] = "";
					// Default order is id descending; DataGrid_SortCommand changes these two
					// values.
					ViewState["Sort1"] ="id";
					ViewState["Sort2"] ="DESC";
					// Config.linecount must parse as an integer or the first load throws.
					ViewState["pagesize"] =int.Parse(Config.linecount);
					ViewState["pageno"] = 1;
					BindGrid();
					
					Webdisk.DAL.Level levelDal = new Webdisk.DAL.Level();
					DataSet ds = levelDal.LevelAll();
					level.DataSource = ds.Tables[0].DefaultView;
					level.DataTextField = "level";
					level.DataValueField = "level";
					level.DataBind();
					
					Team teamDal = new Team();
					ds = teamDal.TeamAll();
					team.DataSource = ds.Tables[0].DefaultView;
					team.DataTextField = "Team";
					team.DataValueField = "Team";
					team.DataBind();
					ds.Dispose();
					// Inserts an extra first entry ahead of the bound group names, so index 0 is
					// not a group from the table.
					team.Items.Insert(0, xml.GetStr("admin_user/Notspecified"));
					if (Tools.isLength == "")
						process.GetVerKey();
				}
				
				// Each destructive button asks for browser confirmation first; returning false
				// from confirm cancels the postback.
				btnlock.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_user/lock") + "');");
				btnunlock.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_user/unlock") + "');");
				btnmark.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_user/approve") + "');");
				btnunmark.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_user/reject") + "');");
				btndelete.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_user/delete") + "');");
				btnclear.Attributes.Add("onclick", "return confirm('" + xml.GetStr("admin_user/empty") + "');");
			}
			else
				Response.Redirect("index.aspx");
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
			// Ties view state to the current session ID, so view state posted under another
			// session fails validation.
			ViewStateUserKey = Session.SessionID;
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.btnlock.Click += new System.EventHandler(this.Button4_Click);
			this.btnunlock.Click += new System.EventHandler(this.Button5_Click);
			this.btnmark.Click += new System.EventHandler(this.Button7_Click);
			this.btnunmark.Click += new System.EventHandler(this.Button10_Click);
			this.btndelete.Click += new System.EventHandler(this.Button3_Click);
			this.btnclear.Click += new System.EventHandler(this.Button6_Click);
			this.btnsend.Click += new System.EventHandler(this.btnsendsms_Click);
			this.Button12.Click += new System.EventHandler(this.Button12_Click);
			this.Button3.Click += new System.EventHandler(this.Button3_Click_1);
			this.Button11.Click += new System.EventHandler(this.Button11_Click);
			this.Button6.Click += new System.EventHandler(this.Button6_Click_1);
			this.sendsms.ServerClick += new System.EventHandler(this.sendsms_ServerClick);
			this.sendmail.ServerClick += new System.EventHandler(this.sendmail_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Search handler: builds the filter from the user-name box and resets to page 1, since the
		/// old page number may not exist in the new result.
		/// </summary>
		private void Button2_Click(object sender, System.EventArgs e)
		{
			if(key.Text!="")
			{
                // With "mo" checked the match is a contains-match through LIKE '%text%'; otherwise
                // it is an exact name match; an empty box clears the filter.
                if (mo.Checked)
                    ViewState["where"] = "1=1 and uusername like '%" + SqlSafe(key.Text) + "%'";
                else
				    ViewState["where"] = "1=1 and uusername='"+SqlSafe(key.Text)+"'";
			}
			else
			{
				ViewState["where"] ="";
			}
			ViewState["pageno"]=1;
			BindGrid();
		}


		/// <summary>
		/// Clicking the current sort column flips the direction, e.g. id DESC becomes id ASC;
		/// clicking a different column sorts it ascending.
		/// </summary>
		private void DataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			if (ViewState["Sort1"].ToString()==e.SortExpression)
			{
				if (ViewState["Sort2"].ToString()=="ASC")
					ViewState["Sort2"]="DESC";
				else
					ViewState["Sort2"]="ASC";
			}
			else
			{
				ViewState["Sort1"]=e.SortExpression;
				ViewState["Sort2"]="ASC";
			}
			BindGrid();
		}

		/// <summary>
		/// Lock handler; sets ulock to '1'. The lock, unlock, approve and unapprove handlers share
		/// the same all-versus-selected structure.
		/// </summary>
		private void Button4_Click(object sender, System.EventArgs e)
		{
			// 查找需要被锁定用户的名称
			//将要锁定的用户名保存到UserSelect数组中
			if(all.Checked)
			{
				// With "all" checked, the update runs on every row matching the stored filter, or
				// on the whole reg table if none is set. The entire cache is then cleared, because
				// the affected names are not known.
				if(ViewState["where"].ToString()!="")
					udal.ExeSql("update reg set ulock='1' where "+ViewState["where"].ToString());
				else
					udal.ExeSql("update reg set ulock='1'");
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					// The hidden field holds the selected names separated by commas, and the loop
					// starts at index 1, so element 0 is skipped: ",alice,bob" splits to "",
					// "alice", "bob" and updates alice and bob.
					userselect = HdnSelectedValues.Value.Split(',');
					
					for(int i=1;i<=userselect.Length-1;i++)
					{
						udal.ExeSql("update reg set ulock='1' where uusername='"+SqlSafe(userselect[i])+"'");
						// Evicts the user's cached entries so that later reads pick up the changed
						// flag.
						RemoveCache(userselect[i]);
					}
				}
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Lock"));
			BindGrid();
		}

		/// <summary>
		/// Unlock handler; the same flow as the lock handler, but it sets ulock to '0'.
		/// </summary>
		private void Button5_Click(object sender, System.EventArgs e)
		{
			//将要解锁的用户名保存到UserSelect数组中
			if(all.Checked)
			{
				if(ViewState["where"].ToString()!="")
					udal.ExeSql("update reg set ulock='0' where "+ViewState["where"].ToString());
				else
					udal.ExeSql("update reg set ulock='0'");
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					for(int i=1;i<=userselect.Length-1;i++)
					{
						udal.ExeSql("update reg set ulock='0' where uusername='"+SqlSafe(userselect[i])+"'");
						RemoveCache(userselect[i]);
					}
				}
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Unlock"));
			BindGrid();
		}


		/// <summary>
		/// Approve handler; sets umark to '1' for the filtered or selected users.
		/// </summary>
		private void Button7_Click(object sender, System.EventArgs e)
		{
			
			//将要审核的用户名保存到UserSelect数组中
			if(all.Checked)
			{
				if(ViewState["where"].ToString()!="")
					udal.ExeSql("update reg set umark='1' where "+ViewState["where"].ToString());
				else
					udal.ExeSql("update reg set umark='1'");
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					for(int i=1;i<=userselect.Length-1;i++)
					{
						udal.ExeSql("update reg set umark='1' where uusername='"+SqlSafe(userselect[i])+"'");
						RemoveCache(userselect[i]);
					}
				}
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Approve"));
			BindGrid();
		}

		/// <summary>
		/// Unapprove handler; sets umark to '0'.
		/// </summary>
		private void Button10_Click(object sender, System.EventArgs e)
		{
			//将要解审的用户名保存到UserSelect数组中
			if(all.Checked)
			{
				if(ViewState["where"].ToString()!="")
					udal.ExeSql("update reg set umark='0' where "+ViewState["where"].ToString());
				else
					udal.ExeSql("update reg set umark='0'");
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					for(int i=1;i<=userselect.Length-1;i++)
					{
						udal.ExeSql("update reg set umark='0' where uusername='"+SqlSafe(userselect[i])+"'");
						RemoveCache(userselect[i]);
					}
				}
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Unapprove"));
			BindGrid();
		}

		/// <summary>
		/// Delete handler; removes users' storage folders and their rows in reg, allpath, Friend,
		/// Message, DownShow, ly and login.
		/// </summary>
		private void Button3_Click(object sender, System.EventArgs e)
		{
			//将要删除的用户名保存到UserSelect数组中
			if(all.Checked)
			{
				// Bulk deletion of the filtered set goes through DelAll with the raw filter
				// string, which is empty when no search is active.
				udal.DelAll(ViewState["where"].ToString());
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					ServiceOut service=new ServiceOut();
					Webdisk.DAL.User userdal=new Webdisk.DAL.User();
					for(int i=1;i<=userselect.Length-1;i++)
					{
						try{
						
							// The folder is deleted locally when teams are not split across
							// servers or the user's team URL equals this host; otherwise the
							// team's remote ServiceOut is called with the encrypted admin
							// credentials.
							if (!Config.OutTeam || userdal.GetUserTeamURL(userselect[i])==Request.Url.Authority)
							{
								Directory.Delete(Other.GetPath(userselect[i]), true);
							}
							else
							{
								// Config.urlstr is pointed at the user's team server before each
								// remote call, so each user reaches their own server.
								Config.urlstr="http://"+userdal.GetUserTeamURL( userselect[i])+"/ServiceOut.asmx";
								service.Admin_DelUser(userselect[i],Tools.Encrypt(Session["adminabcd"] + "|" + Session["admindcba"] , Tools.Key));
							}
						}
						catch (IOException)
						{
						}
					    // An IOException from the folder deletion is swallowed above, so these
					    // database deletions still run for that user.
					    userdal.ExeSql("Delete from reg Where uusername='"+SqlSafe(userselect[i])+"'");
					    userdal.ExeSql("Delete from allpath Where username='"+SqlSafe(userselect[i])+"'");
					    userdal.ExeSql("Delete from Friend Where username='" + SqlSafe(userselect[i]) + "'");
					    userdal.ExeSql("delete from Message where From_User='" + SqlSafe(userselect[i]) + "' or To_User='" + SqlSafe(userselect[i]) + "'");
					    userdal.ExeSql("Delete from DownShow Where username='" + SqlSafe(userselect[i]) + "'");
					    userdal.ExeSql("Delete from ly Where username='"+SqlSafe(userselect[i])+"'");
					    userdal.ExeSql("Delete from login Where username='"+SqlSafe(userselect[i])+"'");
                        RemoveCache(userselect[i]);
				    }
					service.Dispose();
                }
			}
			// If the last page held only the deleted row, the grid index moves back. Index 3
			// becomes 2, but index 2 or 1 becomes 0, because the test is whether index minus 1 is
			// greater than 1.
			if (DataGrid.CurrentPageIndex == DataGrid.PageCount - 1 && DataGrid.Items.Count == 1)
			{
				if (DataGrid.CurrentPageIndex - 1 > 1)
					DataGrid.CurrentPageIndex = DataGrid.CurrentPageIndex - 1;
				else
					DataGrid.CurrentPageIndex = 0;
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Delete"));
			BindGrid();
		}

		/// <summary>
		/// Empty-storage handler; keeps the account but zeroes spacetotal, drops its allpath rows
		/// and deletes its folder.
		/// </summary>
		private void Button6_Click(object sender, System.EventArgs e)
		{
			//将荒废的用户名保存到UserSelect数组中
			if(all.Checked)
			{
				udal.ClearAll(ViewState["where"].ToString());
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					ServiceOut service=new ServiceOut();
					Webdisk.DAL.User userdal=new Webdisk.DAL.User();
					for(int i=1;i<=userselect.Length-1;i++)
					{
						// The database rows are reset before the folder is touched, so a failing
						// deletion (any exception is caught below) leaves the rows already
						// cleared.
						userdal.ExeSql("update reg set spacetotal=0 where uusername='"+SqlSafe(userselect[i])+"'");
						userdal.ExeSql("delete from allpath where username='"+SqlSafe(userselect[i])+"'");
						RemoveCache(userselect[i]);
						try{
							// Uses the same local-or-remote choice as deletion, but checks that
							// the local folder exists before deleting it.
							if (!Config.OutTeam || userdal.GetUserTeamURL(userselect[i])==Request.Url.Authority)
							{
								if (Directory.Exists(Other.GetPath(userselect[i])))
								{
									Directory.Delete(Other.GetPath(userselect[i]), true);
								}
							}
							else
							{
								Config.urlstr="http://"+userdal.GetUserTeamURL( userselect[i])+"/ServiceOut.asmx";
								service.Admin_DelUser(userselect[i],Tools.Encrypt(Session["adminabcd"] + "|" + Session["admindcba"] , Tools.Key));
							}
						}
						catch
						{
						}
				    }
					service.Dispose();
				}
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Empty"));
			BindGrid();
		}


		/// <summary>
		/// Group-change handler; assigns the selected team value through TeamAll2 for the filtered
		/// set or TeamAll for each selected name.
		/// </summary>
		private void Button11_Click(object sender, System.EventArgs e)
		{
			//将要修改用户组的用户名保存到UserSelect数组中
			if(all.Checked)
			{
				udal.TeamAll2(ViewState["where"].ToString(),team.SelectedValue);
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					for(int i=1;i<=userselect.Length-1;i++)
					{
						udal.TeamAll(userselect[i],team.SelectedValue);
						RemoveCache(userselect[i]);
					}
					// After the per-user evictions the whole cache is also cleared, so every
					// cached entry is dropped whenever a selection is present.
					RemoveAll();
				}
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/modifyusergroup"));
			BindGrid();
		}


		/// <summary>
		/// Stores the pager's new page index and rebinds; sort and filter are kept.
		/// </summary>
		private void Pager_PageChanged(object source, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			ViewState["pageno"]=e.NewPageIndex;
			BindGrid();
		}


		/// <summary>
		/// Formatting helpers return a check mark for "1" and an empty string for anything else,
		/// null included.
		/// </summary>
		public string showlock(string str)
		{
			if (str=="1")
				return "√";
			else
				return "";
		}
		public string showsh(string str)
		{
			if (str=="1")
				return "√";
			else
				return "";
		}

		/// <summary>
		/// Replaces the literal "1900-01-01" with the localized no-limit text and returns every
		/// other value unchanged.
		/// </summary>
		public string showsj(string str)
		{
			if (str=="1900-01-01")
				return xml.GetStr("admin_user/Nolimit");
			else
				return str;
		}

		/// <summary>
		/// Redraws the grid from ViewState: table reg, page size, page number, filter, total count,
		/// sort column and direction, and all columns.
		/// </summary>
		public void BindGrid()
		{
			// The count query gets a WHERE clause only when a filter is stored, so the pager's
			// total matches the rows the filter selects.
			if(ViewState["where"].ToString()!="")
				StoreProcedure.PageNation(DataGrid,Pager,"[reg]",int.Parse(ViewState["pagesize"].ToString()),int.Parse(ViewState["pageno"].ToString()),ViewState["where"].ToString(),udal.GetAllCount("select count(id) from reg where "+ViewState["where"].ToString()),ViewState["Sort1"].ToString(),ViewState["Sort2"].ToString(),"order by ","*");
			else
				StoreProcedure.PageNation(DataGrid,Pager,"[reg]",int.Parse(ViewState["pagesize"].ToString()),int.Parse(ViewState["pageno"].ToString()),ViewState["where"].ToString(),udal.GetAllCount("select count(id) from reg"),ViewState["Sort1"].ToString(),ViewState["Sort2"].ToString(),"order by ","*");
			// Clears the selection after every bind, so names ticked before a sort, page change or
			// action are not applied again.
			HdnSelectedValues.Value ="";
		}

		#region 批量发送短信

		/// <summary>
		/// Shows the panel holding the title and content inputs shared by the message and email
		/// senders; Button12_Click hides it.
		/// </summary>
		private void btnsendsms_Click(object sender, System.EventArgs e)
		{
			Panel1.Visible=true; 
		}

		private void Button12_Click(object sender, System.EventArgs e)
		{
			Panel1.Visible=false; 
		}

		/// <summary>
		/// Sends an internal message to the filtered or selected users, then hides the panel and
		/// logs the title.
		/// </summary>
		private void sendsms_ServerClick(object sender, System.EventArgs e)
		{
			if(all.Checked)
			{
				// The bulk path hands the filter, title and content to SmsAll.
				udal.SmsAll(ViewState["where"].ToString(),Title.Value,Content.Value);
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					for(int i=1;i<=userselect.Length-1;i++)
					{

                        // Each selected user gets one Message row with the localized system
                        // sender, the current time formatted by the server's culture as text, and
                        // Type '1'.
                        udal.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('" + SqlSafe(xml.GetStr("admin_user/Systemmessage")) + "','" + SqlSafe(userselect[i]) + "','" + SqlSafe(Title.Value) + "','" + SqlSafe(Content.Value) + "','" + DateTime.Now + "','1')");
					}
				}
			}
			Panel1.Visible=false; 
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Send") + Title.Value + xml.GetStr("admin_user/shortmessage"));
		}


		#endregion

		#region 批量发送邮件

		/// <summary>
		/// Emails the filtered or selected users through the configured mail server, then hides the
		/// panel and logs the title.
		/// </summary>
		private void sendmail_ServerClick(object sender, System.EventArgs e)
		{
			Webdisk.Model.reg user;
			if(all.Checked)
			{
				udal.MailAll(ViewState["where"].ToString(),Title.Value,Content.Value);
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					Webdisk.DAL.User userdal = new Webdisk.DAL.User();
					userselect = HdnSelectedValues.Value.Split(',');
					
                    for (int i = 1; i <= userselect.Length - 1; i++)
                    {
                        // Looks up each selected user's mail address and sends one message per
                        // user with the same title and content.
                        user = userdal.GetUserInfo(userselect[i]);
						Tools.SendMail(Config.Mailname,user.Mail,Title.Value,Content.Value,Config.Mailip,Config.Mailusername,Config.Mailpassword);
					}
				}
			}
			Panel1.Visible=false; 
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Send") + Title.Value + xml.GetStr("admin_user/email"));
		}
		#endregion

		#region 修改
		/// <summary>
		/// Level-change handler; updates the reg level and, for selected users, also their FTP
		/// account limits.
		/// </summary>
		private void Button3_Click_1(object sender, System.EventArgs e)
		{
			if(all.Checked)
			{
				if(ViewState["where"].ToString()!="")
					udal.ExeSql("update reg set [level]='"+SqlSafe(level.SelectedValue)+"' where "+ViewState["where"].ToString());
				else
					udal.ExeSql("update reg set [level]='"+SqlSafe(level.SelectedValue)+"'");
				RemoveAll();
			}
			else
			{
				string[] userselect=null;
				if(HdnSelectedValues.Value != "")
				{
					userselect = HdnSelectedValues.Value.Split(',');
					
					Ftp accountbll=new Ftp();
					Webdisk.DAL.Level leveldal=new Webdisk.DAL.Level();
					Webdisk.Model.Level      levelbll=new Webdisk.Model.Level();
					for(int i=1;i<=userselect.Length-1;i++)
					{
						udal.ExeSql("update reg set [level]='"+SqlSafe(level.SelectedValue)+"' where uusername='"+SqlSafe(userselect[i])+"'");
						RemoveCache(userselect[i]);
						// The level record is fetched inside the loop, but it always describes the
						// same selected level.
						levelbll=leveldal.GetLevelInfo(level.SelectedValue);

							// FTP settings change only when the level's ftp field is "1"; its rate
							// sets both the upload and download caps.
							if(levelbll.ftp == "1")
							{
								if(levelbll.Spacesize==0)
								{
									accountbll.ExeSql("update UserAccounts set MaxUp="+levelbll.rate+",MaxDown="+levelbll.rate+",QuotaEnable=0,Groups='"+SqlSafe(level.SelectedValue)+"' where UserName='"+SqlSafe(userselect[i])+"'");
								}
								else
								{
									// A nonzero Spacesize becomes the quota multiplied by
									// 1024*1024, e.g. 100 gives 104857600; a Spacesize of 0 turns
									// the quota off instead.
									accountbll.ExeSql("update UserAccounts set MaxUp="+levelbll.rate+",MaxDown="+levelbll.rate+",QuotaEnable=1,QuotaMax="+Convert.ToString(long.Parse(levelbll.Spacesize.ToString())*1024*1024)+",Groups='"+SqlSafe(level.SelectedValue)+"' where UserName='"+SqlSafe(userselect[i])+"'");
								}
							}	
					}
				}
			}
			admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/Modify"));
			BindGrid();
		}
		#endregion

		#region 修改有效期
		/// <summary>
		/// Expiry-date handler; writes the date-box text into EndDate for the filtered or selected
		/// users.
		/// </summary>
		private void Button6_Click_1(object sender, System.EventArgs e)
		{
            // An empty box only shows an alert; the log entry and rebind after the if/else still
            // run.
            if (enddate.Text == "")
            {
                Response.Write("<script>alert('" + xml.GetStr("admin_user/enter") + "')</script>");
            }
            else
            {
                if (all.Checked)
                {
                    if (ViewState["where"].ToString() != "")
                    {
                        udal.ExeSql("update reg set EndDate='" + SqlSafe(enddate.Text) + "' where " + ViewState["where"].ToString());
                    }
                    else
                    {
                        udal.ExeSql("update reg set EndDate='" + SqlSafe(enddate.Text) + "'");
                    }
                    RemoveAll();
                }
                else
                {
                    string[] userselect = null;
                    if (HdnSelectedValues.Value != "")
                    {
                        userselect = HdnSelectedValues.Value.Split(',');
                        for (int i = 1; i <= userselect.Length - 1; i++)
                        {
                            udal.ExeSql("update reg set EndDate='" + SqlSafe(enddate.Text) + "' where uusername='" + SqlSafe(userselect[i]) + "'");
                            RemoveCache(userselect[i]);
                        }
                    }
                }
            }
            admindal.WriteLog(xml.GetStr("admin_user/manage"), xml.GetStr("admin_user/modifyvalidity"));
            BindGrid();
		}

		#endregion

        /// <summary>
        /// Evicts the cache entry keyed by the bare user name plus seven more keyed by prefixes
        /// followed by the name; a missing key is skipped.
        /// </summary>
        public void RemoveCache(string str)
        {
            if (Cache[str] != null)
            {
                Cache.Remove(str);
            }
            if (Cache["UserShow" + str] != null)
            {
                Cache.Remove("UserShow" + str);
            }
            if (Cache["levelinfo1" + str] != null)
            {
                Cache.Remove("levelinfo1" + str);
            }
            if (Cache["levelinfo2" + str] != null)
            {
                Cache.Remove("levelinfo2" + str);
            }
            if (Cache["GetAdv3" + str] != null)
            {
                Cache.Remove("GetAdv3" + str);
            }
            if (Cache["GetWebUrl" + str] != null)
            {
                Cache.Remove("GetWebUrl" + str);
            }
            if (Cache["UserLevel" + str] != null)
            {
                Cache.Remove("UserLevel" + str);
            }
            if (Cache["Userteam" + str] != null)
            {
                Cache.Remove("Userteam" + str);
            }
        }

        /// <summary>
        /// Clears the whole application cache, entries from other pages included, by removing every
        /// key the enumerator yields.
        /// </summary>
        public void RemoveAll()
        {
            System.Collections.IDictionaryEnumerator myEnumerator = Cache.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                string cacheKey = myEnumerator.Key.ToString();
                // An entry that expired between enumeration and lookup reads as null and is
                // skipped.
                if (Cache[cacheKey] == null)
                    continue;
                Cache.Remove(cacheKey);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null is returned unchanged.
        /// </summary>
        private static string SqlSafe(string value)
        {
            if (value == null)
                return value;
            return value.Replace("'", "''");
        }
	}
}

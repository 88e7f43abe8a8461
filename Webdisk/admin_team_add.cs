/*
 * Adds a team, or edits one when Request["id"] is present. In edit mode the first load fills the
 * form from the team row and keeps the original name and path in hidden fields. Editing moves the
 * directory when the path changed, updates the row by the original name, reloads config and
 * empties the cache. Adding creates the directory unless the team has another domain, then inserts
 * the row.
 */
namespace Webdisk {
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.IO;
	using System.Collections;
    using Webdisk.DBUtility;
	using Webdisk.DAL;

	public class admin_team_add : System.Web.UI.Page {
        protected TextBox spacesize;
        protected TextBox uploadsize;
        protected DropDownList TeamList;
		protected System.Web.UI.WebControls.TextBox TeamMemo;
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
		protected System.Web.UI.WebControls.TextBox TeamPath;
		protected System.Web.UI.WebControls.TextBox TeamURL;
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator3;
		protected System.Web.UI.WebControls.TextBox Team;
		protected System.Web.UI.WebControls.Label add;
		protected System.Web.UI.WebControls.Button Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden1;
		protected System.Web.UI.WebControls.CheckBox TeamHide;
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidpath;
        Team dal_team = new Team();
        Webdisk.Model.team teamModel = new Webdisk.Model.team();
        User dal_user = new User();

		void Page_Load(object sender, System.EventArgs e)
		{
			 if (Session["adminabcdflag"]!=null)
			{
				if (Session["adminabcdflag"].ToString()!="")
				{
					if (Session["adminabcdflag"].ToString().IndexOf("b6")==-1)
					{
                        Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}
			if (!Page.IsPostBack)
			{
				if (Request["id"]!=null)
				{
                    add.Text = xml.GetStr("admin_level_add/edit");
                    Submit1.Text = xml.GetStr("admin_level_add/edit");
					// Convert.ToInt16 throws for a non-numeric id or one above 32767.
					DataRow row=dal_user.GetTeamShow(System.Convert.ToInt16(Request["id"]));
					Team.Text=row["Team"].ToString();
					TeamMemo.Text=row["TeamMemo"].ToString();
					TeamPath.Text=row["TeamPath"].ToString();
					TeamURL.Text=row["TeamURL"].ToString();
					if (row["TeamHide"].ToString()=="1")
					{
						TeamHide.Checked=true;
					}
					// Hidden1 and Hidpath keep the loaded name and path. This lets the submit find
					// the row by its old name and locate the old directory.
					Hidden1.Value=Team.Text;
					Hidpath.Value=TeamPath.Text;
				}
			}
		}

		#region Web Form
		
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		
		private void InitializeComponent()
		{    
			this.Submit1.Click += new System.EventHandler(this._Submit1_Click);
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void _Submit1_Click(object sender, System.EventArgs e)
		{
			// For example, teams/a becomes teams/a/. Paths saved through this page therefore end
			// in '/', so an unchanged path compares equal to Hidpath below.
			if (TeamPath.Text.EndsWith("/")==false)
			{
				TeamPath.Text+="/";//当没输入斜杠时补一个斜杠
			}
			teamModel.Team=Team.Text.Trim();
			teamModel.TeamPath=TeamPath.Text.Trim();
			if (TeamURL.Text.Trim()=="")//当没输入域名时自动填此域名
			{
				// Request.Url.Authority is the host, plus the port when it is not the default.
				teamModel.TeamURL=Request.Url.Authority;
			}
			else
			{
				teamModel.TeamURL=TeamURL.Text.Trim();
			}
			teamModel.TeamMemo=TeamMemo.Text.Trim();
			if (TeamHide.Checked)
			{
				teamModel.TeamHide="1";
			}
            //修改
			if (Request["id"]!=null)//如果编辑时修改了路径，自动移动目录
			{
				// After a successful Move the paths still differ, so the second pass finds the
				// target existing and breaks. The loop therefore runs at most twice. If the target
				// already exists, nothing is moved and the new path is saved as is.
				while (Hidpath.Value!=TeamPath.Text)//当路径有改变时执行
				{
					try
					{
						if (Directory.Exists(TeamPath.Text)==false)
						{
							Directory.Move(Hidpath.Value,TeamPath.Text);
						}
						else
						{
							break;
						}
					}
					catch
					{
						//目录没有移走时不保存新路径
						Webdisk.DBUtility.Tools.info(xml.GetStr("admin_team_add/failed"),0);
						return;
					}
				}
                // The original name from Hidden1 is passed so that a renamed team still matches
                // its row.
                dal_team.UpdateTeam(teamModel, Hidden1.Value);
                Config cc = new Config();
                cc.GetConfig();
                // Every cache entry is removed, not only team entries.
                IDictionaryEnumerator CacheEnum = Cache.GetEnumerator();
                while (CacheEnum.MoveNext())
                {
                    String Key = CacheEnum.Key.ToString();
                    if (Cache[Key] != null)
                    {
                        Cache.Remove(Key);
                    }
                }
                Admin dal_admin = new Admin();
                dal_admin.WriteLog(xml.GetStr("admin_team_add/teamadmin"), xml.GetStr("admin_team_add/editteam") + Team.Text.Trim());
				Webdisk.DBUtility.Tools.info(xml.GetStr("admin_team_add/Successfullymodified"),2,"admin_team.aspx");
			}
            //添加
			else
			{
				xml xml_cs=new xml();
				// Short-circuit: with a URL other than the current host, CreatePath is never
				// called. With a blank URL, CreatePath(teams/a/) must succeed before the row is
				// inserted.
				if (((TeamURL.Text!="") && (TeamURL.Text!=Request.Url.Authority)) || xml_cs.CreatePath(TeamPath.Text.Trim()))
				{
                    dal_team.AddTeam(teamModel);
					Admin dal_admin=new Admin();
                    dal_admin.WriteLog(xml.GetStr("admin_team_add/Addagroup"), xml.GetStr("admin_team_add/Addagroup") + Team.Text.Trim());
                    Webdisk.DBUtility.Tools.info(xml.GetStr("admin_team_add/Successfullyadded"), 2, "admin_team.aspx");
				}
				else
				{
                    // On failure the alert reloads a blank add form.
                    Response.Write("<script>alert('" + xml.GetStr("admin_team_add/failed") + "');window.location='admin_team_add.aspx'</script>");
				}
			}
		}

	}
}

/*
 * Serves an admin form that creates or edits a row in the gg table, holding a title, content, a
 * guest flag and comma-delimited lists of selected levels and teams. On the first request,
 * Page_Load fills the level and team checkbox lists from the DAL. When an id is in the request, it
 * also loads that row and restores the form from it. On postback, Submit1_Click turns the
 * selections into delimited strings and runs an update or an insert through Other.ExeSql. It then
 * writes an admin log entry, calls Tools.info with admin_gg.aspx, and removes entries from the
 * application cache.
 */
namespace Webdisk
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Web.UI.WebControls;

    public class admin_gg_add : System.Web.UI.Page
    {
        protected Label add;
        /// <summary>
        /// Shared by both handlers: it reads the row for editing and runs the save SQL.
        /// </summary>
        private Webdisk.DAL.Other other = new Webdisk.DAL.Other();
        protected CheckBoxList level;
        protected CheckBoxList team;
        protected TextBox title;
        protected TextBox content;
        protected Button Submit1;
        protected CheckBox guest;

        private void Page_Load(object sender, EventArgs e)
        {
            // The page is refused only when the session flag is set, non-empty and does not
            // contain "f2". A null or empty flag passes this check, and Response.End stops the
            // rest of the page for refused requests.
            if (((Session["adminabcdflag"] != null) && (Session["adminabcdflag"].ToString() != "")) && (Session["adminabcdflag"].ToString().IndexOf("f2") == -1))
            {
                base.Response.Write(xml.GetStr("admin/notauthorized"));
                base.Response.End();
            }
            // The lists are bound only on the first request, so selections posted back by the user
            // are not overwritten before Submit1_Click reads them.
            if (!base.IsPostBack)
            {
                Webdisk.DAL.Level level = new Webdisk.DAL.Level();
                DataSet set = level.LevelAll();
                this.level.DataSource = set.Tables[0].DefaultView;
                this.level.DataTextField = "level";
                // Text and value come from the same column, so the save code, which reads Text,
                // and the restore code, which matches Value, see the same string.
                this.level.DataValueField = "level";
                this.level.DataBind();
                Webdisk.DAL.Team team = new Webdisk.DAL.Team();
                set = team.TeamAll();
                this.team.DataSource = set.Tables[0].DefaultView;
                this.team.DataTextField = "team";
                this.team.DataValueField = "team";
                this.team.DataBind();
                set.Dispose();
                if (base.Request["id"] != null)
                {
                    this.add.Text = xml.GetStr("admin_gg_add/edit");
                    this.Submit1.Text = xml.GetStr("admin_gg_add/edit");
                    // Both the "edit" label and the row lookup depend on the presence of id, and
                    // the same condition picks update over insert on submit.
                    DataRow ggRow = this.other.GetGGShow(base.Request["id"].ToString());
                    this.title.Text = ggRow["title"].ToString();
                    this.content.Text = ggRow["content"].ToString();
                    if (ggRow["team"].ToString() != "")
                    {
                        string[] teamNames = ggRow["team"].ToString().Split(new char[] { ',' });
                        // Stored lists start with a comma, so index 0 is always empty and is
                        // skipped. For ",a,b," the parts are "", "a", "b", "" and indices 1 to 3
                        // are tested.
                        for (int i = 1; i <= (teamNames.Length - 1); i++)
                        {
                            foreach (ListItem item in this.team.Items)
                            {
                                if (item.Value == teamNames[i])
                                {
                                    item.Selected = true;
                                }
                            }
                        }
                    }
                    if (ggRow["level"].ToString() != "")
                    {
                        string[] levelNames = ggRow["level"].ToString().Split(new char[] { ',' });
                        for (int j = 1; j <= (levelNames.Length - 1); j++)
                        {
                            foreach (ListItem item in this.level.Items)
                            {
                                if (item.Value == levelNames[j])
                                {
                                    item.Selected = true;
                                }
                            }
                        }
                    }
                    // Guest is stored as "1" or the empty string, which matches the value written
                    // on submit.
                    if (ggRow["guest"].ToString() == "1")
                    {
                        this.guest.Checked = true;
                    }
                }
            }
        }


        private void Submit1_Click(object sender, EventArgs e)
        {
            string levels = "";
            string teams = "";
            foreach (ListItem item in this.level.Items)
            {
                if (item.Selected)
                {
                    // Each selected item adds its text and a trailing comma, e.g. "a,b,".
                    levels = levels + item.Text + ",";
                }
            }
            if (levels != "")
            {
                // A leading comma is added only when something was selected, giving ",a,b,".
                // Selecting nothing stores the empty string, which the restore code skips.
                levels = "," + levels;
            }
            foreach (ListItem item in this.team.Items)
            {
                if (item.Selected)
                {
                    teams = teams + item.Text + ",";
                }
            }
            if (teams != "")
            {
                teams = "," + teams;
            }
            string guestValue = "";
            if (this.guest.Checked)
            {
                guestValue = "1";
            }
            Webdisk.DAL.Admin admin = new Webdisk.DAL.Admin();
            if (base.Request["id"] != null)
            {
                int id;
                // If id does not parse, id stays 0 and the update targets id=0.
                int.TryParse(base.Request["id"].ToString(), out id);
                // Apostrophes are stripped from title and content before they are placed inside
                // the quoted SQL literals. The author is taken from Session["adminabcd"].
                this.other.ExeSql(string.Concat(new string[] { "update gg set [level]='", levels, "',[team]='", teams, "',guest='", guestValue, "',title='", this.title.Text.Replace("'", ""), "',content='", this.content.Text.Replace("'", ""), "',adduser='", Session["adminabcd"].ToString(), "' where id=", id.ToString() }));
                // Drops the cached copy of this row, keyed by the raw request id, so the next
                // GetGGShow lookup does not return the old text.
                if (base.Cache["GetGGShow" + base.Request["id"].ToString()] != null)
                {
                    base.Cache.Remove("GetGGShow" + base.Request["id"].ToString());
                }
                admin.WriteLog(xml.GetStr("admin_gg/ggadmin"), xml.GetStr("admin_gg_add/editgg"));
                Webdisk.DBUtility.Tools.info(xml.GetStr("admin_gg_add/editsucc"), 2, "admin_gg.aspx");
            }
            else
            {
                // New rows get the current server time as text in the datetime column.
                this.other.ExeSql(string.Concat(new string[] { "insert into gg ([level],[team],guest,title,content,[datetime],adduser) values ('", levels, "','", teams, "','", guestValue, "','", this.title.Text.Replace("'", ""), "','", this.content.Text.Replace("'", ""), "','", DateTime.Now.ToString(), "','", Session["adminabcd"].ToString(), "')" }));
                admin.WriteLog(xml.GetStr("admin_gg/ggadmin"), xml.GetStr("admin_gg_add/addgg"));
                Webdisk.DBUtility.Tools.info(xml.GetStr("admin_gg_add/addsucc"), 2, "admin_gg.aspx");
            }
            // Every cache entry that is still present when enumerated is removed, not just the
            // ones for gg rows.
            IDictionaryEnumerator enumerator = base.Cache.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Key.ToString();
                if (base.Cache[key] != null)
                {
                    base.Cache.Remove(key);
                }
            }
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so Page_Load and Submit1_Click are wired before the
            // base Load event fires.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Submit1.Click += new EventHandler(this.Submit1_Click);
            base.Load += new EventHandler(this.Page_Load);
        }
        #endregion
    }
}

/*
 * Loads one account's profile, level, team, space and expiry settings into an admin edit form, and
 * writes them back when the form is saved. The first request fills the controls from a single user
 * row. It also keeps the loaded team in a hidden field and the loaded level in ViewState. On save,
 * Button1_Click compares those kept values with the current choices. A team change moves the
 * user's folder and updates the FTP access path; a level change rewrites FTP rate and quota;
 * afterwards per-user cache entries are dropped.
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
using System.Security.Cryptography;
using Webdisk.DAL;
using Webdisk.Model;
using System.IO;
using Webdisk.DBUtility;
using Scripting;
using Level = Webdisk.DAL.Level;
/// <summary>
/// admin_edituser 
/// </summary>
///

namespace Webdisk
{
    public class admin_edituser : System.Web.UI.Page
    {
        /// <summary>
        /// Refilled on every request from the "username" request value, so Button1_Click always
        /// knows which account is being saved.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden username;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button2;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
        protected System.Web.UI.WebControls.RadioButtonList sex;
        protected System.Web.UI.WebControls.TextBox url;
        protected System.Web.UI.WebControls.TextBox QQ;
        protected System.Web.UI.WebControls.TextBox MSN;
        protected System.Web.UI.WebControls.TextBox realname;
        protected System.Web.UI.WebControls.TextBox phone;
        protected System.Web.UI.WebControls.TextBox address;
        protected System.Web.UI.WebControls.TextBox company;
        protected System.Web.UI.WebControls.TextBox bm;
        protected System.Web.UI.WebControls.TextBox Password1;
        protected System.Web.UI.WebControls.TextBox Password2;
        protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
        protected System.Web.UI.WebControls.TextBox email;
        protected System.Web.UI.WebControls.TextBox enddate;
        protected System.Web.UI.WebControls.RadioButtonList umark;
        protected System.Web.UI.WebControls.RadioButtonList ulock;
        protected System.Web.UI.WebControls.Label regtime;
        protected System.Web.UI.WebControls.DropDownList level;
        protected System.Web.UI.WebControls.DropDownList team;
        protected System.Web.UI.HtmlControls.HtmlInputHidden oldteam;
        protected System.Web.UI.WebControls.TextBox recommend;
        protected System.Web.UI.WebControls.TextBox money;
        protected System.Web.UI.WebControls.Label ip;
        protected System.Web.UI.WebControls.Label uplogin;
        /// <summary>
        /// Holds the team read from the database on first load; Button1_Click compares it with the
        /// dropdown to detect a team change.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidteam;
        protected System.Web.UI.WebControls.RadioButtonList allowadd;
        protected System.Web.UI.WebControls.RadioButtonList allowly;
        protected System.Web.UI.WebControls.RadioButtonList mode1;
        protected System.Web.UI.WebControls.TextBox gg;
        protected System.Web.UI.WebControls.TextBox spacetitle;
        protected System.Web.UI.WebControls.TextBox spacepass;
        protected System.Web.UI.WebControls.LinkButton cpass;
        /// <summary>
        /// Supplies the stored space password on save when the spacepass textbox stays hidden; this
        /// page never writes to it.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidpass;
        protected System.Web.UI.HtmlControls.HtmlTableRow uploadmode;
        protected System.Web.UI.WebControls.TextBox jf;
        protected System.Web.UI.WebControls.DropDownList cxnum;
        protected System.Web.UI.WebControls.TextBox allowurl;
        protected System.Web.UI.WebControls.TextBox domain;
        protected System.Web.UI.WebControls.Label logincount;

        /// <summary>
        /// The reg model instance is a page field, filled field by field in Button1_Click and
        /// passed to UserSpaceSetup, Update and ChangePassword in turn.
        /// </summary>
        User user = new User();
        Model.reg users = new Model.reg();

        /// <summary>
        /// DataBind
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // When the session flag holds text that lacks "b1", the not-authorized message is
            // written and Response.End stops the page before any data is loaded.
            if (Session["adminabcdflag"] != null)
            {
                if (Session["adminabcdflag"].ToString() != "")
                {
                    if (Session["adminabcdflag"].ToString().IndexOf("b1") == -1)
                    {
                        Response.Write(xml.GetStr("admin/notauthorized"));
                        Response.End();
                    }
                }
            }

            // Controls are filled only on the first request; on postback they keep the admin's
            // edits through view state, which Button1_Click then reads.
            if (!IsPostBack)
            {
                enddate.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
                DataRow dr;
                // Takes the user name from the query string or form and reads that user's row
                // without the cache, so the form shows current database values.
                dr = user.GetUserShowNoCache(Request["username"].ToString());

                email.Text = dr["uemail"].ToString();

                url.Text = dr["url"].ToString();
                QQ.Text = dr["qq"].ToString();
                MSN.Text = dr["msn"].ToString();
                realname.Text = dr["realname"].ToString();
                phone.Text = dr["phone"].ToString();
                address.Text = dr["address"].ToString();
                company.Text = dr["company"].ToString();
                bm.Text = dr["bm"].ToString();
                if (dr["sex"].ToString() != "")
                {
                    sex.SelectedValue = dr["sex"].ToString();
                }
                domain.Text = dr["domain"].ToString();
                allowurl.Text = dr["allowurl"].ToString();

                uplogin.Text = dr["uplogin"].ToString();
                logincount.Text = dr["logincount"].ToString();

                Scripting.FileSystemObjectClass fsoFileObj = new Scripting.FileSystemObjectClass();
                // The upload mode row is shown only when an ActiveX folder exists under the site
                // root; Button1_Click then saves mode as "0" whenever the row is hidden.
                if (!fsoFileObj.FolderExists(Server.MapPath("~/ActiveX")))
                {
                    uploadmode.Visible = false;
                }

                hidteam.Value = dr["team"].ToString();
                if (dr["cxnum"].ToString() != "")
                {
                    cxnum.SelectedValue = dr["cxnum"].ToString();
                }
                if (dr["jf"].ToString() != "")
                {
                    jf.Text = dr["jf"].ToString();
                }
                if (dr["money"].ToString() != "")
                {
                    money.Text = dr["money"].ToString();
                }
                // Remembers the level at load time, so a save can tell whether the level changed
                // and the FTP limits need rewriting.
                ViewState["level"] = dr["level"].ToString();
                // An existing space password is never shown; the textbox is hidden and the cpass
                // link offers to replace it (see cpass_Click).
                if (dr["spacepass"].ToString() != "")
                {
                    spacepass.Visible = false;
                    cpass.Visible = true;
                }
                Level level2 = new Level();
                DataSet ds = level2.LevelAll();
                level.DataSource = ds.Tables[0].DefaultView;
                level.DataTextField = "level";
                level.DataValueField = "level";
                level.DataBind();

                Team team1 = new Team();
                ds = team1.TeamAll();
                team.DataSource = ds.Tables[0].DefaultView;
                team.DataTextField = "Team";
                team.DataValueField = "Team";
                team.DataBind();
                // Items.Insert with a string makes an item whose text and value are both the
                // localized "not specified" label, which Button1_Click compares against as a
                // value.
                team.Items.Insert(0, xml.GetStr("admin_user/Notspecified"));
                ds.Dispose();

                // The stored level is selected only if it appears in the bound list, because
                // assigning a SelectedValue that no item has throws an exception.
                if (dr["level"].ToString() != "")
                {
                    foreach (ListItem li in level.Items)
                    {
                        if (li.Value == dr["level"].ToString())
                        {
                            level.SelectedValue = dr["level"].ToString();
                            break;
                        }
                    }
                }
                if (dr["team"].ToString() != "")
                {
                    foreach (ListItem li in team.Items)
                    {
                        if (li.Value == dr["team"].ToString())
                        {
                            team.SelectedValue = dr["team"].ToString();
                            break;
                        }
                    }
                }
                if (dr["mode"].ToString() != "")
                {
                    mode1.SelectedValue = dr["mode"].ToString();
                }
                if (dr["allowadd"].ToString() != "")
                {
                    allowadd.SelectedValue = dr["allowadd"].ToString();
                }

                spacetitle.Text = dr["spacetitle"].ToString();
                if (dr["allowly"].ToString() != "")
                {
                    allowly.SelectedValue = dr["allowly"].ToString();
                }
                if (dr["ip"].ToString().Length > 0)
                {
                    ip.Text = dr["ip"].ToString();
                }
                gg.Text = dr["gg"].ToString();

                umark.SelectedValue = Convert.ToString(dr["umark"]);
                ulock.SelectedValue = Convert.ToString(dr["ulock"]);

                recommend.Text = dr["recommend"].ToString();

                if (dr["regdate"].ToString().Length > 0)
                {
                    regtime.Text = dr["regdate"].ToString();
                }
                // Pairs with Button1_Click, which stores 1900-1-1 for a blank end date; that value
                // is shown here as an empty box instead of a date.
                if (Convert.ToString(dr["enddate"]) != "1900-1-1 0:00:00")
                {
                    enddate.Text = Convert.ToString(dr["enddate"]);
                }
            }
            // Runs on every request, postbacks included.
            username.Value = Request["username"].ToString();
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
            // Ties the view state MAC to the current session id, so view state posted from another
            // session fails validation.
            ViewStateUserKey = Session.SessionID;
        }

        //Required
        private void InitializeComponent()
        {
            this.cpass.Click += new System.EventHandler(this.cpass_Click);
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal and turns null into "", e.g.
        /// O'Brien becomes O''Brien.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Saves the form. A team change first moves the user's folder and FTP access path, and a
        /// failed move returns before anything else is saved. The profile is then written through
        /// UserSpaceSetup and Update, with FTP limits rewritten on a level change and the password
        /// on a non-empty entry. Finally the user's cache entries are cleared and the change is
        /// logged.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e)
        {
            // Folder moves happen only when the team differs from the one loaded; otherwise the
            // whole block is skipped.
            if (hidteam.Value != team.SelectedValue)
            {
                string oldPath = "";
                string newPath = "";
                // With no team or the "not specified" team, the folder sits under the configured
                // user path; otherwise it is the team's TeamPath plus TeamFolder. These paths are
                // joined directly with the user name, so they need a trailing separator.
                if (hidteam.Value != xml.GetStr("admin_user/Notspecified"))
                {
                    if (hidteam.Value != "")
                    {
                        Team teamlist = new Team();
                        team teamlists = teamlist.GetTeamInfo(hidteam.Value);
                        oldPath = teamlists.TeamPath + teamlists.TeamFolder;
                    }
                    else
                    {
                        oldPath = Server.MapPath("~/" + Webdisk.DAL.Config.Userpath);
                    }
                }
                else
                {
                    oldPath = Server.MapPath("~/" + Webdisk.DAL.Config.Userpath);
                }

                // Same choice for the destination. For example, moving from no team to team
                // "Sales" gives oldPath = mapped user path and newPath = Sales' TeamPath +
                // TeamFolder.
                if (team.SelectedValue == xml.GetStr("admin_user/Notspecified"))
                {
                    newPath = Server.MapPath("~/" + Webdisk.DAL.Config.Userpath);
                }
                else
                {
                    if (team.SelectedValue != "")
                    {
                        Team teamlist = new Team();
                        team teamlists = teamlist.GetTeamInfo(team.SelectedValue);
                        newPath = teamlists.TeamPath + teamlists.TeamFolder;
                    }
                    else
                    {
                        newPath = Server.MapPath("~/" + Webdisk.DAL.Config.Userpath);
                    }
                }

                // Walks the application cache and removes the entries it finds, not only this
                // user's, before the folder is moved.
                string cacheKey = "";
                IDictionaryEnumerator enumerator = Cache.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    cacheKey = enumerator.Key.ToString();
                    if (Cache[cacheKey] != null)
                        Cache.Remove(cacheKey);
                }

                try
                {
                    // Moves only when the user has no folder at the destination yet and does have
                    // one at the source; otherwise nothing is moved and saving continues.
                    if (!System.IO.Directory.Exists(newPath + username.Value))
                    {
                        if (System.IO.Directory.Exists(oldPath + username.Value))
                        {
                            if (System.IO.Directory.Exists(newPath))
                            {
                                //已经存在
                                //直接将文件夹移动到新区域
                                Scripting.FileSystemObjectClass fsoFileObj = new Scripting.FileSystemObjectClass();
                                fsoFileObj.MoveFolder(oldPath + username.Value, newPath + username.Value);
                                fsoFileObj = null;
                            }
                            else
                            {
                                xml a = new xml();
                                // Creates the destination parent folder first, because MoveFolder
                                // needs its target's parent to exist.
                                a.CreatePath(newPath);
                                //将文件夹移动到新区域
                                Scripting.FileSystemObjectClass fsoFileObj = new Scripting.FileSystemObjectClass();
                                fsoFileObj.MoveFolder(oldPath + username.Value, newPath + username.Value);
                                fsoFileObj = null;
                            }
                        }
                    }
                }
                catch
                {
                    //文件夹没有移走：不保存新分组和 FTP 路径
                    Tools.info(xml.GetStr("admin_edituser/Movefailed"), 0, "");
                    // Leaves without saving any field, so the stored team still matches where the
                    // folder is.
                    return;
                }

                // Only users whose level has the "ftp" item set to "1" have an FTP account row
                // whose Access path follows the new folder.
                if (user.GetUserLevelItem(username.Value, "ftp") == "1")
                {
                    Ftp ftp1 = new Ftp();
                    ftp1.ExeSql("update UserAccounts set Access='" + SqlText(newPath + username.Value) + @"|RWAMLCDP' where UserName='" + SqlText(username.Value) + "'");
                }
            }

            string enddateText;
            if (enddate.Text == "")
            {
                // A blank end date is stored as 1900-1-1, which Page_Load treats as "no end date".
                enddateText = "1900-1-1";
            }
            else
            {
                enddateText = enddate.Text;
            }
            users.Name = username.Value;
            // The hash is computed even for an empty entry, but ChangePassword runs only when
            // Password1 is non-empty, so a blank box keeps the old password.
            users.Password = Tools.MD5(Password1.Text.Trim(), Webdisk.DAL.Config.passtype);
            users.Mail = email.Text.Trim();
            users.Sex = sex.SelectedValue;
            users.Url = url.Text.Trim();
            users.QQ = QQ.Text.Trim();
            users.Msn = MSN.Text.Trim();
            users.Realname = realname.Text.Trim();
            users.Phone = phone.Text.Trim();
            users.Address = address.Text.Trim();
            users.Company = company.Text.Trim();
            users.BM = bm.Text.Trim();
            users.Enddate = Convert.ToDateTime(enddateText);
            // Empty money and jf boxes are saved as "0" rather than an empty string.
            if (money.Text == "")
            {
                users.Money = "0";
            }
            else
            {
                users.Money = money.Text;
            }
            if (jf.Text == "")
            {
                users.jf = "0";
            }
            else
            {
                users.jf = jf.Text;
            }
            users.Mark = umark.SelectedValue;
            users.Lock = ulock.SelectedValue;
            users.Level = level.SelectedValue;
            users.Recommend = recommend.Text.Trim();
            users.Team = team.SelectedValue;
            users.Allowadd = allowadd.SelectedValue;
            users.allowly = allowly.SelectedValue;
            users.spacetitle = spacetitle.Text;
            // If the admin did not click cpass, the textbox is hidden and the stored password from
            // hidpass is written back unchanged.
            if (spacepass.Visible)
            {
                users.spacepass = spacepass.Text;
            }
            else
            {
                users.spacepass = hidpass.Value;
            }
            users.GG = gg.Text;
            // Mode is taken from the radio list only when the upload mode row was shown; otherwise
            // it is forced to "0".
            if (uploadmode.Visible)
            {
                users.mode = mode1.SelectedValue;
            }
            else
            {
                users.mode = "0";
            }

            // cxnum, domain and allowurl are assigned only after UserSpaceSetup has run, so only
            // Update sees them.
            user.UserSpaceSetup(users);
            users.cxnum = cxnum.SelectedValue;
            users.domain = domain.Text;
            users.allowurl = allowurl.Text;
            user.Update(users);

            // FTP limits are rewritten only when the chosen level differs from the one recorded on
            // first load.
            if (this.ViewState["level"].ToString() != level.SelectedValue)
            {
                if (user.GetUserLevelItem(username.Value, "ftp") == "1")
                {
                    //新建用户的上传，下载属性
                    Ftp ftp1 = new Ftp();
                    if (user.GetUserLevelItem(username.Value, "Spacesize") != "0")
                    {
                        // Spacesize is multiplied by 1024*1024 for QuotaMax, so 100 becomes
                        // 104857600. A Spacesize of "0" takes the else branch and turns the quota
                        // off. Both branches set the upload and download limits to the level's
                        // rate and the FTP group to the level name.
                        ftp1.ExeSql("update UserAccounts set MaxUp=" + user.GetUserLevelItem(username.Value, "rate") + ",MaxDown=" + user.GetUserLevelItem(username.Value, "rate") + ",QuotaEnable=1,QuotaMax=" + Convert.ToString(long.Parse(user.GetUserLevelItem(username.Value, "Spacesize")) * 1024 * 1024) + ",Groups='" + SqlText(level.SelectedValue) + "' where UserName='" + SqlText(username.Value) + "'");
                    }
                    else
                    {
                        ftp1.ExeSql("update UserAccounts set MaxUp=" + user.GetUserLevelItem(username.Value, "rate") + ",MaxDown=" + user.GetUserLevelItem(username.Value, "rate") + ",QuotaEnable=0,Groups='" + SqlText(level.SelectedValue) + "' where UserName='" + SqlText(username.Value) + "'");
                    }
                }
            }

            if (Password1.Text.Trim() != "")
            {
                user.ChangePassword(users);
            }

            // Drops this user's cached entries under each per-user key, so later pages reload the
            // saved values.
            if (Cache[users.Name] != null)
            {
                Cache.Remove(users.Name);
            }
            if (Cache["UserLevel" + users.Name] != null)
            {
                Cache.Remove("UserLevel" + users.Name);
            }
            if (Cache["Userteam" + users.Name] != null)
            {
                Cache.Remove("Userteam" + users.Name);
            }
            if (Cache["UserShow" + users.Name] != null)
            {
                Cache.Remove("UserShow" + users.Name);
            }
            if (Cache["levelinfo1" + users.Name] != null)
            {
                Cache.Remove("levelinfo1" + users.Name);
            }
            if (Cache["levelinfo2" + users.Name] != null)
            {
                Cache.Remove("levelinfo2" + users.Name);
            }
            if (Cache["GetAdv3" + users.Name] != null)
            {
                Cache.Remove("GetAdv3" + users.Name);
            }
            if (Cache["GetWebUrl" + users.Name] != null)
            {
                Cache.Remove("GetWebUrl" + users.Name);
            }

            Admin ad = new Admin();
            ad.WriteLog(xml.GetStr("admin_edituser/Administer"), xml.GetStr("admin_edituser/Modify") + username.Value + xml.GetStr("admin_edituser/information"));
            // Shows the saved message and then sends the browser back to the user list page.
            Response.Write("<script>alert('" + xml.GetStr("admin_edituser/Savesuccess") + "');window.location='admin_user.aspx'</script>");
        }

        /// <summary>
        /// Reveals the password textbox so a new space password can be typed; from then on
        /// Button1_Click saves that textbox instead of hidpass.
        /// </summary>
        private void cpass_Click(object sender, System.EventArgs e)
        {
            spacepass.Visible = true;
            cpass.Visible = false;
        }
    }
}

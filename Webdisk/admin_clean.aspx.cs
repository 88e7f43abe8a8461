/*
 * Serves an admin page with three cleanup actions, each reporting through Tools.info and writing
 * an admin log entry. On the first request, the team list is bound into two dropdowns. Submit1
 * deletes subfolders of a user root that are not recognised as users. Submit2 deletes allpath
 * rows, within the entered date range, whose directory or file is no longer on disk. Submit3
 * deletes the temp directory and, when Config.OutTeam is set, asks every team host to do the same.
 * For a team on another host, Submit1 and Submit2 point Config.urlstr at that host's
 * ServiceOut.asmx and forward the work there instead of touching local disk.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Webdisk.Model;
using System.IO;

namespace Webdisk
{
    public class admin_clean : System.Web.UI.Page
    {
        protected DropDownList team;
        protected DropDownList team1;
        protected Button Submit2;
        protected Button Submit1;
        protected TextBox updatedate;
        protected TextBox updatedate1;
        protected Button Submit3;

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Submit1.Click += new EventHandler(Submit1_Click);
            Submit2.Click += new EventHandler(Submit2_Click);
            Submit3.Click += new EventHandler(Submit3_Click);
            Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission check runs only when the flag is present and non-empty; it then must
            // contain "a5", or the page writes the notauthorized text and ends the response.
            if (Session["adminabcdflag"] != null && Session["adminabcdflag"].ToString() != "")
            {
                if (Session["adminabcdflag"].ToString().IndexOf("a5") == -1)
                {
                    Response.Write(xml.GetStr("admin/notauthorized"));
                    Response.End();
                }
            }
            // Binding happens only on the first request, so postbacks keep the administrator's
            // selections.
            if (!Page.IsPostBack)
            {

                updatedate.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
                updatedate1.Attributes.Add("onClick", "CalendarWebControl.show(this,this.value);");
                Team util = new Team();

                DataSet ds = util.TeamAll();
                team.DataSource = ds.Tables[0].DefaultView;
                team.DataTextField = "Team";
                team.DataValueField = "id";
                team.DataBind();
                // Insert with a plain string makes the item's text and value the same, which is
                // why the click handlers detect "no team chosen" by comparing SelectedValue with
                // this same localized string.
                team.Items.Insert(0, xml.GetStr("admin_clean/Notspecified"));

                team1.DataSource = ds.Tables[0].DefaultView;
                team1.DataTextField = "Team";
                team1.DataValueField = "id";
                team1.DataBind();
                team1.Items.Insert(0, xml.GetStr("admin_clean/Notspecified"));
                // The one DataSet feeds both dropdowns and is disposed only after both are bound.
                ds.Dispose();
            }
        }

        protected void Submit1_Click(object sender, EventArgs e)
        {
            //清理无用目录 
            //已删除数量统计
            int k = 0;
            User u = new User();
            DirectoryInfo Ddir;
            // With the placeholder selected, the scan covers the site's own user folder under
            // Config.Userpath.
            if (team.SelectedValue == xml.GetStr("admin_clean/Notspecified"))
            {
                if (!Directory.Exists(Server.MapPath("~/" + Config.Userpath)))
                {
                    Tools.info(xml.GetStr("admin_clean/noclean"), 0, "");
                    Response.End();
                    return;
                }
                Ddir = new DirectoryInfo(Server.MapPath("~/" + Config.Userpath));
            }
            else
            {
                // The team row supplies TeamUrl for the remote check and TeamPath plus TeamFolder
                // for the local root.
                DataRow teamRow = u.GetTeamShow(Convert.ToInt16(team.SelectedValue));
                if (Config.OutTeam)
                {
                    // A TeamUrl differing from this request's host and port means the team is
                    // served from another machine.
                    if (teamRow["TeamUrl"].ToString() != Request.Url.Authority)
                    {
                        ServiceOut sv = new ServiceOut();
                        // Config.urlstr is set to the team host's service address immediately
                        // before sv's call.
                        Config.urlstr = "http://" + teamRow["TeamUrl"].ToString() + "/ServiceOut.asmx";
                        // The two session values are joined with "|" and encrypted with Tools.Key;
                        // k takes the count returned by the remote host.
                        k = sv.Admin_ClearDir(Convert.ToInt16(team.SelectedValue), Tools.Encrypt(Session["adminabcd"] + "|" + Session["admindcba"], Tools.Key));
                        sv.Dispose();

                        //删除记录
                        Admin au = new Admin();
                        au.WriteLog(xml.GetStr("admin_clean/Deletedata"), xml.GetStr("admin_clean/Delete1"));
                        Tools.info(xml.GetStr("admin_clean/Total") + k + xml.GetStr("admin_clean/unused"), 0, "");
                        // Ending the response here keeps the local scan below from running for a
                        // remote team.
                        Response.End();

                        return;
                    }
                }
                // The root is TeamPath and TeamFolder joined as plain strings, with no separator
                // added.
                if (!Directory.Exists(teamRow["TeamPath"].ToString() + teamRow["TeamFolder"].ToString()))
                {
                    Tools.info(xml.GetStr("admin_clean/noclean"), 0, "");
                    Response.End();
                    return;
                }
                Ddir = new DirectoryInfo(teamRow["TeamPath"].ToString() + teamRow["TeamFolder"].ToString());
            }
            // Only first-level subdirectories are examined; loose files in the root are left
            // alone.
            DirectoryInfo[] Ddirs = Ddir.GetDirectories();
            for (int j = 0; j < Ddirs.Length; j++)
            {
                DirectoryInfo Td = Ddirs[j];
                // A folder is kept whenever IsExist1 returns true for its name; every other folder
                // is deleted with its contents.
                if (u.IsExist1(Td.Name) == true)
                {
                    continue;
                }
                //删除目录
                try
                {
                    // A failed delete is swallowed and not counted, so k counts only successes:
                    // five candidates with one locked gives k = 4.
                    Directory.Delete(Td.FullName, true);
                    k++;
                }
                catch
                {
                    //无法删除，可能正在使用
                }
            }

            //删除记录
            Admin a = new Admin();
            a.WriteLog(xml.GetStr("admin_clean/Deletedata"), xml.GetStr("admin_clean/Delete1"));
            Tools.info(xml.GetStr("admin_clean/Total") + k + xml.GetStr("admin_clean/unused"), 0, "");
        }

        protected void Submit2_Click(object sender, EventArgs e)
        {
            int k = 0;
            AllPath ap = new AllPath();
            User u = new User();
            DataSet ds;
            string root = "";

            // Same placeholder test as Submit1, applied to the second dropdown.
            if (team1.SelectedValue == xml.GetStr("admin_clean/Notspecified"))
            {
                root = Server.MapPath("~/" + Config.Userpath);
                // An empty team id is passed with both date boxes as the range for the query.
                ds = ap.GetAllTeamFile("", updatedate.Text, updatedate1.Text);
            }
            else
            {
                DataRow teamRow = u.GetTeamShow(Convert.ToInt16(team1.SelectedValue));

                if (Config.OutTeam)
                {
                    if (teamRow["TeamUrl"].ToString() != Request.Url.Authority)
                    {
                        ServiceOut sv = new ServiceOut();
                        Config.urlstr = "http://" + teamRow["TeamUrl"].ToString() + "/ServiceOut.asmx";

                        k = sv.Admin_ClearShare(Convert.ToInt16(team1.SelectedValue), updatedate.Text, updatedate1.Text, Tools.Encrypt(Session["adminabcd"] + "|" + Session["admindcba"], Tools.Key));
                        sv.Dispose();

                        //删除记录
                        Admin au = new Admin();
                        au.WriteLog(xml.GetStr("admin_clean/Deletedata"), xml.GetStr("admin_clean/Delete2"));
                        Tools.info(xml.GetStr("admin_clean/Total") + k + xml.GetStr("admin_clean/records"), 0, "");
                        Response.End();

                        return;
                    }
                }

                root = teamRow["TeamPath"].ToString() + teamRow["TeamFolder"].ToString();
                ds = ap.GetAllTeamFile(team1.SelectedValue, updatedate.Text, updatedate1.Text);
            }
            // Each row's disk path is root + UserName + postion + DirName, plus FileName for
            // files; an empty FileName marks the row as a directory.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (ds.Tables[0].Rows[i]["FileName"].ToString() == "")
                {
                    if (!Directory.Exists(root + ds.Tables[0].Rows[i]["UserName"].ToString() + ds.Tables[0].Rows[i]["postion"].ToString() + ds.Tables[0].Rows[i]["DirName"].ToString()))
                    {
                        // Only the row whose target is missing is removed, by id, and each removal
                        // adds one to k.
                        ap.ExeSql("delete from allpath where id=" + Convert.ToInt64(ds.Tables[0].Rows[i]["id"]).ToString());
                        k += 1;
                    }
                }
                else
                {
                    if (!File.Exists(root + ds.Tables[0].Rows[i]["UserName"].ToString() + ds.Tables[0].Rows[i]["postion"].ToString() + ds.Tables[0].Rows[i]["DirName"].ToString() + ds.Tables[0].Rows[i]["FileName"].ToString()))
                    {
                        ap.ExeSql("delete from allpath where id=" + Convert.ToInt64(ds.Tables[0].Rows[i]["id"]).ToString());
                        k += 1;
                    }
                }
            }
            ds.Dispose();

            //删除记录
            Admin a = new Admin();
            a.WriteLog(xml.GetStr("admin_clean/Deletedata"), xml.GetStr("admin_clean/Delete2"));
            Tools.info(xml.GetStr("admin_clean/Total") + k + xml.GetStr("admin_clean/records"), 0, "");
        }

        protected void Submit3_Click(object sender, EventArgs e)
        {
            //清理临时目录
            string tempPath = Config.temppath;
            // A path without ":" is treated as relative to the application root; one with a drive
            // letter is used as it stands.
            if (tempPath.IndexOf(":") == -1)
            {
                tempPath = Server.MapPath("~/" + tempPath);
            }
            try
            {
                // The temp directory itself is removed along with its contents; any error, such as
                // the directory being absent, is ignored.
                Directory.Delete(tempPath, true);
            }
            catch
            {
                //无法删除
            }
            if (Config.OutTeam)
            {
                ServiceOut sv = new ServiceOut();

                Team t = new Team();
                DataSet ts = t.TeamAllUrl();
                // One ServiceOut instance is reused, retargeted through Config.urlstr at each host
                // taken from the first column, and its results are not checked.
                for (int ti = 0; ti < ts.Tables[0].Rows.Count; ti++)
                {
                    Config.urlstr = "http://" + ts.Tables[0].Rows[ti][0].ToString() + "/ServiceOut.asmx";
                    sv.Admin_ClearTemp(Tools.Encrypt(Session["adminabcd"] + "|" + Session["admindcba"], Tools.Key));
                }
                sv.Dispose();
            }

            Admin a = new Admin();
            a.WriteLog(xml.GetStr("admin_clean/Deletedata"), xml.GetStr("admin_clean/temp"));

            // The done message is shown whether or not the local delete succeeded.
            Tools.info(xml.GetStr("admin_clean/done"), 0, "");
        }
    }
}

/*
 * Serves files shared through a pick-up code. A postback from the button looks up the code's files
 * and renders one download link per file, each pointing back to this page. A first request
 * carrying down=ok, filename, filePath and code checks that the path belongs to the code and finds
 * the owner's level to get a transfer rate. It then applies the configured age and use-count
 * limits, counts the pick-up and sends the file: over 512 KB through IOTools.ResponseFile with the
 * rate, smaller files through IOTools.DownFile. The path written into each link must match the
 * path IsPickFile rebuilds, or the download is refused.
 */
using System;
using System.Data;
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
    public class pick : System.Web.UI.Page
    {
        protected HtmlInputButton Button1;
        protected HtmlTableRow tdfile;
        protected Label filelist;
        protected HtmlInputText code;
        /// <summary>
        /// Used by the download path to look up the file owner and to run the pick-count updates
        /// and deletes.
        /// </summary>
        DAL.User user = new DAL.User();
        /// <summary>
        /// Used to load the owner's level, which supplies the transfer rate passed to ResponseFile.
        /// </summary>
        DAL.Level level = new DAL.Level();
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Downloads are handled only on a first request; a postback from the button is handled
            // by Button1_ServerClick instead.
            if (!this.Page.IsPostBack)
            {
                if (Request["code"] != null)
                {
                    if (Request["code"].ToString() != "")
                    {
                        // Prefilling the box means a link carrying ?code= shows the code ready for
                        // the user to submit.
                        this.code.Value = Request["code"].ToString();
                    }
                }
                // All four query values must be present and down must be exactly "ok"; otherwise
                // the page just renders the form. ASP.NET request lookups ignore case, so the
                // "filepath" key written by the links matches "filePath" here.
                if (Request["down"] != null)
                {
                    if (Request["filename"] != null)
                    {
                        if (Request["filePath"] != null)
                        {
                            if (Request["code"] != null)
                            {
                                if (Request["down"].ToString() == "ok")
                                {
                                    // The requested path must be one of the files listed under
                                    // this code, so a valid code cannot be used to fetch a path it
                                    // does not list.
                                    if (!IsPickFile(Request.QueryString["code"], Request["filePath"].ToString()))
                                    {
                                        Tools.info(xml.GetStr("pick/notexist"), 2, "pick.aspx");
                                        return;
                                    }
                                    string filepath = Tools.SqlFilter(Request["filePath"].ToString());
                                    // Removes every ".." sequence; for example,
                                    // "alice/../bob/a.txt" becomes "alice//bob/a.txt".
                                    filepath = filepath.Replace("..", "");
                                    string owner;
                                    owner = filepath;
                                    // The owner is the text before the first slash:
                                    // "alice/docs/a.txt" gives k = 5 and owner "alice". If there
                                    // is no slash, IndexOf returns -1 and Substring throws.
                                    int k = owner.IndexOf("/", 0, owner.Length - 1);
                                    owner = owner.Substring(0, k);
                                    Model.reg userInfo = new Model.reg();
                                    userInfo = user.GetUserInfo(owner);
                                    Model.Level levelInfo = new Model.Level();
                                    levelInfo = level.GetLevelInfo(userInfo.Level);
                                    // A level rate of 0 is replaced with 1024 * 100 = 102400
                                    // before it is passed to ResponseFile.
                                    int rate = Convert.ToInt32(levelInfo.rate);
                                    if (rate == 0)
                                    {
                                        rate = 1024 * 100;
                                    }
                                    // A path that the code lists but that is missing on disk falls
                                    // through to the not-exist message below.
                                    if (File.Exists(Other.GetPath(filepath)))
                                    {
                                        // Files under the site's bin folder or at web.config are
                                        // refused even when the code lists them.
                                        if (Other.GetPath(filepath).StartsWith(Server.MapPath("bin")) || Other.GetPath(filepath).StartsWith(Server.MapPath("web.config")))
                                        {
                                            Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/nodown"), true);
                                            Response.End();
                                        }
                                        FileOpr fileOpr = new FileOpr();
                                        // A pickday setting of "0" turns off the age check. When
                                        // the check fails, rows with no share value and this code
                                        // are deleted, shared rows keep their entry but lose the
                                        // code, and the user is sent to the expired message.
                                        if (Config.pickday != "0")
                                        {
                                            if (!fileOpr.IsExistPickPass(Tools.SqlFilter(Request.QueryString["code"].ToString()), Config.pickday))
                                            {
                                                user.ExeSql("delete from allpath where share is null and pickcode='" + Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                                user.ExeSql("update allpath set pickcode='' where not share is null and pickcode='" + Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("pick/expired"), true);
                                                Response.End();
                                                return;
                                            }
                                        }
                                        // A pickcount setting of "0" turns off the use limit.
                                        // While IsExistPickCount returns true for this code and
                                        // limit, the count is raised by one before the file is
                                        // sent.
                                        if (Config.pickcount != "0")
                                        {
                                            if (fileOpr.IsExistPickCount(Tools.SqlFilter(Request.QueryString["code"].ToString()), Config.pickcount))
                                            {
                                                user.ExeSql("update allpath set pickcount=pickcount+1 where pickcode='" + Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                                System.IO.FileInfo countFileInfo = new System.IO.FileInfo(Other.GetPath(filepath));
                                                // The threshold is 1024 * 512 = 524288 bytes. Larger
                                                // files are streamed by ResponseFile at the owner's
                                                // rate; smaller ones are sent by DownFile.
                                                if (countFileInfo.Length > 1024 * 512)
                                                {
                                                    IOTools.ResponseFile(this.Page.Request, this.Page.Response, filepath, Other.GetPath(filepath), rate);
                                                }
                                                else
                                                {
                                                    IOTools.DownFile(Other.GetPath(filepath));
                                                }
                                                return;
                                            }
                                            else
                                            {
                                                // When the count check fails, unshared rows with
                                                // this code are removed, the shared rows are
                                                // updated, and the user is sent to the exceeded
                                                // message.
                                                user.ExeSql("delete from allpath where share is null and pickcode='" + Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                                user.ExeSql("update allpath set mailcode='' where not share is null and pickcode='" + Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("pick/exceeded"), true);
                                                Response.End();
                                                return;
                                            }
                                        }
                                        // Reached only when the use limit is off. The pick-up is
                                        // still counted, and the same 524288-byte split decides
                                        // how the file is sent.
                                        user.ExeSql("update allpath set pickcount=pickcount+1 where pickcode='" + Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(Other.GetPath(filepath));
                                        if (fileInfo.Length > 1024 * 512)
                                        {
                                            IOTools.ResponseFile(this.Page.Request, this.Page.Response, filepath, Other.GetPath(filepath), rate);
                                        }
                                        else
                                        {
                                            IOTools.DownFile(Other.GetPath(filepath));
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        Tools.info(xml.GetStr("pick/notexist"), 2, "pick.aspx");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when requestedPath equals, ignoring case, a path rebuilt from one of the
        /// code's rows. The finally block disposes the DataSet on every exit, including the early
        /// return.
        /// </summary>
        private bool IsPickFile(string pickCode, string requestedPath)
        {
            AllPath allPath = new AllPath();
            DataSet ds = allPath.GetPickFile(Tools.SqlFilter(pickCode));
            try
            {
                DataTable table = ds.Tables[0];
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    DataRow row = table.Rows[i];
                    string path;
                    if (row["DirName"] != null)
                    {
                        path = table.Rows[0]["UserName"].ToString() + row["Postion"].ToString() + row["DirName"].ToString() + row["FileName"].ToString();
                    }
                    else
                    {
                        path = row["UserName"].ToString() + row["Postion"].ToString() + row["FileName"].ToString();
                    }
                    if (string.Equals(path, requestedPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                ds.Dispose();
            }
            return false;
        }
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            this.Button1.ServerClick += new System.EventHandler(Button1_ServerClick);
            this.Load += new System.EventHandler(Page_Load);
        }
        private void Button1_ServerClick(object sender, System.EventArgs e)
        {
            string filelistinfo;
            // An empty code only shows a prompt and renders no list.
            if (this.code.Value == "")
            {
                Tools.info(xml.GetStr("pick/pickupcode"), 0, "");
            }
            else
            {
                filelistinfo = "";
                AllPath userinfo = new AllPath();
                DataSet ds = userinfo.GetPickFile(Tools.SqlFilter(this.code.Value));
                // Each row becomes a link back to this page with down=ok. The file name, path and
                // code are URL-encoded for the query string, the shown name is HTML-encoded, and
                // the file's note text follows the link.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (ds.Tables[0].Rows[i]["DirName"] != null)
                    {
                        filelistinfo = filelistinfo + "<a href='pick.aspx?down=ok&filename=" + Server.UrlEncode(ds.Tables[0].Rows[i]["FileName"].ToString()) + "&filepath=" + Server.UrlEncode(ds.Tables[0].Rows[0]["UserName"].ToString() + ds.Tables[0].Rows[i]["Postion"].ToString() + ds.Tables[0].Rows[i]["DirName"].ToString() + ds.Tables[0].Rows[i]["FileName"].ToString()) + "&code=" + Server.UrlEncode(this.code.Value) + "'>" + HttpUtility.HtmlEncode(ds.Tables[0].Rows[i]["FileName"].ToString()) + "</a>" + userinfo.GetFileNoteInfo(ds.Tables[0].Rows[i]["UserName"].ToString(), ds.Tables[0].Rows[i]["Postion"].ToString() + ds.Tables[0].Rows[i]["DirName"].ToString(), ds.Tables[0].Rows[i]["FileName"].ToString(), "2") + "<br>";
                    }
                    else
                    {
                        filelistinfo = filelistinfo + "<a href='pick.aspx?down=ok&filename=" + Server.UrlEncode(ds.Tables[0].Rows[i]["FileName"].ToString()) + "&filepath=" + Server.UrlEncode(ds.Tables[0].Rows[i]["UserName"].ToString() + ds.Tables[0].Rows[i]["Postion"].ToString() + ds.Tables[0].Rows[i]["FileName"].ToString()) + "&code=" + Server.UrlEncode(this.code.Value) + "'>" + HttpUtility.HtmlEncode(ds.Tables[0].Rows[i]["FileName"].ToString()) + "</a>" + userinfo.GetFileNoteInfo(ds.Tables[0].Rows[i]["UserName"].ToString(), ds.Tables[0].Rows[i]["Postion"].ToString(), ds.Tables[0].Rows[i]["FileName"].ToString(), "2") + "<br>";
                    }
                }
                ds.Dispose();
                // If no rows match, the list stays empty and the no-files message is shown
                // instead.
                if (filelistinfo != "")
                {
                    // An empty display value clears any hiding style, so the table row that holds
                    // the list becomes visible.
                    this.tdfile.Attributes.Add("style", "display:");
                    this.filelist.Text = filelistinfo;
                }
                else
                {
                    Tools.info(xml.GetStr("pick/No"), 0, "");
                }
            }
        }
    }
}

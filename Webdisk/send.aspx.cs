/*
 * Serves two jobs: emailed download links and sending those links. On a first request that carries
 * both a code and a downpath, it checks the file and the code's stored time and count limits,
 * counts the download and streams the file. If the checks fail, it clears the code's records and
 * transfers to an error page. Otherwise it requires a login with the limit9 right, lists the
 * session's selected files and binds the friend list. Button3 then issues one random code for
 * every listed file, records each file under it and delivers the links by email, by site message,
 * or both.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Webdisk
{
    /// <summary>
    /// send 的摘要说明。
    /// </summary>
    public class send : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the selected file paths filled on first load; Button3_ServerClick reads them back
        /// on postback through view state, so it depends on that first fill.
        /// </summary>
        protected System.Web.UI.WebControls.ListBox ListBox1;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button3;
        protected System.Web.UI.WebControls.Label maildowntime;
        protected System.Web.UI.HtmlControls.HtmlInputText title;
        protected System.Web.UI.HtmlControls.HtmlInputText mailurl;
        protected System.Web.UI.HtmlControls.HtmlTextArea memo;
        protected System.Web.UI.WebControls.DropDownList friend;
        /// <summary>
        /// Comma-separated recipient user names, typed or appended by friend_SelectedIndexChanged,
        /// split again in Button3_ServerClick.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText To_User;
        protected System.Web.UI.WebControls.Label maildowncount;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            if (!this.Page.IsPostBack)
            {
                Webdisk.DAL.User u = new Webdisk.DAL.User();

                // The download branch runs before any login check, so a recipient without an
                // account can use a link as long as both code and downpath are present and
                // non-empty after SqlFilter.
                if (Request.QueryString["code"] != null && Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()) != "")
                {
                    if (Request.QueryString["downpath"] != null && DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString()) != "")
                    {
                        if (System.IO.File.Exists(DAL.Other.GetPath(DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString()))))
                        {
                            //add 2007-8-13 修改IIS直接下载的问题
                            if (Webdisk.DAL.Other.GetPath(DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString())).StartsWith(Server.MapPath("bin")))
                            {
                                // The resolved path is refused if it starts with the site's bin
                                // folder or web.config path, so the link cannot serve application
                                // files.
                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/nodown"), true);
                                Response.End();
                            }
                            if (Webdisk.DAL.Other.GetPath(DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString())).StartsWith(Server.MapPath("web.config")))
                            {
                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/nodown"), true);
                                Response.End();
                            }

                            Webdisk.DAL.FileOpr f = new Webdisk.DAL.FileOpr();
                            // The code must already be recorded for this exact downpath; the time
                            // and count checks that follow are skipped when the config value is
                            // "0", which means unlimited.
                            if (f.IsExistMailPick(DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()), DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString())))
                            {
                                if (DAL.Config.maildowntime == "0" || f.IsExistMailPickPass(DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()), DAL.Config.maildowntime))
                                {
                                    if (DAL.Config.maildowncount == "0" || f.IsExistMailPickCount(DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()), DAL.Config.maildowncount))
                                    {
                                        //add 2006-4-29 防下载脚本
                                        string downurl = DBUtility.Tools.SqlFilter(Request["downPath"].ToString());
                                        // Takes the owner name as the text before the first "/" in
                                        // the link path, e.g. "alice/docs/a.txt" gives "alice"; a
                                        // path with no "/" makes IndexOf return -1 and Substring
                                        // throw.
                                        downurl = downurl.Replace("..", "");
                                        string userno = downurl;
                                        int start = userno.IndexOf("/", 0, userno.Length - 1);
                                        userno = userno.Substring(0, start);
                                        // The owner level's "rate" value is handed to
                                        // ResponseFile, with 0 replaced by 102400.
                                        int j = Convert.ToInt32(u.GetUserLevelItem(userno, "rate"));
                                        if (j == 0)
                                            j = 102400;
                                        // The counter is raised before streaming, so
                                        // IsExistMailPickCount sees this download on the next
                                        // request.
                                        f.ExeSql("update allpath set MailCodecount=MailCodecount+1 where mailcode='" + DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");

                                        System.IO.FileInfo file = new System.IO.FileInfo(DAL.Other.GetPath(DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString())));
                                        //add 2006-4-29 修改下载速度和小文件crash的bug
                                        if (file.Length > 1024 * 512)
                                            DBUtility.IOTools.ResponseFile(this.Page.Request, this.Page.Response, DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString()), DAL.Other.GetPath(DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString())), j);
                                        else
                                            DBUtility.IOTools.DownFile(DAL.Other.GetPath(DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString())));
                                    }
                                    else
                                    {
                                        // Once the count is used up, rows with the code that were
                                        // never shared are deleted. Shared rows keep existing but
                                        // lose the code, so the link stops matching. This branch
                                        // acts on every path under the code.
                                        f.ExeSql("delete from allpath where share is null and mailcode='" + DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                        f.ExeSql("update allpath set mailcode='' where not share is null and mailcode='" + DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("send/exceeded"), true);
                                    }
                                }
                                else
                                {
                                    // The time-expired branch clears the code the same way, but
                                    // only for rows whose username+postion+filename equals this
                                    // downpath.
                                    f.ExeSql("delete from allpath where username+postion+filename='" + DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString()) + "' and share is null and mailcode='" + DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                    f.ExeSql("update allpath set mailcode='' where username+postion+filename='" + DBUtility.Tools.SqlFilter(Request.QueryString["downpath"].ToString()) + "' and not share is null and mailcode='" + DBUtility.Tools.SqlFilter(Request.QueryString["code"].ToString()) + "'");
                                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("send/expired"), true);
                                }
                            }
                            else
                            {
                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("send/incorrect"), true);
                            }
                        }
                        else
                        {
                            Server.Transfer("message_err.aspx?info=" + xml.GetStr("send/notexist"), true);
                        }
                        // Stops the response after a download or an error transfer, so the send
                        // form below is never rendered for a link request.
                        Response.End();
                    }
                }

                // 邮件下载码给没有帐号的收件人用：登录检查放在它后面
                DAL.Level.GetLoginInfo();
                // Sending requires the level item limit9 to equal "1".
                if (u.GetUserLevelItem(Session["username"].ToString(), "limit9") != "1")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("send/notauthorized1"), true);
                    Response.End();
                }

                // When the cache holds a LoginOther entry for this user, the rights are re-read
                // through Login.GetShow using the password decrypted from the cookie, and limit9
                // is checked again.
                if (base.Cache["LoginOther" + Session["username"].ToString()] != null)
                {
                    Webdisk.DAL.Login login = new Webdisk.DAL.Login();
                    System.Data.DataRow dr = login.GetShow(Session["username"].ToString(), Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value, Webdisk.DBUtility.Tools.Key));
                    if (dr["limit9"].ToString() != "1")
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("send/notauthorized2"), true);
                        Response.End();
                    }
                }

                // The session holds sharecount entries named s1..sN; entries ending in "/" are
                // folders and are skipped, so only files reach the list.
                for (int j = 1; j <= Convert.ToInt16(Session["sharecount"]); j++)
                {
                    if (Session["s" + j].ToString().EndsWith("/"))
                    {
                        continue;
                    }
                    else
                    {
                        ListBox1.Items.Add(Session["s" + j].ToString());
                    }
                }
                // With no files selected there is nothing to send, so the user is sent to an info
                // page.
                if (ListBox1.Items.Count == 0)
                {
                    Server.Transfer("message_info2.aspx?info=" + xml.GetStr("send/forward"), true);
                    return;
                }

                // A config value of "0" is shown as the unlimited text instead of a number.
                if (DAL.Config.maildowntime != "0")
                    maildowntime.Text = DAL.Config.maildowntime;
                else
                    maildowntime.Text = xml.GetStr("send/Notlimited");
                if (DAL.Config.maildowncount != "0")
                    maildowncount.Text = DAL.Config.maildowncount;
                else
                    maildowncount.Text = xml.GetStr("send/Notlimited");

                DAL.Level.GetLoginInfo();
                System.Data.DataSet ds = u.MyFriendAll(Session["username"].ToString());
                friend.DataSource = ds.Tables[0].DefaultView;
                friend.DataValueField = "friendname";
                friend.DataTextField = "friendname";
                friend.DataBind();
                ds.Dispose();
                // The placeholder sits at index 0, so picking any real friend changes the
                // selection and raises SelectedIndexChanged.
                friend.Items.Insert(0, xml.GetStr("send/Notappointed"));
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

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.friend.SelectedIndexChanged += new System.EventHandler(this.friend_SelectedIndexChanged);
            this.Button3.ServerClick += new System.EventHandler(this.Button3_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void friend_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Each pick adds the name plus a trailing comma; the empty last piece this leaves is
            // skipped when Button3_ServerClick splits on ','.
            To_User.Value = To_User.Value + friend.SelectedValue + ",";
        }

        private void Button3_ServerClick(object sender, System.EventArgs e)
        {
            // At least one email address or one user name is required.
            if (mailurl.Value == "" && To_User.Value == "")
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("send/emailaddressorusername"), true);
                return;
            }

            Webdisk.DAL.User u = new Webdisk.DAL.User();
            Webdisk.DAL.FileOpr f = new Webdisk.DAL.FileOpr();
            DAL.Level.GetLoginInfo();
            string mailcontent = "";
            // Draws 4 random bytes and masks off the sign bit, giving 0..2147483647; for example,
            // bytes read as -5 become 2147483643. Every file in this send shares the one decimal
            // code string.
            System.Security.Cryptography.RandomNumberGenerator Rom = System.Security.Cryptography.RandomNumberGenerator.Create();
            byte[] codebytes = new byte[4];
            Rom.GetBytes(codebytes);
            int code = BitConverter.ToInt32(codebytes, 0) & int.MaxValue;
            string mailstring = code.ToString();
            string tempstring;

            for (int i = 0; i <= ListBox1.Items.Count - 1; i++)
            {
                System.IO.FileInfo file;
                string username = "";
                //默认用户的文件或文件夹
                if (ListBox1.Items[i].Text.StartsWith("/"))
                {
                    username = Session["username"].ToString();
                }
                //共享用户的文件或文件夹
                else
                {
                    username = ListBox1.Items[i].Text.Substring(0, ListBox1.Items[i].Text.IndexOf("/"));
                    // Takes the folder part from the first "/" through the last one, e.g.
                    // "bob/docs/a.txt" gives username "bob" and limit1 "/docs/".
                    string limit1 = ListBox1.Items[i].Text.Substring(username.Length, ListBox1.Items[i].Text.LastIndexOf("/") + 1 - username.Length);
                    Webdisk.DAL.AllPath allpath = new Webdisk.DAL.AllPath();
                    // Access is refused only when the folder is not readable by all, no read right
                    // is granted to the current user and the owner is someone else.
                    if (!allpath.GetIsReadAll(limit1, username) && !allpath.GetRead(Session["username"].ToString(), limit1, username) && username != Session["username"].ToString())
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized2"), true);
                        return;
                    }
                }
                // The user's own items lack the owner prefix, so it is added before resolving the
                // path; shared items already carry it.
                if (username == Session["username"].ToString())
                    file = new System.IO.FileInfo(Webdisk.DAL.Other.GetPath(username + DBUtility.Tools.SqlFilter(ListBox1.Items[i].Text)));
                else
                    file = new System.IO.FileInfo(Webdisk.DAL.Other.GetPath(Webdisk.DBUtility.Tools.SqlFilter(ListBox1.Items[i].Text)));

                // Stores the owner, the page's path parameter, the name after the last "/", the
                // size, the lower-case extension without its dot ("a.PDF" gives "pdf") and the
                // time, all under the code.
                f.AddMailCodeFile(username, Webdisk.DBUtility.Tools.SqlFilter(Request["path"].ToString()), Webdisk.DBUtility.Tools.SqlFilter(ListBox1.Items[i].Text).Substring(Webdisk.DBUtility.Tools.SqlFilter(ListBox1.Items[i].Text).LastIndexOf("/") + 1), file.Length, (file.Extension.Length > 0 ? file.Extension.ToLower().Remove(0, 1) : ""), Convert.ToString(DateTime.Now), mailstring);
                // The link's downpath always starts with the owner name, which is the form the
                // download branch splits on "/" to find the owner.
                tempstring = mailcontent + "<a href='" + DAL.Other.GetWebSite() + "/send.aspx?code=" + mailstring + "&downpath=" + Server.UrlEncode((ListBox1.Items[i].Text.StartsWith("/") ? username : "") + Webdisk.DBUtility.Tools.SqlFilter(ListBox1.Items[i].Text)) + "'>" + file.Name + "</a><br>";
                mailcontent = tempstring;
            }

            System.Data.DataRow dr = u.GetUserShow(Session["username"].ToString());
            // A non-empty mail template has its &-placeholders replaced. &downtime is now plus
            // maildowntime days, and &frommail is the sender's stored address.
            string content = DAL.Config.mailcontent;
            if (content != "")
            {
                content = content.Replace("&fromname", Session["username"].ToString());
                content = content.Replace("&content", memo.Value);
                content = content.Replace("&downurl", mailcontent);
                content = content.Replace("&downtime", Convert.ToString(DateTime.Now.AddDays(Convert.ToInt16(DAL.Config.maildowntime))));
                content = content.Replace("&downcount", DAL.Config.maildowncount);
                content = content.Replace("&frommail", dr["uemail"].ToString());
            }
            else
            {
                content = memo.Value + "<p>" + mailcontent;
            }

            // Each non-empty comma-separated address gets its own SendMail call. The success page
            // is shown here only when no user names were given as well.
            if (mailurl.Value != "")
            {
                string[] mailAddresses;

                mailAddresses = mailurl.Value.Split(',');
                for (int i = 0; i <= mailAddresses.Length - 1; i++)
                {
                    if (mailAddresses[i] != null && mailAddresses[i] != "")
                    {
                        Webdisk.DBUtility.Tools.SendMail(Webdisk.DAL.Config.Mailname, mailAddresses[i], title.Value, content, Webdisk.DAL.Config.Mailip, Webdisk.DAL.Config.Mailusername, Webdisk.DAL.Config.Mailpassword);
                    }
                }
                if (To_User.Value == "")
                    Server.Transfer("message_ok.aspx?info=" + xml.GetStr("send/Emailsentsuccessfully") + "&url=" + Request["path"].ToString(), true);
            }

            if (To_User.Value != "")
            {
                string[] userNames;

                userNames = To_User.Value.Split(',');
                bool sent = false;
                for (int i = 0; i <= userNames.Length - 1; i++)
                {
                    if (userNames[i] != null && userNames[i] != "")
                    {
                        if (u.IsExist1(userNames[i]))
                        {
                            Webdisk.DAL.Level fUserLoginLevel = new Webdisk.DAL.Level();
                            Webdisk.Model.reg ru = u.GetUserInfo(userNames[i]);
                            //查询用户是否有此权限，并达到限制
                            Webdisk.Model.Level t = fUserLoginLevel.GetLevelInfo(ru.Level);
                            // Compares the recipient level's LyCount, where 0 means unlimited,
                            // with the sender's type "2" count. Any refused or unknown name
                            // transfers to an error page and ends the request, but messages
                            // already inserted for earlier names stay.
                            if (t.LyCount == 0 || t.LyCount > u.GetCount("2", Session["username"].ToString()))
                            {
                                u.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('" + Session["username"].ToString() + "','" + DBUtility.Tools.SqlFilter(userNames[i]) + "','" + DBUtility.Tools.SqlFilter(title.Value) + "','" + DBUtility.Tools.SqlFilter1(content) + "','" + DateTime.Now + "','1')");
                                sent = true;
                            }
                            else
                                Server.Transfer("message_err.aspx?info=" + userNames[i] + xml.GetStr("send/Exceed"), true);
                        }
                        else
                            Server.Transfer("message_err.aspx?info=" + userNames[i] + xml.GetStr("send/notexist1"), true);
                    }
                }
                // The success page is shown only if at least one message row was inserted.
                if (sent)
                    Server.Transfer("message_ok.aspx?info=" + xml.GetStr("send/sentsuccessfully") + "&url=ContentPane.aspx?path=" + Request["path"].ToString(), true);
            }
        }
    }
}

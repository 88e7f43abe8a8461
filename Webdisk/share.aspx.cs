/*
 * Lets a signed-in user set sharing options on one or more of their own paths, held in Session as
 * sharecount plus s1..sN; a path ending in "/" is a folder and any other path is a file. On first
 * load the page checks the user's rights and copies the path list into ViewState. It then fills
 * the four name lists, share mode, password, checkboxes, upload code and category dropdowns from
 * the AllPath row of the first path. On each postback, names posted through Hidden1 are added to
 * the list chosen by the type field, and the remove buttons drop the selected entry. Saving
 * (Button3) makes sure an AllPath row exists for each path, walking folders on disk through
 * readpath, then writes the settings, clears cached listings and moves to a success page.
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
using Webdisk.DBUtility;
using Webdisk.Model;
using Level = Webdisk.DAL.Level;

namespace Webdisk
{
    /// <summary>
    /// Code-behind for the share settings page; the protected fields are bound to the page's
    /// controls by name.
    /// </summary>
    public class share : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.TextBox TextBox1;
        protected System.Web.UI.WebControls.Button Button9;
        protected System.Web.UI.WebControls.TextBox TextBox2;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.CheckBox CheckBox1;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button3;
        protected System.Web.UI.WebControls.CheckBox CheckBox2;
        protected System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
        protected System.Web.UI.WebControls.Panel Panel1;
        protected System.Web.UI.WebControls.CheckBox CheckBox5;
        protected System.Web.UI.WebControls.CheckBox CheckBox4;
        protected System.Web.UI.WebControls.CheckBox CheckBox3;
        protected System.Web.UI.WebControls.Panel Panel2;
        protected System.Web.UI.WebControls.Panel Panel3;
        protected System.Web.UI.WebControls.Button Button12;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button8;
        protected System.Web.UI.WebControls.Button Button7;
        protected System.Web.UI.WebControls.ListBox ListBox2;
        protected System.Web.UI.WebControls.Button Button11;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button6;
        protected System.Web.UI.WebControls.Button Button5;
        protected System.Web.UI.WebControls.ListBox ListBox1;
        protected System.Web.UI.WebControls.Button Button14;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button4;
        protected System.Web.UI.WebControls.Button Button10;
        protected System.Web.UI.WebControls.ListBox ListBox4;
        protected System.Web.UI.WebControls.Button Button13;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button2;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.WebControls.ListBox ListBox3;
        protected System.Web.UI.HtmlControls.HtmlInputText TextBox3;
        /// <summary>
        /// Holds the query that Page_Load builds on first load to read the share lists of the first
        /// path.
        /// </summary>
        private string sql;
        /// <summary>
        /// Comma-separated names sent from the client, each followed by a comma; Page_Load adds
        /// them to a list and then empties this field.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden1;
        /// <summary>
        /// Picks which list Hidden1's names go to: "1" to ListBox1, "2" to ListBox2, "3" to
        /// ListBox3, "4" to ListBox4.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden type;
        protected System.Web.UI.WebControls.DropDownList kind1;
        protected System.Web.UI.WebControls.DropDownList kind2;
        protected System.Web.UI.WebControls.Panel Panel4;
        /// <summary>
        /// Upload code for the shared path; on save a non-empty value is checked against the user's
        /// existing codes with IsExistPickCode.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText uploadcode;

        /// <summary>
        /// Data helpers reused by every handler of this page instance.
        /// </summary>
        private FileOpr fileOpr = new FileOpr();
        private Kind kind = new Kind();
        private Webdisk.DAL.User user = new Webdisk.DAL.User();
        private AllPath allPath = new AllPath();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. it's
        /// becomes it''s; null is returned as null.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
       
            Level.GetLoginInfo();
            //在服务器端控件中添加到列表框
            if (Hidden1.Value != "")
            {
                string[] str;
                // A null value becomes "", which matches none of the branches below, so no names
                // are added.
                string type = Tools.SqlFilter(this.type.Value);
                if (type == null)
                {
                    type = "";
                }

                type = string.Intern(type);

                if (type == "1")
                {
                    // The loop stops before the last element because each name ends with a comma,
                    // e.g. "ann,bob," splits to ann, bob and an empty entry, and only ann and bob
                    // are added; a name with no trailing comma would be dropped.
                    str = Tools.SqlFilter(Hidden1.Value).Split(',');

                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox1.Items.Add(str[i]);
                    }
                }
                else if (type == "2")
                {
                    str = Tools.SqlFilter(Hidden1.Value).Split(',');

                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox2.Items.Add(str[i]);
                    }
                }

                else if (type == "3")
                {
                    str = Tools.SqlFilter(Hidden1.Value).Split(',');

                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox3.Items.Add(str[i]);
                    }
                }
                else if (type == "4")
                {
                    str = Tools.SqlFilter(Hidden1.Value).Split(',');
                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox4.Items.Add(str[i]);
                    }
                }
            }
            // Clearing the field means it renders empty, so the next postback does not add the
            // same names again.
            Hidden1.Value = "";
            string path = "";
            // Everything below runs only on first load; on postbacks the lists, checkboxes and
            // dropdowns keep the state the browser sent back.
            if (!this.IsPostBack)
            {
                // A user whose limit5 item is not "1" is sent to the error page and sees none of
                // the settings.
                if (user.GetUserLevelItem(Session["username"].ToString(), "limit5") != "1")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("share/notauthorizedtoshare1"), true);
                    Response.End();
                }

                // While a cache entry "LoginOther"+username exists, limit5 is checked again, this
                // time on the row Login.GetShow returns for the username and the password
                // decrypted from the "password" cookie.
                if (base.Cache["LoginOther" + Session["username"].ToString()] != null)
                {
                    Webdisk.DAL.Login l = new Webdisk.DAL.Login();
                    DataRow dr = l.GetShow(Session["username"].ToString(), Tools.Decrypt(base.Request.Cookies["password"].Value, Tools.Key));
                    if (dr["limit5"].ToString() != "1")
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("share/notauthorizedtoshare2"), true);
                        Response.End();
                    }
                }
                // Without limit11 the upload code box is disabled; the same is done below through
                // the cached-login row when its limit8 item is not "1".
                if (user.GetUserLevelItem(Session["username"].ToString(), "limit11") != "1")
                {
                    uploadcode.Disabled = true;
                }
                if (base.Cache["LoginOther" + Session["username"].ToString()] != null)
                {
                    Webdisk.DAL.Login l = new Webdisk.DAL.Login();
                    DataRow dr = l.GetShow(Session["username"].ToString(), Tools.Decrypt(base.Request.Cookies["password"].Value, Tools.Key));
                    if (dr["limit8"].ToString() != "1")
                    {
                        uploadcode.Disabled = true;
                    }
                }
                // Button3_ServerClick reads the count and the s1..sN paths from ViewState, not
                // Session, so they have to be copied here on first load.
                ViewState["sharecount"] = Session["sharecount"];
                // A missing sharecount converts to 0 and the loop does not run. Each path is added
                // to Label1 on its own line, and the first one is kept in path because it decides
                // which settings are shown.
                for (int i = 1; i <= Convert.ToInt16(Session["sharecount"]); i++)
                {

                    ViewState["s" + i] = Session["s" + i].ToString();
                    Label1.Text += Session["s" + i].ToString() + "<br>";
                    if (i == 1)
                    {
                        path = Session["s" + i].ToString();
                    }
                }
                // True only when the single chosen path is the root "/"; a notice is then added
                // after it.
                if (Label1.Text == "/<br>")
                {
                    Label1.Text = Label1.Text + "&nbsp;&nbsp;<font color=red>" + xml.GetStr("share/notice") + "</font>";
                }

                // The query shape follows the kind of path. The root matches Postion '/'. A folder
                // such as /a/b/ matches Postion /a/ plus DirName b plus '/'. A file such as
                // /a/x.txt matches Postion /a/ plus FileName x.txt.
                if (path == "/")
                {
                    sql = "Select ShareSee,ShareAdd,ShareEdit,ShareDel from AllPath where username='" + Session["username"].ToString() + "' and Postion='/'";
                }
                else if (path.EndsWith("/"))
                {
                    sql = "Select ShareSee,ShareAdd,ShareEdit,ShareDel from AllPath where username='" + Session["username"].ToString() + "' and Postion+dirname+'/'='" + SqlQuote(path) + "'";
                }
                else
                {
                    sql = "Select ShareSee,ShareAdd,ShareEdit,ShareDel from AllPath where username='" + Session["username"].ToString() + "' and Postion+filename='" + SqlQuote(path) + "'";
                }
      
                // Only the first row returned is used; when there is no row the lists keep
                // whatever the loop above added from Hidden1.
                DataSet ds = allPath.GetHomeApply(sql);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    ListBox1.Items.Clear();
                    // Each share column holds names that each end with a comma, the same format
                    // Button3_ServerClick writes, so the last split element is skipped here as
                    // well.
                    string[] str = ds.Tables[0].Rows[0]["ShareSee"].ToString().Split(',');
                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox1.Items.Add(str[i]);
                    }

                    ListBox2.Items.Clear();
                    str = ds.Tables[0].Rows[0]["ShareAdd"].ToString().Split(',');
                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox2.Items.Add(str[i]);
                    }

                    ListBox3.Items.Clear();
                    str = ds.Tables[0].Rows[0]["ShareEdit"].ToString().Split(',');
                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox3.Items.Add(str[i]);
                    }

                    ListBox4.Items.Clear();
                    str = ds.Tables[0].Rows[0]["ShareDel"].ToString().Split(',');
                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        this.ListBox4.Items.Add(str[i]);
                    }
                }

                // Reads the stored settings of the first path. For the folder /a/b/, path2 is /a/b
                // and the name passed is b. For the file /a/x.txt, the position /a/ and the name
                // x.txt are passed.
                Allpath al;
                if (path.EndsWith("/"))
                {
                    string path2 = path.Remove(path.Length - 1, 1);
                    al = allPath.GetDirShareInfo(Session["username"].ToString(), IOTools.getParentDirectory(path), path2.Substring(path2.LastIndexOf("/") + 1), "");
                    Panel4.Visible = true;
                }
                else
                {
                    string fn = path.Substring(path.LastIndexOf("/") + 1);
                    al = allPath.GetDirShareInfo(Session["username"].ToString(), path.Substring(0, path.LastIndexOf("/") + 1), "", fn);
                }

                // Shows the stored share mode when there is one; otherwise the first option is
                // selected.
                if (al != null && al.Share != "")
                {
                    RadioButtonList1.SelectedValue = al.Share;
                }
                else
                {
                    RadioButtonList1.SelectedIndex = 0;
                }
                // Called directly so the panels match the selection on first render, since
                // SelectedIndexChanged does not fire on the initial load.
                RadioButtonList1_SelectedIndexChanged(sender, e);

                if (al != null)
                {
                    // The stored open password, the three file-right flags stored as "1", and any
                    // upload code are copied into their controls.
                    TextBox3.Value = al.OpenPass;
                    if (al.AddFile == "1")
                    {
                        CheckBox3.Checked = true;
                    }
                    if (al.EditFile == "1")
                    {
                        CheckBox4.Checked = true;
                    }
                    if (al.DelFile == "1")
                    {
                        CheckBox5.Checked = true;
                    }
                    if (al.UploadCode != null && al.UploadCode != "")
                    {
                        uploadcode.Value = al.UploadCode;
                    }
                }

                //业务分类
                DataSet ds8 = kind.Kind1All();
                // First-level categories are bound with id as the value. The "not specified" text
                // inserted at index 0 has that same text as its value, and the save handler and
                // kind1_SelectedIndexChanged both test for it.
                kind1.DataSource = ds8.Tables[0].DefaultView;
                kind1.DataTextField = "kind";
                kind1.DataValueField = "id";
                kind1.DataBind();
                kind1.Items.Insert(0, xml.GetStr("share/Notspecified"));

                // A stored kind of "" or "0" leaves the placeholder selected. When GetKind1ID
                // gives a non-zero parent, kind is read as a second-level entry: its parent is
                // selected, kind2 is filled for that parent, and kind is selected there. Otherwise
                // kind is selected directly in kind1.
                if (al != null && al.Kind != "" && al.Kind != "0")
                {
                    if (kind.GetKind1ID(al.Kind) != 0)
                    {
                        kind1.SelectedValue = kind.GetKind1ID(al.Kind).ToString();

                        ds8 = kind.Kind2All(kind1.SelectedValue);
                        kind2.DataSource = ds8.Tables[0].DefaultView;
                        kind2.DataTextField = "rootkind1";
                        kind2.DataValueField = "rootkind3";
                        kind2.DataBind();

                        kind2.Items.Insert(0, xml.GetStr("share/Notspecified"));
                        kind2.SelectedValue = al.Kind.ToString();
                    }
                    else
                    {
                        kind1.SelectedValue = al.Kind.ToString();
                    }
                }
                // Disposes whichever DataSet ds8 last held: the second-level one if it was loaded,
                // otherwise the first-level one.
                ds8.Dispose();
            }

        }
        /// <summary>
        /// 读取指定文件夹中的所有文件和文件夹的信息
        /// </summary>
        /// <param name="username">用户目录</param>
        /// <param name="Path">路径</param>
        public void readpath(string username, string Path)
        {
            // Records on-disk contents under username+Path in AllPath. Path must end with "/"
            // because names are joined to it directly. A subfolder is inserted and then descended
            // into only when IsExist finds no row for it, so folders already recorded are not
            // walked again.
            DirectoryInfo thisdir = new DirectoryInfo(Other.GetPath(username + Path));
            FileInfo[] files = thisdir.GetFiles();
            DirectoryInfo[] dir = thisdir.GetDirectories();
            for (int i = 0; i < dir.Length; i++)
            {
                if (fileOpr.IsExist(username, Path, dir[i].Name))
                {
                    ;
                }
                else
                {
                    user.ExeSql("insert into AllPath (UserName,Postion,DirName,LastTime) values ('" + username + "','" + SqlQuote(Path) + "','" + SqlQuote(dir[i].Name) + "','" + dir[i].LastWriteTime + "')");

                    // Recursion uses the new folder as the position, e.g. / plus docs gives
                    // /docs/.
                    readpath(username, Path + dir[i].Name + "/");
                }
            }
            for (int j = 0; j < files.Length; j++)
            {
                FileInfo fl = files[j];
                // Files already recorded by IsExist1 are left unchanged.
                if (fileOpr.IsExist1(username, Path, fl.Name))
                {
                    ;
                }
                else if (fl.Length >= 2069064448)
                {
                    ;
                }
                else
                {
                    // The extension is stored without its dot, e.g. "report.pdf" gives "pdf"; a
                    // file with no extension stores "". New rows start with DownCount 0.
                    string ext = fl.Extension.Length > 0 ? fl.Extension.Substring(1, fl.Extension.Length - 1) : "";
                    user.ExeSql("insert into AllPath (UserName,Postion,FileName,FileSize,FileExt,LastTime,DownCount) values ('" + username + "','" + SqlQuote(Path) + "','" + SqlQuote(fl.Name) + "'," + fl.Length + ",'" + SqlQuote(ext) + "','" + fl.LastWriteTime + "',0)");
                }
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

            // Ties view state to the session ID, so view state posted under a different session
            // fails validation; it is set in OnInit because view state is loaded after
            // initialization.
            ViewStateUserKey = Session.SessionID;

        }
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.RadioButtonList1.SelectedIndexChanged += new System.EventHandler(this.RadioButtonList1_SelectedIndexChanged);
            this.kind1.SelectedIndexChanged += new System.EventHandler(this.kind1_SelectedIndexChanged);
            this.Button6.ServerClick += new System.EventHandler(this.Button6_ServerClick);
            this.Button8.ServerClick += new System.EventHandler(this.Button8_ServerClick);
            this.Button2.ServerClick += new System.EventHandler(this.Button2_ServerClick);
            this.Button4.ServerClick += new System.EventHandler(this.Button4_ServerClick);
            this.Button3.ServerClick += new System.EventHandler(this.Button3_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// Index 0 hides every panel. Indexes 1 and 2 show Panels 1, 3 and 4. Index 3 shows Panels
        /// 2 and 4, hides Panel1 and leaves Panel3 as it was. No selection (-1) changes nothing.
        /// </summary>
        private void RadioButtonList1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (RadioButtonList1.SelectedIndex)
            {
                case 0: Panel1.Visible = false; Panel2.Visible = false; Panel3.Visible = false; Panel4.Visible = false; break;
                case 1: Panel1.Visible = true; Panel2.Visible = false; Panel3.Visible = true; Panel4.Visible = true; break;
                case 2: Panel1.Visible = true; Panel2.Visible = false; Panel3.Visible = true; Panel4.Visible = true; break;
                case 3: Panel1.Visible = false; Panel2.Visible = true; Panel4.Visible = true; break;
            }
        }

        /// <summary>
        /// Saves the form's settings to every path stored in ViewState, then transfers to the
        /// success page.
        /// </summary>
        void Button3_ServerClick(object sender, System.EventArgs e)
        {

            Level.GetLoginInfo();
            string fileName = "", see = "", edit = "", add = "", del = "";
            string fa = "", fm = "", fd = "";
            string kindid = "";
            string position = "";
            {
                // Each list becomes the text of its entries, each filtered and followed by a
                // comma, e.g. ann and bob give "ann,bob,", which is the format Page_Load splits.
                for (int i = 0; i < ListBox1.Items.Count; i++)
                {
                    see = see + Tools.SqlFilter(ListBox1.Items[i].Text) + ",";
                }
                for (int i = 0; i < ListBox2.Items.Count; i++)
                {
                    add = add + Tools.SqlFilter(ListBox2.Items[i].Text) + ",";
                }
                for (int i = 0; i < ListBox3.Items.Count; i++)
                {
                    edit = edit + Tools.SqlFilter(ListBox3.Items[i].Text) + ",";
                }
                for (int i = 0; i < ListBox4.Items.Count; i++)
                {
                    del = del + Tools.SqlFilter(ListBox4.Items[i].Text) + ",";
                }
                // Checked boxes become "1" and unchecked ones "", the values Page_Load tests when
                // it reloads.
                if (CheckBox3.Checked == true)
                {
                    fa = "1";
                }
                else
                {
                    fa = "";
                }
                if (CheckBox4.Checked == true)
                {
                    fm = "1";
                }
                else
                {
                    fm = "";
                }
                if (CheckBox5.Checked == true)
                {
                    fd = "1";
                }
                else
                {
                    fd = "";
                }

                // When a non-empty upload code is already in use according to IsExistPickCode, the
                // user goes to the error page before any row is written.
                if (uploadcode.Value != "")
                {
                    if (allPath.IsExistPickCode(Session["username"].ToString(), uploadcode.Value))
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("share/codedup"), true);
                        Response.End();
                    }
                }
                
                // The path count comes from ViewState, copied there on first load; a missing value
                // gives 0 and nothing is written.
                int count = Convert.ToInt16(this.ViewState["sharecount"]);
            
                for (int i = 1; i <= count; i++)
                {
                    if (ViewState["s" + i].ToString().EndsWith("/"))
                    {
                        // For the root, share mode "0" deletes every AllPath row of the user. Any
                        // other mode makes sure a root row exists (Postion '/', Root '1') and
                        // indexes the whole tree with readpath.
                        if (ViewState["s" + i].ToString() == "/")
                        {
                            if (RadioButtonList1.SelectedValue == "0")
                            {
                                user.ExeSql("delete from AllPath where username='" + Session["username"].ToString() + "'");
                            }
                            else
                            {
                                if (!fileOpr.IsExistDir1(Session["username"].ToString(), "/"))
                                {
                                    user.ExeSql("insert into AllPath (UserName,Postion,LastTime,Root) values ('" + Session["username"].ToString() + "','/','" + DateTime.Now + "','1')");
                                }
                                readpath(Session["username"].ToString(), "/");
                            }
                        }
                        else
                        {
                            // For /a/b/, dirpath is /a/b, parent is /a/ and the folder name is b.
                            string dirpath = ViewState["s" + i].ToString().Remove(ViewState["s" + i].ToString().Length - 1, 1);
                            string parent = dirpath.Substring(0, dirpath.LastIndexOf("/") + 1);
                            if (RadioButtonList1.SelectedValue == "0")
                            {
                                // Mode "0" deletes the folder's own row and every row whose
                                // Postion starts with the full folder path, which covers
                                // everything beneath it.
                                user.ExeSql("delete from AllPath where username='" + Session["username"].ToString() + "' and ((mid(Postion,1," + ViewState["s" + i].ToString().Length + ")='" + SqlQuote(ViewState["s" + i].ToString()) + "') or (postion+DirName+'/'='" + SqlQuote(ViewState["s" + i].ToString()) + "'))");
                            }
                            else
                            {
                                // Otherwise a Root '1' row for the folder is added when
                                // IsExistDir1 finds none, and its contents are indexed.
                                if (!fileOpr.IsExistDir1(Session["username"].ToString(), ViewState["s" + i].ToString()))
                                {
                                    user.ExeSql("insert into AllPath (UserName,Postion,DirName,LastTime,Root) values ('" + Session["username"].ToString() + "','" + SqlQuote(parent) + "','" + SqlQuote(dirpath.Substring(dirpath.LastIndexOf("/") + 1)) + "','" + DateTime.Now + "','1')");
                                }
                                readpath(Session["username"].ToString(), ViewState["s" + i].ToString());
                            }
                        }
                    }
                    else
                    {
                        // Splits a file path such as /a/x.txt into position /a/ and fileName
                        // x.txt; the update further down uses both.
                        fileName = ViewState["s" + i].ToString();
                        position = fileName.Substring(0, fileName.LastIndexOf("/") + 1);
                        fileName = fileName.Substring(fileName.LastIndexOf("/") + 1);

                        if (!fileOpr.IsExist1(Session["username"].ToString(), position, fileName))
                        {

                            // The disk location is taken from the request's path value joined with
                            // fileName; the row is inserted only when the length is below the same
                            // limit readpath uses.
                            FileInfo fs = new FileInfo(Other.GetPath(Session["username"].ToString() + Tools.SqlFilter(Request["path"].ToString())) + fileName);


                            if (fs.Length < 2069064448)
                            {
                                string ext = fs.Extension.Length > 0 ? fs.Extension.Substring(1, fs.Extension.Length - 1) : "";
                                user.ExeSql("insert into AllPath (UserName,Postion,FileName,FileSize,FileExt,LastTime,DownCount) values ('" + Session["username"].ToString() + "','" + SqlQuote(position) + "','" + SqlQuote(fileName) + "'," + fs.Length + ",'" + SqlQuote(ext) + "','" + fs.LastWriteTime + "',0)");
                            }
                        }
                    }

                    // The category is "0" when kind1 shows the placeholder or is empty; otherwise
                    // the kind2 choice is used when set, else the kind1 choice.
                    kindid = "0";
                    if (kind1.SelectedValue != "" && kind1.SelectedValue != xml.GetStr("share/Notspecified"))
                    {
                        if (kind2.SelectedValue != "" && kind2.SelectedValue != xml.GetStr("share/Notspecified"))
                        {
                            kindid = kind2.SelectedValue;
                        }
                        else
                        {
                            kindid = kind1.SelectedValue;
                        }
                    }

                    if (ViewState["s" + i].ToString().EndsWith("/"))
                    {
                        // For a folder, the settings and upload code are written to the folder's
                        // own row and to every row below it.
                        user.ExeSql("update AllPath set Share='" + SqlQuote(RadioButtonList1.SelectedValue) + "',OpenPass='" + Tools.SqlFilter(TextBox3.Value) + "',ShareSee='" + see + "',ShareAdd='" + add + "',ShareEdit='" + edit + "',ShareDel='" + del + "',AddFile='" + fa + "',EditFile='" + fm + "',DelFile='" + fd + "',kind=" + Convert.ToInt64(kindid) + ",UploadCode='" + SqlQuote(uploadcode.Value) + "' where username='" + Session["username"].ToString() + "' and ((mid(Postion,1," + ViewState["s" + i].ToString().Length + ")='" + SqlQuote(ViewState["s" + i].ToString()) + "') or (postion+DirName+'/'='" + SqlQuote(ViewState["s" + i].ToString()) + "'))");

                        // Rows below the folder whose root is null get root ''. Rows that already
                        // have a value, such as the Root '1' rows inserted above, keep it.
                        user.ExeSql("update AllPath set root='' where username='" + Session["username"].ToString() + "' and ((mid(Postion,1," + ViewState["s" + i].ToString().Length + ")='" + SqlQuote(ViewState["s" + i].ToString()) + "') or (postion+DirName+'/'='" + SqlQuote(ViewState["s" + i].ToString()) + "')) and root is null");
                    }
                    else
                    {

                        // For a file, only its own row is updated; the upload code is not written
                        // for files.
                        user.ExeSql("update AllPath set Share='" + SqlQuote(RadioButtonList1.SelectedValue) + "',OpenPass='" + Tools.SqlFilter(TextBox3.Value) + "',ShareSee='" + see + "',ShareAdd='" + add + "',ShareEdit='" + edit + "',ShareDel='" + del + "',AddFile='" + fa + "',EditFile='" + fm + "',DelFile='" + fd + "',kind=" + Convert.ToInt64(kindid) + " where username='" + Session["username"].ToString() + "' and Postion='" + SqlQuote(position) + "' and FileName='" + SqlQuote(fileName) + "'");

                        // The file's row always gets root '', whatever it held before.
                        user.ExeSql("update AllPath set root='' where username='" + Session["username"].ToString() + "' and Postion='" + SqlQuote(position) + "' and FileName='" + SqlQuote(fileName) + "'");                         
                    }

                }

                // Removes the cached entries keyed by username+path and username+path+"tu", so the
                // changed settings are read again next time.
                if (Cache[Session["username"].ToString() + Request["path"].ToString()] != null)
                {
                    Cache.Remove(Session["username"].ToString() + Request["path"].ToString());
                }
                if (Cache[Session["username"].ToString() + Request["path"].ToString() + "tu"] != null)
                {
                    Cache.Remove(Session["username"].ToString() + Request["path"].ToString() + "tu");
                }                  
                
            }

            // Sends the user to the success page, which is given ContentPane.aspx with the same
            // path as the return URL.
            Server.Transfer("message_ok.aspx?info=" + xml.GetStr("share/Settingsuccessful") + "&url=ContentPane.aspx?Path=" + Request["path"].ToString(), true);
        }

        /// <summary>
        /// Removes the selected name from ListBox1; nothing happens when no name is selected. The
        /// three handlers below do the same for ListBox2, ListBox3 and ListBox4.
        /// </summary>
        void Button6_ServerClick(object sender, System.EventArgs e)
        {

            if (this.ListBox1.SelectedIndex != -1)
            {
                this.ListBox1.Items.RemoveAt(this.ListBox1.SelectedIndex);
            }
        }
        void Button8_ServerClick(object sender, System.EventArgs e)
        {

            if (this.ListBox2.SelectedIndex != -1)
            {
                this.ListBox2.Items.RemoveAt(this.ListBox2.SelectedIndex);
            }
        }
        void Button2_ServerClick(object sender, System.EventArgs e)
        {

            if (this.ListBox3.SelectedIndex != -1)
            {
                this.ListBox3.Items.RemoveAt(this.ListBox3.SelectedIndex);
            }
        }
        void Button4_ServerClick(object sender, System.EventArgs e)
        {

            if (this.ListBox4.SelectedIndex != -1)
            {
                this.ListBox4.Items.RemoveAt(this.ListBox4.SelectedIndex);
            }
        }

        /// <summary>
        /// Refills kind2 with the second-level entries of the chosen first-level category, with the
        /// placeholder inserted on top. When the placeholder is chosen, kind2 is cleared down to
        /// just the placeholder.
        /// </summary>
        protected void kind1_SelectedIndexChanged(object sender, EventArgs e)
        {
 
            if (kind1.SelectedValue != xml.GetStr("share/Notspecified"))
            {
                DataSet ds8;
                ds8 = kind.Kind2All(kind1.SelectedValue);
                kind2.DataSource = ds8.Tables[0].DefaultView;
                kind2.DataTextField = "rootkind1";
                kind2.DataValueField = "rootkind3";
                kind2.DataBind();
                kind2.Items.Insert(0, xml.GetStr("share/Notspecified"));
                ds8.Dispose();
            }
            else
            {
                kind2.Items.Clear();
                kind2.Items.Insert(0, xml.GetStr("share/Notspecified"));
            }
        }

        /// <summary>
        /// Empty constructor; all set-up happens in OnInit and Page_Load.
        /// </summary>
        public share()
        {
        }

    }
}

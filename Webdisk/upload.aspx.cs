/*
 * Serves the upload page for a web disk folder and saves posted files or web shortcuts into that
 * folder. On the first GET, Page_Load checks the Path query value and chooses shared-access mode
 * (a non-empty "out" value) or logged-in mode. It checks permissions and works out how many bytes
 * may be uploaded. It keeps path, username, limit1, limit2, DiLength and the quota values in
 * ViewState for the postbacks, and encrypts a "|"-joined summary into the "cook" cookie.
 * btn_upload_Click and Submit_ServerClick read that ViewState, write files that IsInOwnerFolder
 * keeps inside the owner's folder, record them through FileOpr, and then clear the folder's cache
 * entries.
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
using Mytaoyuan.Com.Upload;

using Scripting;
using Level = Webdisk.DAL.Level;
namespace Webdisk
{
	/// <summary>
	/// Upload 的摘要说明。
	/// </summary>
	public class upload : System.Web.UI.Page
	{
		#region ---
    
    protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
    protected System.Web.UI.WebControls.Label notype;	
    protected System.Web.UI.WebControls.Button btn_upload;
    protected System.Web.UI.HtmlControls.HtmlInputFile file1;
    /// <summary>
    /// Bytes already used on the disk owner's folder, counted in Page_Load. It is copied to
    /// ViewState["DiLength"] because fields are lost between requests.
    /// </summary>
    long DiLength;
    protected System.Web.UI.HtmlControls.HtmlInputHidden allowsize;
    protected System.Web.UI.HtmlControls.HtmlInputHidden usesize;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidpath;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hiduploadsize;
    protected System.Web.UI.WebControls.Label txtpath;
    protected System.Web.UI.HtmlControls.HtmlInputFile files;
    protected System.Web.UI.HtmlControls.HtmlInputHidden maxsize;
    protected System.Web.UI.WebControls.Panel Panel1;
    protected System.Web.UI.WebControls.LinkButton LinkButton1;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidpath2;
    protected System.Web.UI.WebControls.Button btn_return;
    protected System.Web.UI.HtmlControls.HtmlInputText Text1;
    protected System.Web.UI.HtmlControls.HtmlInputText Text3;
    protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
    protected System.Web.UI.WebControls.Button btn_return1;
    protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hidurl;
    protected System.Web.UI.HtmlControls.HtmlInputButton Submit;
    /// <summary>
    /// Set to "?out=" plus the query value only in shared-access mode, and left null otherwise.
    /// </summary>
    protected string outstr;
    /// <summary>
    /// Target path, reloaded from ViewState["path"] at the start of each postback handler.
    /// </summary>
    private string limit1 = "";
    /// <summary>
    /// Data access object used for level items, space totals and user info.
    /// </summary>
    User user = new User();
		#endregion ---
    
		/// <summary>
		/// Does its work only on the first request. Postback handlers run after it and depend on
		/// the ViewState entries written here.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
      string cookstr = "";
      // A missing or empty Path ends the response, so every later step can assume Path has text.
      if(Request.QueryString["Path"]==null) 
      { 
        Response.Write(xml.GetStr("upload/Uploaderror")+"<a href=ContentPane.aspx>&lt;" + xml.GetStr("upload/Return") + "&gt;</a>"); 
        Response.End(); 
      }
      else if(Request.QueryString["Path"].ToString()=="") 
      { 
        Response.Write(xml.GetStr("upload/Uploaderror")+"<a href=ContentPane.aspx>&lt;" + xml.GetStr("upload/Return") + "&gt;</a>"); Response.End();
      }

      if (IsPostBack == false)
      {
        string path = "";
        // A non-empty "out" value selects shared-access mode. With "1" the username comes from the
        // myusername cookie; with any other value it is the text before the first "/" in Path, so
        // "alice/docs" gives "alice".
        if (Request.QueryString["out"] != null && Request.QueryString["out"].ToString() != "")
        {
          outstr = "?out=" + Request.QueryString["out"].ToString();
          if (Request["out"].ToString() == "1")
          {
            ViewState["username"] = Server.UrlDecode(Request.Cookies["myusername"].Value);
          }
          else
          {
            ViewState["username"] = Request.QueryString["Path"].ToString().Substring(0, Request.QueryString["Path"].ToString().IndexOf("/"));
            Response.Cookies["myusername"].Value = ViewState["username"].ToString();
          }
          ViewState["path"] = Tools.SqlFilter(Request.QueryString["Path"].ToString());
          path = Tools.SqlFilter(Request.QueryString["Path"].ToString());
          txtpath.Text = path;
          // limit1 is the path from its first "/" onward ("alice/docs" gives "/docs") and limit2
          // is the decoded username; these are the folder and owner that the permission check is
          // asked about.
          ViewState["limit1"] = ViewState["path"].ToString().Remove(0, ViewState["path"].ToString().IndexOf("/"));
          ViewState["limit2"] = Server.UrlDecode(ViewState["username"].ToString());
          if (Request.QueryString["out"].ToString() == "1")
          {
            AllPath part = new AllPath();
            // With out=1 the session user needs GetAdd permission on that folder. Server.Transfer
            // ends the request, so the return is never reached.
            if (part.GetAdd(Convert.ToString(Session["username"]), ViewState["limit1"].ToString(), ViewState["limit2"].ToString()) == false)
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notallowed"), true);
              return;
            }
          }
          else
          {
            // out=2 只打开此访客在 uploadfile.aspx 输入上传码的目录
            if (Convert.ToString(Session["uploadcodepath"]) != Request.QueryString["Path"].ToString())
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notallowed"), true);
              return;
            }
          }
          // Quota items read for the folder owner, not for the session user.
          ViewState["size"] = user.GetUserLevelItem(ViewState["username"].ToString(), "Spacesize");
          ViewState["uploadsize"] = user.GetUserLevelItem(ViewState["username"].ToString(), "uploadsize");
          // Marks shared-access mode with the outcook cookie; logged-in mode expires the same
          // cookie by giving it a past date.
          Response.Cookies["outcook"].Value = "1";
        }
        else
        {
          // Logged-in mode: Level.GetLoginInfo runs before Session["username"] is read.
          Level.GetLoginInfo();
          ViewState["username"] = Session["username"].ToString();
          ViewState["path"] = Tools.SqlFilter(Request.QueryString["Path"]);
          path = Tools.SqlFilter(Request.QueryString["Path"]);
          txtpath.Text = path;
          // The level item "limit4" must be "1" for the user to upload at all.
          if (user.GetUserLevelItem(Session["username"].ToString(), "limit4") != "1")
          {
            Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notauthorized1"), true);
            return;
          }
          // When a "LoginOther" cache entry exists for this user, limit4 is read again from the
          // login record, using the password cookie decrypted with Tools.Key.
          if (Cache["LoginOther" + Session["username"].ToString()] != null)
          {
            Webdisk.DAL.Login login = new Webdisk.DAL.Login();
            DataRow userinfo = login.GetShow(Session["username"].ToString(), Tools.Decrypt(Request.Cookies["password"].Value, Tools.Key));
            if (userinfo["limit4"].ToString() != "1")
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notauthorized2"), true);
              Response.End();
            }
          }
        
          // A Path without a leading "/" names another user's folder as "owner/sub/". A Path with
          // a leading "/" is relative to the session user's own disk.
          if (!path.StartsWith("/"))
          {
            AllPath allPath = new AllPath();
            // One "/" only: "bob/" gives limit1 "/" and limit2 "bob" (the last character removed).
            // Otherwise the search leaves out the last character, so "bob/docs/" finds index 3 and
            // gives limit1 "/docs/" and limit2 "bob".
            if (path.IndexOf("/") == path.LastIndexOf("/"))
            {
              ViewState["limit1"] = "/";
              ViewState["limit2"] = path.Remove(path.Length - 1, 1);
            }
            else
            {
              ViewState["limit1"] = path.Substring(path.IndexOf("/", 0, path.Length - 1));
              ViewState["limit2"] = path.Substring(0, path.IndexOf("/", 0, path.Length - 1));
            }
            // When GetAdd refuses, the owner of the folder still passes, because limit2 equals
            // their own name.
            if (allPath.GetAdd(Session["username"].ToString(), ViewState["limit1"].ToString(), ViewState["limit2"].ToString()) == false)
            {
              if (ViewState["limit2"].ToString() != Session["username"].ToString())
              {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notauthorized3"), true);
                return;
              }
            }
          }

          ViewState["size"] = user.GetUserLevelItem(Session["username"].ToString(), "spacesize");
          ViewState["uploadsize"] = user.GetUserLevelItem(Session["username"].ToString(), "uploadsize");
          Response.Cookies["outcook"].Expires = System.DateTime.Now.AddDays(-10);
        }

        btn_upload.Attributes.Add("onClick", "javascript:this.disabled = true;");// 防止用户重复点击提交
        // cookstr starts as "mode|types||", where mode 1 means a forbidden list and mode 2 an
        // allowed list.
        if(Config.Uploadmode=="1")
        {
          //验证上传文件的类型
          notype.Text = xml.GetStr("upload/Forbidden") + Config.NoType + "";
          cookstr += "1|" + Config.NoType + "|" + "|";
        }
        else
        {
          //验证上传文件的类型
          notype.Text = xml.GetStr("upload/Allowed") + Config.AllowType + "";
          cookstr += "2|" + Config.AllowType + "|" + "|";
        }

        // Spacesize and uploadsize are in MB, DiLength is in bytes and maxsize is in KB. A setting
        // of "0" means that limit is not applied, and maxsize "0" means neither applies. Example:
        // space 100, used 94371840 bytes (90 MB), uploadsize 20: 10485760 bytes are left, which is
        // less than 20971520, so maxsize is 10240 and the cookie gets 10485760.
        if (!path.StartsWith("/"))
        {
          // For another user's folder, usage and disk quota are those of the owner limit2.
          DiLength = IOTools.CountLength(Other.GetPath(ViewState["limit2"].ToString()));
          ViewState["DiLength"] = DiLength;// 该用户已使用大小
          string userdisk = user.GetUserLevelItem(ViewState["limit2"].ToString(), "Spacesize");
          if (userdisk == "0" && ViewState["uploadsize"].ToString() == "0")
          {
            maxsize.Value = "0";

            cookstr += "" + "0" + "|";
          }
          else
          {
            if (userdisk != "0")
            {
              if (ViewState["uploadsize"].ToString() != "0")
              {
                if (Convert.ToInt64(userdisk) * 1024 * 1024 - DiLength >= Convert.ToInt64(ViewState["uploadsize"].ToString()) * 1024 * 1024)
                {
                  maxsize.Value = Convert.ToString(Convert.ToInt64(ViewState["uploadsize"].ToString()) * 1024);
                }
                else
                {
                  maxsize.Value = Convert.ToString((Convert.ToInt64(userdisk) * 1024 * 1024 - DiLength) / 1024);
                }
              }
              else
              {
                maxsize.Value = Convert.ToString((Convert.ToInt64(userdisk) * 1024 * 1024 - DiLength) / 1024);
              }
            }
            else
            {
              maxsize.Value = Convert.ToString(Convert.ToInt64(ViewState["uploadsize"].ToString()) * 1024);
            }
            // When usage is already above quota the result is negative. It is replaced by "1", so
            // the cookie carries 1024 bytes instead of a negative number.
            if (Convert.ToInt64(maxsize.Value) * 1024 < 0)
            {
              maxsize.Value = "1";
              cookstr += "" + Convert.ToString(Convert.ToInt64(maxsize.Value) * 1024) + "|";
            }
            else
            {
              cookstr += "" + Convert.ToString(Convert.ToInt64(maxsize.Value) * 1024) + "|";
            }
          }
        }
        else
        {
          // Own-disk branch: usage and quota are those of the username in ViewState.
          DiLength = IOTools.CountLength(Other.GetPath(ViewState["username"].ToString()));
          ViewState["DiLength"] = DiLength;// 该用户已使用大小
          if (ViewState["size"].ToString() == "0" && ViewState["uploadsize"].ToString() == "0")
          {
            maxsize.Value = "0";

            cookstr += "" + "0" + "|";
          }
          else
          {
            if (ViewState["size"].ToString() == "0")
            {
              if (ViewState["uploadsize"].ToString() != "0")
              {
                maxsize.Value = Convert.ToString(Convert.ToInt64(ViewState["uploadsize"].ToString()) * 1024);

              }
            }
            else
            {
              if (ViewState["uploadsize"].ToString() == "0")
              {
                maxsize.Value = Convert.ToString((Convert.ToInt64(ViewState["size"].ToString()) * 1024 * 1024 - DiLength) / 1024);
              }
              else
              {
                if ((Convert.ToInt64(ViewState["size"].ToString()) * 1024 * 1024 - DiLength) >= (Convert.ToInt64(ViewState["uploadsize"].ToString()) * 1024 * 1024))
                {
                  maxsize.Value = Convert.ToString(Convert.ToInt64(ViewState["uploadsize"].ToString()) * 1024);
                }
                else
                {
                  maxsize.Value = Convert.ToString((Convert.ToInt64(ViewState["size"].ToString()) * 1024 * 1024 - DiLength) / 1024);
                }
              }
            }
            if (Convert.ToInt64(maxsize.Value) * 1024 < 0)
            {
              maxsize.Value = "1";
              cookstr += "" + Convert.ToString(Convert.ToInt64(maxsize.Value) * 1024) + "|";
            }
            else
            {
              cookstr += "" + Convert.ToString(Convert.ToInt64(maxsize.Value) * 1024) + "|";
            }
          }
        }

        // Own-disk paths are prefixed with the username, and a trailing "/" is added except at the
        // root. With username "alice", "/docs" gives "alice/docs/" and "/" gives "alice/".
        string savepath;
        if (path.StartsWith("/"))
        {
          if (path != "/")
          {
            savepath = Other.GetPath(ViewState["username"] + path + "/");
          }
          else
          {
            savepath = Other.GetPath(ViewState["username"] + path);
          }
        }
        else
        {
          if (path != "/")
          {
            savepath = Other.GetPath(path + "/");
          }
          else
          {
            savepath = Other.GetPath(path);
          }
        }
        // After the temp folder is added, the final layout is
        // mode|types||maxBytes|urlEncodedSavePath|tempPath|.
        cookstr += Server.UrlEncode(savepath) + "|";

        // Path and KB limit are also copied to Session, so they are available outside this page's
        // ViewState.
        Session["path"] = ViewState["path"].ToString();
        Session["maxsize"] = maxsize.Value;
        string utemppath = Config.temppath;
        // A temp path without ":" is treated as virtual and mapped with Server.MapPath. A path
        // with a drive colon is used as given.
        if (utemppath.IndexOf(":") == -1) { utemppath = Server.MapPath(utemppath); }
        if (!Directory.Exists(utemppath))
        {
          // Creates the missing temp folder through the Scripting FileSystemObject COM class.
          Scripting.FileSystemObjectClass fso = new FileSystemObjectClass();
          fso.CreateFolder(utemppath);
          fso = null;
        }
        cookstr += utemppath + "|";
        // The whole pipe-joined string is stored only in encrypted form in the "cook" cookie.
        Response.Cookies["cook"].Value = Tools.Encrypt(cookstr, "YOUR_KEY");
        Webdisk.Model.reg userinfo2 = user.GetUserInfo(ViewState["username"].ToString());
        // Users whose mode is "1" are sent to uploadA.aspx. Response.Redirect ends this response.
        if (userinfo2.mode == "1")
        {
          Response.Redirect("uploadA.aspx");
        }
      }

		}

    #region Web 窗体设计器生成的代码
    /// <summary>
    /// ViewStateUserKey is tied to the session ID, so ViewState posted from another session fails
    /// validation. It must be set during Init for this to work.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
      ViewStateUserKey = Session.SessionID;
    }

    private void InitializeComponent()
    {
      this.btn_upload.Click += new System.EventHandler(this.btn_upload_Click);
      this.btn_upload.Load += new System.EventHandler(this.btn_upload_Load);
      this.Submit.ServerClick += new System.EventHandler(this.Submit_ServerClick);
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
		

    /// <summary>
    /// Saves each posted file, updates the owner's stored space total and file records, clears
    /// cached listings and then leaves the page. Only UnauthorizedAccessException is caught.
    /// </summary>
    private void btn_upload_Click(object sender, System.EventArgs e)
    {
      try
      {
        TYUpload upload = new TYUpload();
        
        //上传文件进度及预计时间显示
        UploadFileCollection files = upload.GetUploadedFileCollection("m_file");
        limit1 = ViewState["path"].ToString();

        string[] filterWords;
        int x;

        Webdisk.DAL.FileOpr file;

        foreach (UploadFile uploadedFile in files)
        {
          // An empty client path means the file input was left unused, so it is skipped.
          if (uploadedFile.FullPathOnClient == null || uploadedFile.FullPathOnClient == string.Empty)
          {
            continue;
          }
          string filename;
          filename = System.IO.Path.GetFileName(uploadedFile.FullPathOnClient);

          // Config.filter is a comma-separated list of substrings. A file name containing any of
          // them transfers to the error page, which ends the request, so later files are not
          // handled. For example, "exe,bat" stops on "setup.exe".
          if (Config.filter != "")
          {
            filterWords = Config.filter.Split(',');
            x = 0;
            while (x <= filterWords.Length - 1)
            {
              if (filename.IndexOf(filterWords[x]) != -1)
              {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/nostr"), true);
              }
              x = x + 1;
            }

          }
          // Names that are empty or end in "." are skipped without an error.
          if (filename == "" || filename.EndsWith("."))
          {
            continue;
          }

          file = new FileOpr();
          // Own-disk target: the text up to the last backslash is removed from the name, so
          // "C:\a\b.txt" is saved as "b.txt" under username plus limit1.
          if (limit1.StartsWith("/") == true)
          {
            // 所保存文件的全路径，文件名用客户端的原文件名
            string filepath = System.IO.Path.Combine(Other.GetPath(ViewState["username"] + limit1 + "/"), filename.Remove(0, filename.LastIndexOf("\\") + 1));
            // Refuses any target that resolves outside the user's own root folder, for example a
            // name that climbs out with "..".
            if (!IsInOwnerFolder(ViewState["username"].ToString(), filepath))
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notallowed"), true);
              return;
            }
            // An existing file is deleted before SaveAs, even though SaveAs is also asked to
            // overwrite.
            if (File.Exists(filepath) == true)
            {
              File.Delete(filepath);
            }
            uploadedFile.SaveAs(filepath, true);
            // If the file is not on disk after saving, the request goes to the error page.
            if (File.Exists(filepath) == false)
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/Filedeleted"), true);
              continue;
            }
            FileInfo uploadedFileinfo = new FileInfo(filepath);
            Webdisk.Model.reg model = new Webdisk.Model.reg();
            model.Name = ViewState["username"].ToString();
            // Space total in MB is (DiLength at page load plus this file's length) / 1048576,
            // using integer division; 5242880 plus 3145728 gives 8. DiLength is not increased
            // inside the loop, so every file is measured from the same base.
            model.Spacetotal = Convert.ToInt32((Convert.ToInt64(ViewState["DiLength"].ToString()) + uploadedFileinfo.Length) / 1024 / 1024);
            user.UpdateSize(model);
            // Logged-in mode records the file with AddFile; shared-access mode uses AddFileShare.
            if (Request.QueryString["out"] == null || Request.QueryString["out"].ToString() == "")
            {
              file.AddFile(ViewState["username"].ToString(), limit1, filename, Convert.ToInt32(uploadedFileinfo.Length), "");
            }
            else
            {
              file.AddFileShare(ViewState["username"].ToString(), limit1, filename, Convert.ToInt32(uploadedFileinfo.Length), "");
            }
          }
          else
          {
            // Other user's folder: limit1 holds "owner/sub...", so the target is built from it
            // directly.
            string filepath = Other.GetPath(limit1 + "/" + filename.Remove(0, filename.LastIndexOf("\\") + 1));
            if (!IsInOwnerFolder(ViewState["limit2"].ToString(), filepath))
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notallowed"), true);
              return;
            }
            // Replacing an existing file here needs GetEdit permission, unless the session user is
            // the folder owner limit2.
            if (File.Exists(filepath) == true)
            {
              AllPath part = new AllPath();
              if (part.GetEdit(Convert.ToString(Session["username"]), ViewState["limit1"].ToString(), ViewState["limit2"].ToString()) == false)
              {
                if (ViewState["limit2"].ToString() != Convert.ToString(Session["username"]))
                {
                  Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/thesamenameexists"), true);
                  return;
                }
              }
            }
            if (File.Exists(filepath) == true)
            {
              File.Delete(filepath);
            }
            uploadedFile.SaveAs(filepath, true);
            if (File.Exists(filepath) == false)
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/Filedeleted"), true);
              continue;
            }
            FileInfo uploadedFileinfo = new FileInfo(filepath);
            Webdisk.Model.reg model = new Webdisk.Model.reg();
            // The space total is charged to the owner, which is the text before the first "/" of
            // limit1.
            model.Name = limit1.Substring(0, limit1.IndexOf("/"));
            model.Spacetotal = Convert.ToInt32((Convert.ToInt64(ViewState["DiLength"].ToString()) + uploadedFileinfo.Length) / 1024 / 1024);
            user.UpdateSize(model);
            // Records the file under owner limit2 and folder limit1, with the uploader's name as
            // the last argument.
            file.AddFile(ViewState["limit2"].ToString(), ViewState["limit1"].ToString(), filename, Convert.ToInt32(uploadedFileinfo.Length), ViewState["username"].ToString());
          }
        }

        // Listings are cached under the folder key, with "tu" and "m_" variants and an "m_...info"
        // variant. All of them are removed so the next view is rebuilt with the new files.
        string cacheKey;
        if (ViewState["path"].ToString().StartsWith("/") == true)
        {
          cacheKey = ViewState["username"] + ViewState["path"].ToString();
        }
        else
        {
          cacheKey = ViewState["path"].ToString();
        }

        if (Cache[cacheKey] != null)
        {
          Cache.Remove(cacheKey);

        }
        if (Cache[cacheKey + "tu"] != null)
        {
          Cache.Remove(cacheKey + "tu");

        }
        if (Cache["m_" + cacheKey] != null)
        {
          Cache.Remove("m_" + cacheKey);

        }
        if (Cache["m_" + cacheKey + "tu"] != null)
        {
          Cache.Remove("m_" + cacheKey + "tu");

        }
        if (Cache["m_" + cacheKey + "info"] != null)
        {
          Cache.Remove("m_" + cacheKey + "info");

        }

        // Shared-access mode: out=1 reloads the opener's content frame and closes this popup;
        // other values show the success page pointing at login.aspx.
        if (Request.QueryString["out"] != null && Request.QueryString["out"].ToString() != "")
        {
          Cache[ViewState["username"].ToString() + limit1] = "";
          if (Request.QueryString["out"].ToString() == "1")
          {
            Response.Write("<script>window.opener.content.location.reload();window.close();</script>");
          }
          else
          {
            Server.Transfer("message_ok.aspx?info=上传成功！&url=login.aspx", true);
          }
        }
        else
        {
          // Logged-in mode returns to the folder listing. The redirect's thread abort is not
          // caught by the UnauthorizedAccessException handler.
          Response.Redirect("ContentPane.aspx?Path=" + limit1);
        }
      }
      catch (UnauthorizedAccessException ex) { Tools.ReportError(xml.GetStr("upload/Uploadfailed"), ex.Message, ""); }

    }

    /// <summary>
    /// Registers this button with TYUpload's progress bar each time the button loads.
    /// </summary>
    private void btn_upload_Load(object sender, System.EventArgs e)
    {
      System.Web.UI.WebControls.Button btn = sender as System.Web.UI.WebControls.Button;
      TYUpload upload = new TYUpload();
      upload.RegisterProgressBar(btn, false);
    }

    /// <summary>
    /// Owner names that are empty, "." or "..", or that contain characters invalid in file names
    /// (such as path separators), are refused. The root ends in exactly one separator, so a root
    /// ending in "alice" does not accept a folder named "alice2". The comparison ignores case, as
    /// Windows paths do.
    /// </summary>
    private bool IsInOwnerFolder(string owner, string target)
    {
      if (owner == "" || owner == "." || owner == ".." || owner.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
      {
        return false;
      }
      string root = Path.GetFullPath(Other.GetPath(owner)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      return Path.GetFullPath(target).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    private void btn_return_Click(object sender, System.EventArgs e)
    {
      // Returns to the listing for the "path" value in the request.
      Response.Redirect("ContentPane.aspx?Path=" + Request["path"].ToString());
    }

    /// <summary>
    /// hidurl carries "name,url,name,url" after its first two characters are removed. The loop
    /// steps by two, so pairs (0,1), (2,3) and so on are read, and an odd trailing item is ignored
    /// because c stops at Length-2.
    /// </summary>
    private void Submit_ServerClick(object sender, System.EventArgs e)
    {
      
      string StrFilter = Tools.SqlFilter1(hidurl.Value).Remove(0, 2);
      string[] StrFiles;
      StrFiles = StrFilter.Split(',');
      limit1 = ViewState["path"].ToString();
      if (Request["out"] != null)
      {
        // With out=2 the username is cleared, so the save path is built from limit1 alone.
        if (Request["out"].ToString() == "2")
        {
          ViewState["username"] = "";
        }
      }
      FileOpr file;
      string savePath;
      for (int c = 0; c <= StrFiles.Length - 2; c = c + 2)
      {
        // Pairs with an empty name or an empty URL are skipped.
        if (StrFiles[c] != "")
        {
          if (StrFiles[c + 1] != "")
          {
            savePath = ViewState["username"] + limit1 + "/" + StrFiles[c] + ".url";
            // Own-disk paths are confined to the username's folder; other paths are confined to
            // the owner limit2.
            string owner = limit1.StartsWith("/") ? ViewState["username"].ToString() : ViewState["limit2"].ToString();
            if (!IsInOwnerFolder(owner, Other.GetPath(savePath)))
            {
              Server.Transfer("message_err.aspx?info=" + xml.GetStr("upload/notallowed"), true);
              return;
            }
            // FileMode.Create overwrites an existing shortcut with the same name.
            FileStream objFile =
                new FileStream(Other.GetPath(savePath),
                 FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter objStreamWriter =
                      new StreamWriter(objFile, System.Text.Encoding.GetEncoding(xml.GetCode()));
            if (StrFiles[c + 1].IndexOf(":") != -1)
            { objStreamWriter.Write("[InternetShortcut]\r\nURL=" + StrFiles[c + 1]); }
            else
            { StrFiles[c + 1] = "http://" + StrFiles[c + 1];
            objStreamWriter.Write("[InternetShortcut]\r\nURL=" + StrFiles[c + 1]);
            }
            // Closing the writer also closes the FileStream, so the length read by FileInfo below
            // includes everything written.
            objStreamWriter.Close();
            file = new FileOpr();
            if (limit1.StartsWith("/") == true)
            {
              FileInfo info = new FileInfo(Other.GetPath(savePath));
              if (Request.QueryString["out"] != null && Request.QueryString["out"].ToString() != "")
              {
                file.AddFileShare(ViewState["username"].ToString(), limit1, StrFiles[c] + ".url", Convert.ToInt32(info.Length), "");
              }
              else
              {
                file.AddFile(ViewState["username"].ToString(), limit1, StrFiles[c] + ".url", Convert.ToInt32(info.Length), "");
              }
            }
            else
            {
              FileInfo info = new FileInfo(Other.GetPath(savePath));
              file.AddFile(ViewState["limit2"].ToString(), ViewState["limit1"].ToString(), StrFiles[c] + ".url", Convert.ToInt32(info.Length), ViewState["username"].ToString());
            }

            
          }
        }
      }

      // Same cache clearing as after a file upload, keyed by the own-disk or other-user form of
      // the path.
      string cacheKey;
      if (limit1.StartsWith("/") == true)
      {
        cacheKey = ViewState["username"] + limit1;
      }
      else
      {
        cacheKey = limit1;
      }
      
      if (Cache[cacheKey] != null)
      {
        Cache.Remove(cacheKey);
      }
      if (Cache[cacheKey + "tu"] != null)
      {
        Cache.Remove(cacheKey + "tu");

      }
      if (Cache["m_" + cacheKey] != null)
      {
        Cache.Remove("m_" + cacheKey);
      }
      if (Cache["m_" + cacheKey + "tu"] != null)
      {
        Cache.Remove("m_" + cacheKey + "tu");

      }
      if (Cache["m_" + cacheKey + "info"] != null)
      {
        Cache.Remove("m_" + cacheKey + "info");

      }

      // Shared-access mode also drops the username-plus-path cache entry. out=1 closes the popup
      // and returns; other values go to the success page pointing at uploadfile.aspx.
      if (Request.QueryString["out"] != null && Request.QueryString["out"].ToString() != "")
      {
        if (Cache[ViewState["username"].ToString() + limit1] != null)
        {
          Cache.Remove(ViewState["username"].ToString() + limit1);
        }
        if (Request.QueryString["out"].ToString() == "1")
        {
          Response.Write("<script>window.opener.content.location.reload();window.close();</script>");
          return;
        }
        Server.Transfer("message_ok.aspx?info=" + xml.GetStr("upload/UploadSuccess") + "&url=uploadfile.aspx", true);
      }
      else
      {
        Response.Redirect("ContentPane.aspx?Path=" + limit1);
      }
    }

	}
}

/*
 * Code-behind handlers for a file-browsing page. Navigation buttons re-run ContentPane.aspx
 * through Server.Transfer with a Path query value. Delete, copy and cut read the comma-separated
 * selection in HdnSelectedValues, skipping element 0, and reject the request if any entry fails
 * IsInCurrentFolder. Delete checks permissions, removes the matching AllPath rows and the disk
 * entries, then recomputes the user's space. Copy and cut only record the selection in Session
 * keys a1..aN, selcount and seltype, and cut also records srcpath. copydir copies a directory tree
 * recursively.
 */
using System;
using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.Model;
using Webdisk.DBUtility;
using System.IO;
using Webdisk.DAL;
using Scripting;

namespace Webdisk
{
    public partial class ContentPane : System.Web.UI.Page
    {
        private void GoRoot_Click(object sender, ImageClickEventArgs e)
        {
            // Server.Transfer runs the target page in the same request, so nothing after it in
            // this handler executes.
            Server.Transfer("ContentPane.aspx?Path=/");
        }

        private void BtnUp_Click(object sender, ImageClickEventArgs e)
        {
            // The parent of the current path1 is URL-encoded so that slashes and spaces survive as
            // one query value.
            Server.Transfer("ContentPane.aspx?Path=" + Server.UrlEncode(IOTools.getParentDirectory(this.path1)));
        }

        private void RefreshBtn_Click(object sender, ImageClickEventArgs e)
        {
            // Reloads the page at the path shown in the text box rather than at path1.
            Server.Transfer("ContentPane.aspx?path=" + Server.UrlEncode(this.currentPathTxt.Text));
        }

        private void btn_InfoDel_Click(object sender, ImageClickEventArgs e)
        {
            // The allpath permission checks apply only when path1 does not start with "/". path1
            // must be non-empty, because Substring(0, 1) throws on an empty string.
            if (path1.Substring(0, 1) != "/")
            {
                // A user without the read-all right is refused outright. A user with it passes if
                // they have the delete right on ViewState["my"] or if ViewState["my"] is their own
                // name.
                if (allpath.GetIsReadAll(this.ViewState["limit1"].ToString(), this.ViewState["limit2"].ToString()) == true)
                {
                    //是查看所有用户的权限
                    if (allpath.GetDel(this.ViewState["my"].ToString(), limit1, limit2) == true)
                    {
                        //是删除权限
                    }
                    else
                    {
                        if (this.ViewState["username"].ToString() != this.ViewState["my"].ToString())
                        {
                            Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized8"), true);
                            // Server.Transfer ends the response itself, so this handler stops at
                            // the transfer.
                            Response.End();
                        }
                    }
                }
                else
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized8"), true);
                    Response.End();
                }
            }

            // The logged-in user also needs limit3 equal to "1", whatever the outcome of the
            // checks above.
            if (user.GetUserLevelItem(Session["username"].ToString(), "limit3") != "1")
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized8"), true);
                Response.End();
            }

            // When the cache holds a LoginOther marker for ViewState["my"], that account's row is
            // loaded with the password decrypted from the cookie, and its own limit3 must also be
            // "1".
            if (this.Cache["LoginOther" + this.ViewState["my"].ToString()] != null)
            {
                Webdisk.DAL.Login l = new Webdisk.DAL.Login();
                DataRow row = l.GetShow(this.ViewState["my"].ToString(), Tools.Decrypt(this.Request.Cookies["password"].Value, Tools.Key));
                if (row["limit3"].ToString() != "1")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized6"), true);
                    Response.End();
                }
            }

            this.data = this.HdnSelectedValues.Value.Split(',');
            // FindIndex starts at 1, matching the loop below, which ignores element 0. A
            // single-element array, such as an empty value split, yields -1 and passes.
            if (Array.FindIndex(this.data, 1, entry => !IsInCurrentFolder(entry)) != -1)
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized8"), true);
                Response.End();
            }
            for (int index = 1; index <= (this.data.Length - 1); index++)
            {
                string fullPath;
                long usedSize;
                // Entries starting with "/" are prefixed with ViewState["my"] before being mapped
                // to disk; other entries are used as they are.
                if (this.data[index].StartsWith("/"))
                {
                    fullPath = this.ViewState["my"].ToString() + this.data[index];
                }
                else
                {
                    fullPath = this.data[index];
                }
                //条目所在目录在 AllPath 中的位置（搜索结果可在子目录中）
                string postion = this.ViewState["path1"].ToString() + this.data[index].Substring(path1.Length, this.data[index].TrimEnd('/').LastIndexOf("/") + 1 - path1.Length);

                // An entry ending in "/" is a directory. For example, with path1 "/docs/" and
                // entry "/docs/sub/a.txt", postion is ViewState["path1"] plus "sub/", since
                // Substring(6, 10 - 6) takes the part between path1 and the last slash.
                if (this.data[index].EndsWith("/"))
                {
                    // "/docs/sub/" becomes dirName "/docs/sub" and shortName "sub". Single quotes
                    // are doubled so that names fit inside the SQL literals.
                    string dirName = data[index].Substring(0, data[index].Length - 1);
                    string shortName = dirName.Substring(dirName.LastIndexOf("/") + 1, dirName.Length - (dirName.LastIndexOf("/") + 1));
                    this.user.ExeSql("delete from AllPath where username='" + this.ViewState["username"].ToString().Replace("'", "''") + "' and Postion='" + postion.Replace("'", "''") + "' and DirName='" + shortName.Replace("'", "''") + "'");

                    //删除该目录的子目录和子文件
                    this.user.ExeSql("delete from AllPath where username='" + this.ViewState["username"].ToString().Replace("'", "''") + "' and Postion like '" + (postion + shortName).Replace("'", "''") + "/%'");
                    // An IOException is swallowed, so the AllPath rows are already gone and the
                    // loop continues with the next entry. Other exception types still propagate.
                    try
                    {
                        Directory.Delete(Other.GetPath(fullPath), true);
                    }
                    catch (System.IO.IOException er)
                    {
                    }
                }
                else
                {
                    // The file name is the text after the last "/". For "/docs/a.txt" that is
                    // "a.txt".
                    string fileName = data[index].Substring(data[index].LastIndexOf("/") + 1, data[index].Length - (data[index].LastIndexOf("/") + 1));
                    this.user.ExeSql("delete from AllPath where username='" + this.ViewState["username"].ToString().Replace("'", "''") + "' and Postion='" + postion.Replace("'", "''") + "' and FileName='" + fileName.Replace("'", "''") + "'");

                    if (File.Exists(Other.GetPath(fullPath)))
                    {
                        try
                        {
                            File.Delete(Other.GetPath(fullPath));
                        }
                        catch (System.IO.IOException er)
                        {
                            // A failed file delete transfers to the error page, so entries after
                            // this one are not processed.
                            Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/filefail"), true);
                        }
                    }
                }

                // Usage is recounted after each entry from the folder of ViewState["username"].
                // Bytes are divided twice by 1024 with integer division, so 5,767,168 bytes
                // becomes 5632 KB and then 5 MB.
                usedSize = IOTools.CountLength(Other.GetPath(this.ViewState["username"].ToString()));
                Model.reg myreg = new Model.reg();
                myreg.Name = this.ViewState["username"].ToString();
                myreg.Spacetotal = System.Convert.ToInt32(usedSize / 1024 / 1024);
                this.user.UpdateSize(myreg);
            }
            Server.Transfer("ContentPane.aspx?path=" + Server.UrlEncode(this.currentPathTxt.Text));
        }

        private void copy_Click(object sender, ImageClickEventArgs e)
        {
            // With an empty selection an info page is shown and nothing is stored in the session.
            if (this.HdnSelectedValues.Value == "")
            {
                Server.Transfer("message_info2.aspx?info=" + xml.GetStr("ContentPane/copy"), true);
                return;
            }
            else
            {
                string[] array = this.HdnSelectedValues.Value.Split(',');
                if (Array.FindIndex(array, 1, entry => !IsInCurrentFolder(entry)) != -1)
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized2"), true);
                    return;
                }
                for (int index = 1; index <= (array.Length - 1); index++)
                {
                    // Keys a1..aN keep the selection order. Higher a-keys left over from an
                    // earlier, larger selection are not cleared, and selcount marks how many are
                    // current.
                    this.Session["a" + index.ToString()] = array[index];
                }
                this.Session["selcount"] = System.Convert.ToString(array.Length - 1);
                // seltype "2" marks a copy; cut stores "1".
                this.Session["seltype"] = "2";
            }
            Server.Transfer("ContentPane.aspx?path=" + Server.UrlEncode(this.currentPathTxt.Text));
        }

        private void cut_Click(object sender, ImageClickEventArgs e)
        {
            if (path1.Substring(0, 1) != "/")
            {
                // Unlike delete, cut refuses read-all users whose ViewState["my"] is empty.
                // Without the delete right, the target must be the user's own folder; read-all is
                // not required.
                if (allpath.GetIsReadAll(this.ViewState["limit1"].ToString(), this.ViewState["limit2"].ToString()) == true && this.ViewState["my"].ToString() == "")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized9"), true);
                    Response.End();
                }
                else if (allpath.GetDel(this.ViewState["my"].ToString(), limit1, limit2) != true)
                {
                    //不是删除权限，看看他要操作的是否是自己的文件夹。
                    if (this.ViewState["username"].ToString() != this.ViewState["my"].ToString())
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized9"), true);
                        Response.End();
                    }
                }
            }

            if (this.HdnSelectedValues.Value == "")
            {
                Server.Transfer("message_info2.aspx?info=" + xml.GetStr("ContentPane/cut"), true);
                return;
            }
            string[] array = this.HdnSelectedValues.Value.Split(',');
            if (Array.FindIndex(array, 1, entry => !IsInCurrentFolder(entry)) != -1)
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized9"), true);
                return;
            }
            for (int index = 1; index <= (array.Length - 1); index++)
            {
                this.Session["a" + index.ToString()] = array[index];
            }
            this.Session["selcount"] = System.Convert.ToString(array.Length - 1);
            this.Session["seltype"] = "1";
            // srcpath takes the path field, not path1, so the origin of the cut items travels with
            // them.
            this.Session["srcpath"] = path;

            Server.Transfer("ContentPane.aspx?path=" + Server.UrlEncode(this.currentPathTxt.Text));
        }
        public void copydir(string srcPath, string aimPath)
        {
            // A trailing separator is added so that names can be appended directly. aimPath must
            // be non-empty, or the index lookup throws.
            if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
            {
                aimPath = aimPath + Path.DirectorySeparatorChar;
            }
            if (!Directory.Exists(aimPath))
            {
                FileSystemObject fso = new FileSystemObject();
                // The target folder is created through the Scripting FileSystemObject when it is
                // missing.
                fso.CreateFolder(aimPath);
                fso = null;
            }
            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            foreach (string file in fileList)
            {
                if (Directory.Exists(file))
                {
                    // Subdirectories recurse with their own name appended. For example, source
                    // "C:\a\s" with target "D:\b\" becomes copydir("C:\a\s", "D:\b\s").
                    copydir(file, aimPath + Path.GetFileName(file));
                }
                else
                {
                    // Files are copied with overwrite set to true, so existing target files are
                    // replaced.
                    File.Copy(file, aimPath + Path.GetFileName(file), true);
                }
            }
        }
    }

}

/*
 * Handles the toolbar actions of the ContentPane page and renders its file listing. Most handlers
 * read the comma-separated selection in HdnSelectedValues. They either copy it into session keys
 * ("sharecount", then "s1".."sN") or pass path1 in a query string, and then hand control to
 * another page. Zip and unzip work in place: they run the permission checks, confine each selected
 * item to the current folder through IsInCurrentFolder, check the user's quota and store the new
 * total size. They then drop the cached listings for path before reloading ContentPane.aspx.
 * BindGrid relies on the "showtype3" cookie and on ViewState["Sort"] being set before it runs.
 */
using System;
using System.Data;
using System.Drawing.Imaging;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using Webdisk.DBUtility;
using Webdisk.DAL;
using Webdisk.Model;

namespace Webdisk
{
    public partial class ContentPane : System.Web.UI.Page
    {
        #region 分享
        private void share_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Index 0 is skipped, so the hidden value is expected to begin with a comma. For
            // example ",/a,/b" splits into ["", "/a", "/b"], which gives sharecount "2", s1 "/a"
            // and s2 "/b".
            string[] selected = null;
            if (HdnSelectedValues.Value != "")
            {
               
                selected = HdnSelectedValues.Value.Split(',');
                Session["sharecount"] = Convert.ToString(selected.Length - 1);
                for (int i = 1; i <= (selected.Length - 1); i++)
                {
                    Session["s" + i.ToString()] = selected[i];
                }
            }
            else
            {
               
                // With nothing selected, the current folder path1 is shared as the single item.
                Session["sharecount"] = "1";
                Session["s1"] = path1;
            }
            Server.Transfer("share.aspx?path=" + Server.UrlEncode(path1));

        }
        #endregion

        #region 事件_上传
        private void upload_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("upload.aspx?Path=" + Server.UrlEncode(path1));
        }
        #endregion

        #region 事件_搜索
        private void searchfile_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("searchfile.aspx?Path=" + Server.UrlEncode(path1) + "&action=ContentPane");
        }
        #endregion

        #region 事件_在线编辑
        private void code_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string[] selected = null;
            // There is no empty check here. An empty value splits into [""], so sharecount becomes
            // "0" and no "s" keys are written.
            selected = HdnSelectedValues.Value.Split(',');
            Session["sharecount"] = Convert.ToString(selected.Length - 1);
            for (int i = 1; i <= (selected.Length - 1); i++)
            {
                Session["s" + i.ToString()] = selected[i];
            }

            Server.Transfer("code.aspx?path=" + Server.UrlEncode(path1));       
        }
        #endregion

        #region 事件_分享
        private void send_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string[] selected = null;
            // Same selection-to-session copy as code_Click, followed by a transfer to send.aspx.
            selected = HdnSelectedValues.Value.Split(',');
            Session["sharecount"] = Convert.ToString(selected.Length - 1);
            for (int i = 1; i <= (selected.Length - 1); i++)
            {
                Session["s" + i.ToString()] = selected[i];
            }
            Server.Transfer("send.aspx?path=" + Server.UrlEncode(path1));  
        }
        #endregion

        #region 事件_视图切换
        private void showtype3_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {            
            // Any cookie value other than "0" switches back to "0". BindGrid shows the DataGrid
            // for "0" and the DataList otherwise.
            if (Request.Cookies["showtype3"].Value == "0")
            {
                Response.Cookies["showtype3"].Value = "1";
                Response.Redirect("ContentPane.aspx?path=" + Server.UrlEncode(currentPathTxt.Text));
            }
            else
            {
                Response.Cookies["showtype3"].Value = "0";
                Response.Redirect("ContentPane.aspx?path=" + Server.UrlEncode(currentPathTxt.Text));
            }
        }
        #endregion

        #region 事件_新建文件夹
        private void newdir_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // A missing or empty path query value both fall back to the root "/". The true
            // argument keeps the form and query collections across the transfer.
            if (Request["path"] == null)
            {
                Server.Transfer("newdir.aspx?path=/",true);
                return;
            }
            
            if (Request["path"].ToString() != "")
            {
                Server.Transfer("newdir.aspx?path=" + Server.UrlEncode(Request["path"].ToString()),true);
            }
            else
            {
                Server.Transfer("newdir.aspx?path=/",true);
            }
        }
        #endregion

        #region 事件_压缩
        private void zip_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            //限制用户压缩功能
            if (user.GetUserLevelItem(Session["username"].ToString(), "limit10") != "1")
            {
                // The first check reads the level item "limit10" for the session user. The value
                // "1" is the only one that allows compression.
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized14"), true);
                Response.End();
            }
            // When the cache holds a "LoginOther" entry for the account in ViewState["my"], the
            // code reloads that account's login row. It uses the password decrypted from the
            // "password" cookie, and that row's limit10 must also be "1".
            if (Cache["LoginOther" + ViewState["my"].ToString()] != null) //如果主账户担任过其他用户账户登录，检查该子用户是否具有压缩权限
            {
                Webdisk.DAL.Login logindal = new Webdisk.DAL.Login();
                DataRow dr = logindal.GetShow(ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value, Webdisk.DBUtility.Tools.Key));
                if (dr["limit10"].ToString() != "1")
                {

                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized15"), true);
                    Response.End();
                }
            }

            // These extra checks apply only when path1 does not begin with "/". The request is
            // refused if GetIsReadAll is true and "my" is empty, or if GetAdd is false and
            // "username" differs from "my".
            if (path1.Substring(0, 1) != "/")
            {
                if (allpath.GetIsReadAll(ViewState["limit1"].ToString(), ViewState["limit2"].ToString()) && ViewState["my"].ToString() == "")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized16"), true);
                    Response.End();
                }
                else if (!allpath.GetAdd(ViewState["my"].ToString(), limit1, limit2) && ViewState["username"].ToString() != ViewState["my"].ToString())
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized16"), true);
                    Response.End();
                }
            }

            // An empty selection sends the user to an info page instead of creating an empty
            // archive.
            if (HdnSelectedValues.Value == "")
            {
                Server.Transfer("message_info2.aspx?info=" + xml.GetStr("ContentPane/compress"), true);
                return;
            }

            string tempfiles = "";
            string[] selected = null;
            selected = HdnSelectedValues.Value.Split(',');
            //根据共享文件管理器限制重设压缩路径
            for (int i = 1; i <= (selected.Length - 1); i++)
            {
                // Items that fail IsInCurrentFolder are skipped silently, so only entries inside
                // the current folder reach the archive list.
                if (!IsInCurrentFolder(selected[i]))
                {
                    continue;
                }
                // Removing the path1 prefix leaves a name relative to the folder. A trailing "/"
                // on folder entries is then removed, so "sub/" becomes "sub".
                selected[i] = selected[i].Remove(0, path1.Length);
                if (selected[i].EndsWith("/"))
                {
                    selected[i] = selected[i].Remove(selected[i].Length - 1, 1);
                }
                tempfiles = tempfiles + selected[i] + "^";
            }

            if (tempfiles != "")
            {
                // Probes for the first free archive number. If "(1).zip" and "(2).zip" already
                // exist, num ends at 3.
                int num = 1;
                while (System.IO.File.Exists(Other.GetPath(path + xml.GetStr("ContentPane/Onlinecompress") + "(" + num + ").zip")))
                {
                    num++;
                }
                // The archive file name is appended as the last '^'-separated item, after all the
                // relative names to be packed.
                tempfiles = tempfiles + xml.GetStr("ContentPane/Onlinecompress") + "(" + num + ").zip";

                Zip mycommpress = new Zip();
                mycommpress.ServerDir = Other.GetPath(path);
                mycommpress.ZipFile(tempfiles);

                // counts is the total length of everything under the user's own folder, measured
                // after the archive has been written.
                long counts = IOTools.CountLength(Other.GetPath(this.ViewState["username"].ToString()));
                // A limit of 0 from GetCountLength2 skips the quota comparison entirely.
                if (user.GetCountLength2(this.ViewState["username"].ToString()) != 0)
                {
                    //可用空间不够
                    if (counts > user.GetCountLength2(this.ViewState["username"].ToString()))
                    {
                        // Over quota, the archive just created is deleted before the error page is
                        // shown.
                        System.IO.File.Delete(Other.GetPath(path) + xml.GetStr("ContentPane/Onlinecompress") + "(" + num + ").zip");
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/exceeds5"), true);
                    }
                }
                Model.reg reg = new Model.reg();
                reg.Name = this.ViewState["username"].ToString();
                // The stored size is whole megabytes, truncated by integer division. For example,
                // 5,767,168 bytes gives 5.
                reg.Spacetotal = Convert.ToInt32(counts / 1024 / 1024);
                user.UpdateSize(reg);
            }

            // Dropping the cached listings for path, and the "tu" variant, makes the reload list
            // the new contents.
            if (Cache[path] != null)
            {
                Cache.Remove(path);
            }
            if (Cache[path + "tu"] != null)
            {
                Cache.Remove(path + "tu");
            }
            Server.Transfer("ContentPane.aspx?path=" + Server.UrlEncode(currentPathTxt.Text));
        }
        #endregion

        #region 事件_解压
        private void zipAway_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            // Unzipping is gated by the same limit10 item as compression, for both the session
            // user and any "LoginOther" account.
            if (user.GetUserLevelItem(Session["username"].ToString(), "limit10") != "1")
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized17"), true);
                Response.End();
            }
            if (Cache["LoginOther" + ViewState["my"].ToString()] != null) //如果主账户担任过其他用户账户登录，检查该子用户是否具有压缩权限
            {
                Webdisk.DAL.Login logindal = new Webdisk.DAL.Login();
                DataRow dr = logindal.GetShow(ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value, Webdisk.DBUtility.Tools.Key));
                if (dr["limit10"].ToString() != "1")
                {

                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized18"), true);
                    Response.End();
                }
            }

            if (path1.Substring(0, 1) != "/")
            {
                if (allpath.GetIsReadAll(ViewState["limit1"].ToString(), ViewState["limit2"].ToString()) && ViewState["my"].ToString() == "")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized19"), true);
                    Response.End();
                }
                else if (!allpath.GetAdd(ViewState["my"].ToString(), limit1, limit2) && ViewState["username"].ToString() != ViewState["my"].ToString())
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized19"), true);
                    Response.End();
                }
            }

            // As in zip_Click, an empty selection leads to the info page.
            if (HdnSelectedValues.Value == "")
            {
                Server.Transfer("message_info2.aspx?info=" + xml.GetStr("ContentPane/compress"), true);
                return;
            }

            string[] selected = null;
            selected = HdnSelectedValues.Value.Split(',');

            Zip Zip2 = new Zip();
            Zip2.ServerDir = Other.GetPath(path);
            string strdir = "";

            for (int i = 1; i <= (selected.Length - 1); i++)
            {
                if (!IsInCurrentFolder(selected[i]))
                {
                    continue;
                }
                // Only names ending in ".zip" are extracted. Other selected items still pass
                // through the quota check and size update below.
                selected[i] = selected[i].Remove(0, path1.Length);//根据共享文件管理器限制重设解压路径
                if (selected[i].EndsWith(".zip"))
                {
                    // Config.Uploadmode chooses the call: mode "1" is paired with Config.NoType,
                    // and any other mode passes "2" with Config.AllowType.
                    if (Webdisk.DAL.Config.Uploadmode == "1")
                    {
                        strdir = Zip2.UnZipFile(selected[i], "1", Webdisk.DAL.Config.NoType);
                    }
                    else
                    {
                        strdir = Zip2.UnZipFile(selected[i], "2", Webdisk.DAL.Config.AllowType);
                    }

                }

                // The quota is checked once per selected item, after that item is extracted,
                // rather than once at the end.
                long counts = IOTools.CountLength(Other.GetPath(this.ViewState["username"].ToString()));
                if (user.GetCountLength2(this.ViewState["username"].ToString()) != 0)
                {
                    if (counts > user.GetCountLength2(this.ViewState["username"].ToString()))
                    {
                        // Over quota, the directory path returned by UnZipFile is deleted
                        // recursively when it is non-empty, and then the error page is shown.
                        if (strdir != "")
                        {
                            System.IO.Directory.Delete(strdir, true);
                        }
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/exceeds6"), true);
                    }
                }
                Model.reg reg = new Model.reg();
                reg.Name = this.ViewState["username"].ToString();
                reg.Spacetotal = Convert.ToInt32(counts / 1024 / 1024);
                user.UpdateSize(reg);
            }

            if (Cache[path] != null)
            {
                Cache.Remove(path);
            }
            if (Cache[path + "tu"] != null)
            {
                Cache.Remove(path + "tu");
            }
            Server.Transfer("ContentPane.aspx?path=" + Server.UrlEncode(currentPathTxt.Text));

        }
        #endregion



        private bool IsInCurrentFolder(string selected)
        {
            // The prefix test ignores case. A null item or one that does not start with path1 is
            // rejected.
            if (selected == null || !selected.StartsWith(path1, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string relative = selected.Substring(path1.Length).TrimStart('/', '\\');
            // After trimming separators, an empty remainder means the item is the folder itself,
            // and it is rejected.
            if (relative == "")
            {
                return false;
            }
            try
            {
                string baseDir = Path.GetFullPath(Other.GetPath(path)).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments. A remainder such as "../x" therefore lands
                // above baseDir and returns false.
                string target = Path.GetFullPath(Path.Combine(baseDir, relative));
                return target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any exception from path resolution, such as an invalid character, is treated as
                // outside the folder.
                return false;
            }
        }

        #region 绑定数据库其他字段
        public void BindGrid()
        {

            // The sort expression comes from ViewState["Sort"] and is applied to the default view
            // before binding, so both views show the same order.
            __dt.DefaultView.Sort = ViewState["Sort"].ToString();
            if (Request.Cookies["showtype3"].Value == "0")
            {
                DataGrid.DataSource = __dt;
                DataGrid.DataBind();
                // The summary text shown comes from the cache: path + "info" for the grid view, or
                // path + "tuinfo" for the list view. It is left unchanged when that entry is
                // absent.
                if (Cache[path + "info"] != null)
                {
                    info.Text = Cache[path + "info"].ToString();
                }
            }
            else
            {
                DataList.DataSource = __dt;
                DataList.DataBind();
                if (Cache[path + "tuinfo"] != null)
                {
                    info.Text = Cache[path + "tuinfo"].ToString();
                }
                // Panel3 is made visible when the list view binds no items.
                if (DataList.Items.Count == 0)//信息可以显示而实际只有个父路径时
                {
                    Panel3.Visible = true;                    
                }
            }

            
            // The table is disposed only after binding, and then showPageCount runs.
            __dt.Dispose();
            showPageCount();
        }
        #endregion

        #region 绑定 排序
        private void DataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            // Clicking the same column twice appends " desc". A third click compares "Name desc"
            // with "Name", so the sort resets to "Name" in ascending order.
            if (ViewState["Sort"].ToString() == e.SortExpression)
            {
                ViewState["Sort"] = ViewState["Sort"] + " desc";
            }
            else
            {
                ViewState["Sort"] = e.SortExpression;
            }
            BindGrid();
        }
        #endregion

        #region 在线压缩 大小格式化
        public string ShowSize(long FileSize)
        {
            // Exactly 1111111111 yields an empty string instead of a size.
            if (FileSize != 1111111111)
            {
                long n = FileSize;
                // The boundaries are inclusive. 1024 gives "1024 Byte", while 1536 gives "1.5 KB",
                // rounded to two decimals.
                if (n <= 1024)
                {
                    return n + " Byte";
                }

                if (n <= 1024 * 1024)
                {
                    return System.Math.Round(n / 1024.0, 2) + " KB";
                }

                if (n <= 1024 * 1024 * 1024)
                {
                    return System.Math.Round(n / 1048576.0, 2) + " MB";
                }

                // Anything above 1,073,741,824 bytes is shown in GB, for example 2,147,483,648
                // gives "2 GB".
                if (n > 1024 * 1024 * 1024)
                {
                    return System.Math.Round(n / 1073741824.0, 2) + " GB";
                }
            }
            return "";
        }
        #endregion




    }
}

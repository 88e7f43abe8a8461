/*
 * Lists the current folder for the content pane and creates new folders under it. showFiles and
 * searchDir fill the shared table __dt, using addRow for folders and DataBind for files. Paths are
 * built from ViewState["username"] plus a relative path, then mapped through Other.GetPath.
 * showFiles reads the showtype3 cookie to choose between a full listing and a paged one driven by
 * ViewState MaxPerPage and CurrentPage. searchDir applies the search form fields and can recurse
 * into subfolders. showFiles clears __dt before filling it; searchDir only appends rows.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Net.Mail;
using System.Security;
using System.Security.Cryptography;
using Scripting;
using Webdisk.DBUtility;
using Webdisk.Model;
using Webdisk.DAL;

namespace Webdisk
{
    public partial class ContentPane : System.Web.UI.Page
    {
        /// <summary>
        /// Adds to __dt every folder and file under dirpath that matches the search form. Folders
        /// are added through addRow and files through DataBind, with dirpath as their parent path.
        /// </summary>
        private void searchDir(string dirpath)
        {
            // Only path1 itself is accepted directly. A recursive call passes a longer path that
            // no longer equals path1, so it carries on only if IsInCurrentFolder accepts it.
            if (dirpath != path1 && !IsInCurrentFolder(dirpath))
            {
                return;
            }
            DirectoryInfo dir;
            // A leading "/" marks a path relative to the user's root, so the username from
            // ViewState is put in front before mapping. Any other path is mapped exactly as given.
            if (dirpath.StartsWith("/"))
            {
                dir =
                    new DirectoryInfo(Other.GetPath(this.ViewState["username"].ToString() + dirpath));
            }
            else
            {
                dir =
                    new DirectoryInfo(Other.GetPath(dirpath));
            }

            if (dir == null)
            {
                return;
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            for (int i = 0; i < dirs.Length; i++)
            {
                // The criteria are joined with OR and each empty field is skipped. One filled
                // field that matches is enough to add the folder, and if every field is empty
                // nothing is added.
                DirectoryInfo di1 = dirs[i];
                //填充
                if ((Request.Form["txtname"].ToString() != "" && di1.Name.IndexOf(Request.Form["txtname"].ToString()) != -1)
                    || (Request.Form["txttime1"].ToString() != "" && di1.LastWriteTime >= Convert.ToDateTime(Request.Form["txttime1"].ToString()))
                    || (Request.Form["txttime2"].ToString() != "" && di1.LastWriteTime <= Convert.ToDateTime(Request.Form["txttime2"].ToString())))
                {
                    addRow(di1, dirpath);
                }

                // A "zi" field in the post turns on recursion, whatever its value. The child path
                // ends in "/" so that names can be appended to it directly.
                if (Request.Form["zi"] != null)
                    searchDir(dirpath + di1.Name + "/");
            }

            FileInfo[] files = dir.GetFiles();
            for (int j = 0; j < files.Length; j++)
            {
                FileInfo fileInfo = files[j];
                // Size is compared in whole kilobytes using integer division, so a 2047-byte file
                // counts as 1. The type test is a substring match on the extension without its
                // dot, so "jp" matches ".jpg". Folders are never checked against size or type.
                if ((Request.Form["txtname"].ToString() != "" && fileInfo.Name.IndexOf(Request.Form["txtname"].ToString()) != -1)
                    || (Request.Form["txttime1"].ToString() != "" && fileInfo.LastWriteTime >= Convert.ToDateTime(Request.Form["txttime1"].ToString()))
                    || (Request.Form["txttime2"].ToString() != "" && fileInfo.LastWriteTime <= Convert.ToDateTime(Request.Form["txttime2"].ToString()))
                    || (Request.Form["txtsize1"].ToString() != "" && (fileInfo.Length / 1024) >= Convert.ToInt32(Request.Form["txtsize1"].ToString()))
                    || (Request.Form["txtsize2"].ToString() != "" && (fileInfo.Length / 1024) <= Convert.ToInt32(Request.Form["txtsize2"].ToString()))
                    || (Request.Form["txttype"].ToString() != "" && fileInfo.Extension.TrimStart('.').IndexOf(Request.Form["txttype"].ToString()) != -1))
                {
                    DataBind(fileInfo, dirpath);
                }
            }
        }

        /// <summary>
        /// Creates folder dirname inside path and records it through file.AddDir. On success it
        /// redirects back to the listing of path1; if the folder already exists it does nothing.
        /// </summary>
        private void createDir(string dirname)
        {
            // If FilterStrDir changes the name at all, the name holds characters it strips, so the
            // request is sent to the error page instead.
            if (Tools.FilterStrDir(dirname) != dirname)
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/illegalcharacterdir"), true);
                return;
            }

            // Config.filter is a comma-separated list of forbidden fragments. A name containing
            // any of them is sent to the error page.
            if (Config.filter != "")
            {
                string[] filters = Config.filter.Split(",".ToCharArray());
                for (int i = 0; i <= filters.Length - 1; i++)
                {
                    if (dirname.IndexOf(filters[i]) != -1)
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/nostr"), true);
                    }
                }
            }

            try
            {
                if (!Directory.Exists(Other.GetPath(path + dirname)))
                {
                    FileSystemObjectClass fso = new FileSystemObjectClass();
                    fso.CreateFolder(Other.GetPath(path + dirname));
                    fso = null;
                    // The database record is written only after the folder exists on disk, keyed
                    // by username and path1.
                    file.AddDir(this.ViewState["username"].ToString(), this.ViewState["path1"].ToString(), dirname);
                    // Reloading the pane with the URL-encoded path1 shows the new folder.
                    Response.Redirect("ContentPane.aspx?Path=" + Server.UrlEncode(path1));
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Response.Redirect ends the request by throwing ThreadAbortException. Rethrowing
                // it keeps the redirect from being reported as a failure by the general handler
                // below.
                throw;
            }
            catch (UnauthorizedAccessException ex)
            {
                Tools.ReportError(xml.GetStr("ContentPane/failed"), ex.Message, "");
            }
            catch (Exception ex)
            {
                // Any other failure is reported with the folder name appended to the message.
                Tools.ReportError(xml.GetStr("ContentPane/failed") + dirname, ex.Message, xml.GetStr("ContentPane/excluded"));
            }
        }

        /// <summary>
        /// Fills __dt with the current folder's contents and sets info.Text to a summary of counts
        /// and total size. It runs in two passes: when paging is on, the first pass counts items to
        /// work out the page total, and the second adds only the rows on the current page.
        /// </summary>
        public void showFiles()
        {
            DirectoryInfo dir;                                                //声明directoryinfo type dir
            DirectoryInfo di;
            FileInfo fi;
            long dirSize;                                                     //声明size类型名
            DirectoryInfo[] dirs;
            int i;
            FileInfo[] fis;
            pathcount = 0;                                                    //初始化文件夹数量变量为0
            filecount = 0;                                                    //初始化文件量变量为0

            // A showtype3 cookie value other than "0" turns on paging. Pictures are listed only
            // when the value is exactly "1"; other non-zero values list folders only.
            if (Request.Cookies["showtype3"].Value != "0")
            {
                // The page size is five times the sort3 selection, so a selection of 4 gives 20
                // items per page.
                this.ViewState["MaxPerPage"] = Int32.Parse(sort3.SelectedValue) * 5;
                dir = new DirectoryInfo(Other.GetPath(this.ViewState["username"].ToString() + this.ViewState["path1"].ToString()));
                if (dir != null)
                {
                    dirs = dir.GetDirectories();
                    for (i = 0; i < dirs.Length; i++)
                    {
                        pathcount++;
                    }

                    fis = dir.GetFiles();
                    for (i = 0; i < fis.Length; i++)
                    {
                        fi = fis[i];
                        // The picture test is a substring search in Config.Picfiletype, so any
                        // extension found anywhere in that string counts. A file with no extension
                        // never counts.
                        if (fi.Extension.ToLower().TrimStart('.').Trim() != ""
                            && Config.Picfiletype.IndexOf(fi.Extension.ToLower().TrimStart('.').Trim(), 0, Config.Picfiletype.Length) >= 0)
                        {
                            if (Request.Cookies["showtype3"].Value == "1")
                            {
                                filecount++;
                            }
                        }
                    }
                }

                this.ViewState["FileCount"] = pathcount + filecount;             //viewstate里是所有文件与文件夹的综合
                if (this.ViewState["CurrentPage"] == null || this.ViewState["CurrentPage"].ToString() == "")
                {
                    this.ViewState["CurrentPage"] = "1";                         //currentpage默认是1
                }

                // This rounds the page count up. For example, 23 items at 10 per page gives 23 %
                // 10 = 3, so 23 / 10 + 1 = 3 pages; 20 items gives exactly 2.
                if (Int32.Parse(this.ViewState["FileCount"].ToString()) % Int32.Parse(this.ViewState["MaxPerPage"].ToString()) != 0)
                {
                    this.ViewState["TotalPage"] =
                        Int32.Parse(
                            this.ViewState["FileCount"].ToString()) /
                        Int32.Parse(this.ViewState["MaxPerPage"].ToString()) + 1;    //TotalPage为总页数
                }
                else
                    this.ViewState["TotalPage"] =
                        Int32.Parse(
                            this.ViewState["FileCount"].ToString()) /
                        Int32.Parse(this.ViewState["MaxPerPage"].ToString());
            }

            // The counters are reset here because they now act as running item indexes for the
            // page window. At the end they hold the totals shown in info.Text.
            currint = 0;
            currstring = "";
            pathcount = 0;
            filecount = 0;
            __dt.Clear();
            dir = new DirectoryInfo(Other.GetPath(this.ViewState["username"].ToString() + this.ViewState["path1"].ToString()));

            if (dir != null)                                                  //如果有dir
            {
                dirs = dir.GetDirectories();                                 //dirs初始赋值给当前目录下的所有文件夹名称
                for (i = 0; i < dirs.Length; i++)                            //循环处理每一个文件夹
                {
                    di = dirs[i];                                            //文件夹赋值给变量
                    if (Request.Cookies["showtype3"].Value != "0")
                    {
                        // An item is shown if its index falls in [MaxPerPage*(CurrentPage-1),
                        // MaxPerPage*CurrentPage). For example, at 10 per page, page 2 shows
                        // indexes 10 to 19. Every folder still increments pathcount.
                        if (pathcount < Int32.Parse(this.ViewState["MaxPerPage"].ToString()) * Int32.Parse(this.ViewState["CurrentPage"].ToString())
                            && pathcount >= Int32.Parse(this.ViewState["MaxPerPage"].ToString()) * (Int32.Parse(this.ViewState["CurrentPage"].ToString()) - 1))
                        {
                            addRow(di, path1);
                        }
                    }
                    else
                    {
                        addRow(di, path1);
                    }
                    pathcount++;
                }

                fis = dir.GetFiles();                                        //fis为当前目录下的所有文件
                for (i = 0; i < fis.Length; i++)
                {                                                            //循环匹配所有文件
                    fi = fis[i];                                             //获得每一个文件
                    if (Request.Cookies["showtype3"].Value != "0")
                    {
                        // Non-picture files, and every file when the cookie is not "1", are
                        // skipped before filecount is incremented. As a result they take no slot
                        // in the page window and are left out of the total.
                        if (fi.Extension.ToLower().TrimStart('.').Trim() == ""
                            || Config.Picfiletype.IndexOf(fi.Extension.ToLower().TrimStart('.').Trim(), 0, Config.Picfiletype.Length) < 0)
                        {
                            continue;
                        }
                        if (Request.Cookies["showtype3"].Value != "1")
                        {
                            continue;
                        }
                        // File indexes continue after the folders (pathcount + filecount), so
                        // files fill the pages that follow the last folder.
                        if (pathcount + filecount < Int32.Parse(this.ViewState["MaxPerPage"].ToString()) * Int32.Parse(this.ViewState["CurrentPage"].ToString())
                            && pathcount + filecount >= Int32.Parse(this.ViewState["MaxPerPage"].ToString()) * (Int32.Parse(this.ViewState["CurrentPage"].ToString()) - 1))
                        {
                            DataBind(fi, path1);                           //添加文件信息到表格供绑定
                        }
                    }
                    else
                    {
                        DataBind(fi, path1);
                    }
                    filecount++;
                }
            }

            // The size covers the whole current folder as computed by IOTools.CountLengthFile, not
            // only the rows on this page.
            dirSize = IOTools.CountLengthFile(Other.GetPath(this.ViewState["username"].ToString() + this.ViewState["path1"].ToString()));
            // The unit is chosen by size: above 1048576 bytes it shows megabytes to two decimals,
            // so 1572864 shows as 1.5 M; above 1024 bytes it shows kilobytes; otherwise it shows
            // raw bytes.
            if (dirSize > (1024 * 1024)) { info.Text = xml.GetStr("ContentPane/Total") + pathcount.ToString() + xml.GetStr("ContentPane/folders") + filecount.ToString() + xml.GetStr("ContentPane/file") + "  " + Math.Round((Double)(dirSize) / 1048576, 2) + " M"; }
            else if (dirSize > 1024)
            {
                info.Text = xml.GetStr("ContentPane/Total") + pathcount.ToString() + xml.GetStr("ContentPane/folders") + filecount.ToString() + xml.GetStr("ContentPane/file") + "  " + Math.Round((Double)(dirSize) / 1024, 2) + " K";

            }
            else
            {
                info.Text = xml.GetStr("ContentPane/Total") + pathcount.ToString() + xml.GetStr("ContentPane/folders") + filecount.ToString() + xml.GetStr("ContentPane/file") + "  " + dirSize + " b";

            }
        }

        /// <summary>
        /// Builds one __dt row of HTML for folder di, located under dirpath. Share and note lookups
        /// use ViewState path1 and the folder name with single quotes removed, while the links use
        /// dirpath.
        /// </summary>
        private void addRow(DirectoryInfo di, string dirpath)
        {
            __dr = __dt.NewRow();

            // share may be null. Every use below checks for null first, and a Share value of "0"
            // or empty counts as not shared.
            Allpath share = allpath.GetDirShareInfo(this.ViewState["username"].ToString(), this.ViewState["path1"].ToString(), di.Name.Replace("'", ""), "");
            if (share != null && share.Share != "0" && share.Share != "")
            {
                __dr["pic"] = "<img src=pics/shared.GIF>";
            }
            else
            {
                __dr["pic"] = "<img src=pics/folder.gif>";
            }

            // A shared folder with an open password, viewed from a path that does not start with
            // "/", opens openpass.aspx in a modal dialog. The page navigates only if the dialog
            // returns a value, which is passed along as the pass parameter.
            if (share != null && share.OpenPass != "" && share.Share != "0" && share.Share != "" && !path1.StartsWith("/"))
            {
                __dr["name"] = "<a href='#' onClick=javascript:var arr = showModalDialog('openpass.aspx?path=" + Server.UrlEncode(dirpath + di.Name) + "/&dir=" + Server.UrlEncode(di.Name) + "', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='ContentPane.aspx?Path=" + Server.UrlEncode(dirpath + di.Name) + "/&pass='+arr;>" + Server.UrlEncode(di.Name) + "</a>" + allpath.GetFileNoteInfo(this.ViewState["username"].ToString(), this.ViewState["path1"].ToString(), di.Name.Replace("'", ""), "1");
                // The link and newname columns are filled only when the showtype3 cookie is "1";
                // in any other mode they stay empty.
                if (Request.Cookies["showtype3"].Value == "1")
                {
                    __dr["link"] = "<a href='#' onClick=javascript:var arr = showModalDialog('openpass.aspx?path=" + Server.UrlEncode(dirpath + di.Name) + "/&dir=" + Server.UrlEncode(di.Name) + "', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='ContentPane.aspx?Path=" + Server.UrlEncode(dirpath + di.Name) + "/&pass='+arr;><img src='pics/folderother.gif' border=0></a>";
                    __dr["newname"] = "<a href='#' onClick=javascript:var arr = showModalDialog('openpass.aspx?path=" + Server.UrlEncode(dirpath + di.Name) + "/&dir=" + Server.UrlEncode(di.Name) + "', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='ContentPane.aspx?Path=" + Server.UrlEncode(dirpath + di.Name) + "/&pass='+arr;>" + Server.UrlEncode(di.Name) + "</a>";
                }
            }
            else
            {
                __dr["name"] = "<a href='ContentPane.aspx?Path=" + Server.UrlEncode(dirpath + di.Name) + "/'>" + di.Name + "</a>" + allpath.GetFileNoteInfo(this.ViewState["username"].ToString(), this.ViewState["path1"].ToString(), di.Name.Replace("'", ""), "1");
                if (Request.Cookies["showtype3"].Value == "1")
                {
                    __dr["link"] = "<a href='ContentPane.aspx?Path=" + Server.UrlEncode(dirpath + di.Name) + "/'><img src='pics/folderother.gif' border=0></a>";
                    __dr["newname"] = "<a href='ContentPane.aspx?Path=" + Server.UrlEncode(dirpath + di.Name) + "/'>" + di.Name + "</a>";
                }
            }

            __dr["rename"] =
                "<a href='rename.aspx?path=" + Server.UrlEncode(dirpath) +
                "&Folder=Folder&name=" + Server.UrlEncode(di.Name) + "&name2=" +
                Server.UrlEncode(dirpath + di.Name) + "/' title=" + xml.GetStr("ContentPane/Rename") +
                "" + di.Name + "><img src='pics/rename.gif' border=0></a>";
            // The checkbox value is the folder's full path ending in "/", which is the same form
            // used in the folder links.
            __dr["checked"] =
                "<input type=checkbox name=checkbox id=chkSelect onClick='AddRemoveValues(this)' value='" + dirpath +
                di.Name +
                "/'>";
            __dr["size"] = "1111111111";
            __dr["update"] = di.LastWriteTime.ToString();

            // The comment-editing link appears only when GetFileShareInfo returns true for this
            // folder with the "1" flag.
            if (allpath.GetFileShareInfo(this.ViewState["username"].ToString(), this.ViewState["path1"].ToString(),
                di.Name.Replace("'", ""), "1"))
            {
                __dr["note"] =
                    "<a href='note.aspx?path=" + Server.UrlEncode(this.ViewState["path1"].ToString()) + "&dirname=" +
                    Server.UrlEncode(di.Name) + "' title='" + xml.GetStr("ContentPane/addcomments") +
                    di.Name + "' target=_blank><img src=pics/icon_edit.gif border=0></a>";
            }
            else
            {
                __dr["note"] = "";
            }

            __dt.Rows.Add(__dr);                                          //向表中添加行
        }
    }
}

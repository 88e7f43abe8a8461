/*
 * Serves embeddable content as JavaScript: every piece of HTML is written to the response wrapped
 * in a document.write('...') call, so another site can include this page as a script. A GetName
 * request loads a stored widget definition, builds a SQL query from its fields, and writes the
 * skin head, then one filled-in Skin_Main template per result row, then the skin footer. A type=4
 * request lists the files of one folder as a table. A down=ok request checks the path, the share
 * state, the referrer rules and a daily quota, then streams the file. The three request checks are
 * independent ifs, so one request can reach more than one branch, and the shared string fields are
 * overwritten by each.
 */
using Webdisk.DAL;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.IO;

namespace Webdisk
{
    /// <summary>
    /// Page_Load is not found by name; InitializeComponent attaches it to Load from OnInit.
    /// </summary>
    public class homeapply : System.Web.UI.Page
    {
        /// <summary>
        /// Per-request service objects: uservices reads user and level settings, pathservices runs
        /// the generated queries and share lookups, other loads widget definitions.
        /// </summary>
        User uservices = new User();
        AllPath pathservices = new AllPath();
        Webdisk.DAL.Other other = new Webdisk.DAL.Other();

        /// <summary>
        /// Rebuilt from scratch in each GetName branch before it is passed to GetHomeApply.
        /// </summary>
        string sql;
        /// <summary>
        /// Holds two different things in turn: first the quoted SQL list of users or levels, then
        /// the page's directory path used in generated links.
        /// </summary>
        string url;
        /// <summary>
        /// The per-row template with CRLF removed; placeholders such as {$user} are replaced once
        /// per row.
        /// </summary>
        string skinMain;
        string result;


        private void Page_Load(object sender, EventArgs e)
        {
            // The widget row supplies T_type, which selects the branch (1 shared files, 2 shared
            // root folders, 3 rows of reg, 4 rows of gg), plus T_count for TOP, T_len for
            // truncation, T_order for sorting, and the three skin parts.
            if (Request["GetName"] != null)
            {
                DataRow row = other.GetGGTransferName(Request["GetName"].ToString());

                // Files only: rows must be shared with share='2', have a FileName, and carry no
                // OpenPass, either null or empty.
                if (row["T_type"].ToString() == "1")
                {
                    // T_count is concatenated straight into TOP, so it must hold a plain number
                    // such as 10.
                    sql = "Select top " + row["T_count"].ToString() + " UserName,Postion,DirName,FileName,FileSize,LastTime,Note,FileExt from AllPath where share='2' and not FileName is null and (OpenPass is null or OpenPass='')";
                    //筛选用户有效
                    if (row["T_user"].ToString() != "")
                    {
                        // Turns a comma list into a quoted SQL list, doubling quotes first: a,b'c
                        // becomes 'a','b''c'.
                        url = row["T_user"].ToString().Replace("'", "''").Replace(",", "','");
                        url = "'" + url + "'";
                        sql = sql + " and UserName in (" + url + ")";
                    }
                    if (row["T_kind"].ToString() != "")
                    {
                        // T_kind is inserted unchanged, so it must already be a valid IN list such
                        // as 1,3.
                        sql = sql + " and kind in (" + row["T_kind"].ToString() + ")";
                    }
                    // T_filter 1 keeps rows marked good, 2 keeps rows marked top, any other value
                    // adds no filter.
                    if (row["T_filter"].ToString() == "1")
                    {
                        sql += " and good='1'";
                    }
                    else if (row["T_filter"].ToString() == "2")
                    {
                        sql += " and top='1'";
                    }
                    // Order codes for files: 1 newest, 2 largest, 3 user, 4 file name, 5 most
                    // downloaded; any other value sorts by id descending.
                    switch (row["T_order"].ToString())
                    {
                        case "1":
                            sql += " order by LastTime desc";
                            break;
                        case "2":
                            sql += " order by FileSize desc";
                            break;
                        case "3":
                            sql += " order by UserName";
                            break;
                        case "4":
                            sql += " order by FileName";
                            break;
                        case "5":
                            sql += " order by DownCount desc";
                            break;
                        default:
                            sql += " order by id desc";
                            break;
                    }

                    // Only CRLF is stripped, because a raw line break would end the single-quoted
                    // script string; other characters in the stored skin reach the literal as they
                    // are.
                    Response.Write("document.write('" + row["Skin_Head"].ToString().Replace("\r\n", "") + "');");
                    // Keeps the page's directory with its trailing slash: for /disk/homeapply.aspx
                    // (length 20, last slash at 5) it removes 14 characters from index 6, leaving
                    // /disk/.
                    url = Request.Url.AbsolutePath.Remove(Request.Url.AbsolutePath.LastIndexOf("/") + 1, Request.Url.AbsolutePath.Length - Request.Url.AbsolutePath.LastIndexOf("/") - 1);
                    skinMain = row["Skin_Main"].ToString().Replace("\r\n", "");
                    result = "";

                    DataSet ds = pathservices.GetHomeApply(sql);
                    int i = 0;
                    string path;
                    string ico;
                    string name;
                    string root;
                    string downUrl;
                    string ext;
                    // One document.write per result row; an empty result still writes the head and
                    // footer.
                    for (i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        ico = "";
                        // The extension is lowercased and trimmed because it is matched against
                        // the Config type lists and used as an icon file name.
                        ext = ds.Tables[0].Rows[i]["FileExt"].ToString().ToLower().Trim();
                        name = ds.Tables[0].Rows[i]["FileName"].ToString().Trim();
                        // The preview path is UserName followed by Postion, with no DirName; the
                        // download link further down adds DirName.
                        path = ds.Tables[0].Rows[i]["UserName"].ToString() + ds.Tables[0].Rows[i]["Postion"].ToString();
                        root = "/";

                        if (ext != "")
                        {
                            // Matching is a substring search in the configured list string, not a
                            // comparison against whole list items.
                            if (Config.Editfiletype.IndexOf(ext, 0, Config.Editfiletype.Length) >= 0)
                            {
                                // The C# \\' emits \' so the quote survives inside the outer
                                // single-quoted document.write literal.
                                ico = "<a href=\\'" + Other.GetWebSite() + root + "show.aspx?type=4&filename=" + Server.UrlEncode(name) + "&filepath=" + Server.UrlEncode(path + "/" + name) + "\\' title=\\'" + xml.GetStr("allshare/View") + " " + ScriptText(name) + " \\' target=_blank><img src=" + Other.GetWebSite() + root + "pics/edit.gif border=0></a>";
                            }
                        }
                        // The three checks run in sequence and each overwrites ico, so a picture
                        // match beats a playable match, which beats an edit match.
                        if (Config.Playfiletype.IndexOf(ext, 0, Config.Playfiletype.Length) >= 0)
                        {
                            // show.aspx type codes used here: 3 for swf, 5 for extensions starting
                            // with rm, 2 for other playable files; 4 is edit and 1 is image.
                            if (ext == "swf")
                            {
                                ico = "<a href=\\'" + Other.GetWebSite() + root + "show.aspx?type=3&filename=" + Server.UrlEncode(name) + "&filepath=" + Server.UrlEncode(path + "/" + name) + "\\' title=\\'" + xml.GetStr("allshare/multimedias") + " " + ScriptText(name) + " \\' target=_blank><img src=" + Other.GetWebSite() + root + "pics/music.gif border=0></a>";
                            }
                            else if (ext.StartsWith("rm"))
                            {
                                ico = "<a href=\\'" + Other.GetWebSite() + root + "show.aspx?type=5&filename=" + Server.UrlEncode(name) + "&filepath=" + Server.UrlEncode(path + "/" + name) + "\\' title=\\'" + xml.GetStr("allshare/multimedias") + " " + ScriptText(name) + " \\' target=_blank><img src=" + Other.GetWebSite() + root + "pics/music.gif border=0></a>";
                            }
                            else
                            {
                                ico = "<a href=\\'" + Other.GetWebSite() + root + "show.aspx?type=2&filename=" + Server.UrlEncode(name) + "&filepath=" + Server.UrlEncode(path + "/" + name) + "\\' title=\\'" + xml.GetStr("allshare/multimedias") + " " + ScriptText(name) + " \\' target=_blank><img src=" + Other.GetWebSite() + root + "pics/music.gif border=0></a>";
                            }
                        }
                        if (Config.Picfiletype.IndexOf(ext, 0, Config.Picfiletype.Length) >= 0)
                        {
                            // Image preview link, type=1; the filename and the full path are
                            // URL-encoded separately into the query.
                            ico = "<a href=\\'" + Other.GetWebSite() + root + "show.aspx?type=1&filename=" + Server.UrlEncode(name) + "&filepath=" + Server.UrlEncode(path + "/" + name) + "\\' target=_blank title=\\'" + xml.GetStr("allshare/seeimages") + " " + ScriptText(name) + " \\'><img src=" + Other.GetWebSite() + root + "pics/gif.gif border=0></a>";
                        }

                        // {$ico} gets the file-type icon from ShowType, while {$addico} further
                        // down gets the preview link built above, which can be empty.
                        result = skinMain.Replace("{$ico}", ShowType(ext));
                        // T_len caps the shown name: with T_len 10, a 14-character name becomes
                        // its first 10 characters plus "...". Int16.Parse throws if T_len is not a
                        // number in short range.
                        if (name.Length > Int16.Parse(row["T_len"].ToString()))
                        {
                            result = result.Replace("{$filename}", ScriptText(name.Substring(0, Int16.Parse(row["T_len"].ToString())) + "..."));
                        }
                        else
                        {
                            result = result.Replace("{$filename}", ScriptText(name));
                        }
                        result = result.Replace("{$addico}", ico);

                        downUrl = "";
                        // A .url shortcut links straight to its target instead of to the download
                        // branch, provided the file exists and ShortcutUrl finds a URL in it.
                        if (ext == "url")
                        {
                            if (File.Exists(Other.GetPath(path + "/" + name)))
                            {
                                // The shortcut file is read with the encoding named by
                                // xml.GetCode().
                                StreamReader reader = new StreamReader(Other.GetPath(path + "/" + name), Encoding.GetEncoding(xml.GetCode()));
                                string content = reader.ReadToEnd();
                                // IndexOf must be greater than 0, so a file that starts with URL=
                                // at position 0 is not treated as a shortcut.
                                if (content.IndexOf("URL=") > 0 && ContentPane.ShortcutUrl(content) != null)
                                {
                                    downUrl = ScriptText(ContentPane.ShortcutUrl(content));
                                }
                                reader.Close();
                            }
                        }
                        if (downUrl != "")
                        {
                            result = result.Replace("{$down}", downUrl);
                        }
                        else
                        {
                            // Self link to the down branch; UserName, Postion, DirName and name
                            // are joined directly with no slashes added, so the stored values must
                            // supply them.
                            result = result.Replace("{$down}", Other.GetWebSite() + url + "homeapply.aspx?down=ok&filename=" + Server.UrlEncode(name) + "&filepath=" + Server.UrlEncode(ds.Tables[0].Rows[i]["UserName"].ToString() + ds.Tables[0].Rows[i]["Postion"].ToString() + ds.Tables[0].Rows[i]["DirName"].ToString() + name));
                        }

                        // The note is passed through ConvertStr1 and then JavaScript-encoded,
                        // unlike the user name on the next line.
                        result = result.Replace("{$note}", HttpUtility.JavaScriptStringEncode(DBUtility.Tools.ConvertStr1(ds.Tables[0].Rows[i]["Note"].ToString())));
                        result = result.Replace("{$user}", ds.Tables[0].Rows[i]["UserName"].ToString());
                        // FileSize must parse as an int; ShowLen turns it into b, K or M text.
                        result = result.Replace("{$size}", ShowLen(int.Parse(ds.Tables[0].Rows[i]["FileSize"].ToString())));
                        // Dates are written as yyyy-MM-dd whatever the stored format, as long as
                        // Convert.ToDateTime can parse it.
                        result = result.Replace("{$time}", String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(ds.Tables[0].Rows[i]["LastTime"].ToString())));

                        Response.Write("document.write('" + result + "');");
                    }
                    ds.Dispose();
                    Response.Write("document.write('" + row["Skin_Footer"].ToString().Replace("\r\n", "") + "');");
                }
                // Folders only: shared top-level directories (root='1') with no OpenPass; there
                // are no extension or icon steps here.
                if (row["T_type"].ToString() == "2")
                {
                    sql = "Select top " + row["T_count"].ToString() + " UserName,Postion,DirName,LastTime,Note from AllPath where share='2' and not DirName is null and root='1' and (OpenPass is null or OpenPass='')";
                    //筛选用户有效
                    if (row["T_user"].ToString() != "")
                    {
                        url = row["T_user"].ToString().Replace("'", "''").Replace(",", "','");
                        url = "'" + url + "'";
                        sql = sql + " and UserName in (" + url + ")";
                    }
                    if (row["T_kind"].ToString() != "")
                    {
                        sql = sql + " and kind in (" + row["T_kind"].ToString() + ")";
                    }
                    if (row["T_filter"].ToString() == "1")
                    {
                        sql += " and good='1'";
                    }
                    else if (row["T_filter"].ToString() == "2")
                    {
                        sql += " and top='1'";
                    }
                    // Folder order codes differ from the file ones: 2 is user and 3 is folder
                    // name.
                    switch (row["T_order"].ToString())
                    {
                        case "1":
                            sql += " order by LastTime desc ";
                            break;
                        case "2":
                            sql += " order by UserName";
                            break;
                        case "3":
                            sql += " order by DirName";
                            break;
                        default:
                            sql += " order by id desc";
                            break;
                    }

                    Response.Write("document.write('" + row["Skin_Head"].ToString().Replace("\r\n", "") + "');");
                    skinMain = row["Skin_Main"].ToString().Replace("\r\n", "");
                    result = "";

                    DataSet ds = pathservices.GetHomeApply(sql);

                    int j1 = 0;

                    for (j1 = 0; j1 < ds.Tables[0].Rows.Count; j1++)
                    {
                        // "dirName" and "DirName" both resolve, because DataRow column lookup
                        // falls back to a case-insensitive match.
                        if (ds.Tables[0].Rows[j1]["dirName"].ToString().Length > Int16.Parse(row["T_len"].ToString()))
                        {
                            result = skinMain.Replace("{$dirname}", ScriptText(ds.Tables[0].Rows[j1]["dirName"].ToString().Substring(0, Int16.Parse(row["T_len"].ToString())) + "..."));
                        }
                        else
                        {
                            result = skinMain.Replace("{$dirname}", ScriptText(ds.Tables[0].Rows[j1]["DirName"].ToString()));
                        }

                        result = result.Replace("{$note}", HttpUtility.JavaScriptStringEncode(DBUtility.Tools.ConvertStr1(ds.Tables[0].Rows[j1]["Note"].ToString())));
                        result = result.Replace("{$user}", ds.Tables[0].Rows[j1]["UserName"].ToString());
                        result = result.Replace("{$time}", String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(ds.Tables[0].Rows[j1]["LastTime"].ToString())));
                        Response.Write("document.write('" + result + "');");
                    }
                    ds.Dispose();
                    Response.Write("document.write('" + row["Skin_Footer"].ToString().Replace("\r\n", "") + "');");
                }
                // Rows of reg, optionally limited to the levels in T_level, which is quoted the
                // same way as T_user.
                if (row["T_type"].ToString() == "3")
                {
                    sql = "Select top " + row["T_count"].ToString() + " * from reg";

                    if (row["T_level"].ToString() != "")
                    {
                        url = row["T_level"].ToString().Replace("'", "''").Replace(",", "','");
                        url = "'" + url + "'";
                        // WHERE is added here, not AND, because the base query has no condition.
                        sql = sql + " where [level] in (" + url + ")";
                    }
                    switch (row["T_order"].ToString())
                    {
                        case "1":
                            sql += " order by regdate desc";
                            break;
                        case "2":
                            sql += " order by uUserName";
                            break;
                        case "3":
                            sql += " order by [level]";
                            break;
                        default:
                            sql += " order by id desc";
                            break;
                    }

                    Response.Write("document.write('" + row["Skin_Head"].ToString().Replace("\r\n", "") + "');");
                    skinMain = row["Skin_Main"].ToString().Replace("\r\n", "");
                    result = "";

                    int i = 0;
                    DataSet ds = pathservices.GetHomeApply(sql);
                    for (i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        // These reg columns are inserted into the template without encoding, apart
                        // from the date formatting below.
                        result = skinMain.Replace("{$username}", ds.Tables[0].Rows[i]["uUserName"].ToString());
                        result = result.Replace("{$level}", ds.Tables[0].Rows[i]["level"].ToString());

                        result = result.Replace("{$realname}", ds.Tables[0].Rows[i]["RealName"].ToString());

                        result = result.Replace("{$sex}", ds.Tables[0].Rows[i]["sex"].ToString());

                        result = result.Replace("{$url}", ds.Tables[0].Rows[i]["url"].ToString());

                        result = result.Replace("{$mail}", ds.Tables[0].Rows[i]["uemail"].ToString());
                        result = result.Replace("{$qq}", ds.Tables[0].Rows[i]["qq"].ToString());
                        result = result.Replace("{$msn}", ds.Tables[0].Rows[i]["msn"].ToString());
                        result = result.Replace("{$phone}", ds.Tables[0].Rows[i]["phone"].ToString());
                        result = result.Replace("{$address}", ds.Tables[0].Rows[i]["address"].ToString());
                        result = result.Replace("{$company}", ds.Tables[0].Rows[i]["company"].ToString());
                        result = result.Replace("{$bm}", ds.Tables[0].Rows[i]["bm"].ToString());
                        result = result.Replace("{$regdate}", String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(ds.Tables[0].Rows[i]["regdate"].ToString())));
                        result = result.Replace("{$spacetotal}", ds.Tables[0].Rows[i]["spacetotal"].ToString());
                        result = result.Replace("{$recommend}", ds.Tables[0].Rows[i]["recommend"].ToString());
                        // {$outurl} is the user's space address built by TowUrl, either a
                        // subdomain or a myspace.aspx link.
                        result = result.Replace("{$outurl}", TowUrl(ds.Tables[0].Rows[i]["uUserName"].ToString()));

                        Response.Write("document.write('" + result + "');");
                    }
                    ds.Dispose();
                    Response.Write("document.write('" + row["Skin_Footer"].ToString().Replace("\r\n", "") + "');");
                }
                // Rows of gg with guest='1', always newest first; T_order, T_user and T_kind are
                // ignored in this branch.
                if (row["T_type"].ToString() == "4")
                {
                    sql = "Select top " + row["T_count"].ToString() + " id,title,adduser,datetime from gg where guest='1' order by id desc";
                    Response.Write("document.write('" + row["Skin_Head"].ToString().Replace("\r\n", "") + "');");
                    skinMain = row["Skin_Main"].ToString().Replace("\r\n", "");
                    result = "";
                    DataSet ds = pathservices.GetHomeApply(sql);
                    url = Request.Url.AbsolutePath.Remove(Request.Url.AbsolutePath.LastIndexOf("/") + 1, Request.Url.AbsolutePath.Length - Request.Url.AbsolutePath.LastIndexOf("/") - 1);
                    int i = 0;
                    for (i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        // The title is truncated to T_len characters like file names, but it is
                        // wrapped in a link to gg_show.aspx with the row id.
                        if (ds.Tables[0].Rows[i]["title"].ToString().Length > Int16.Parse(row["T_len"].ToString()))
                        {
                            result = skinMain.Replace("{$title}", "<a href=" + Other.GetWebSite() + url + "gg_show.aspx?id=" + ds.Tables[0].Rows[i]["id"].ToString() + " target=_blank>" + ds.Tables[0].Rows[i]["title"].ToString().Substring(0, Int16.Parse(row["T_len"].ToString())) + "...</a>");

                        }
                        else
                        {
                            result = skinMain.Replace("{$title}", "<a href=" + Other.GetWebSite() + url + "gg_show.aspx?id=" + ds.Tables[0].Rows[i]["id"].ToString() + " target=_blank>" + ds.Tables[0].Rows[i]["title"].ToString() + "</a>");

                        }
                        result = result.Replace("{$time}", String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(ds.Tables[0].Rows[i]["dateTime"].ToString())));

                        result = result.Replace("{$adduser}", ds.Tables[0].Rows[i]["adduser"].ToString());

                        Response.Write("document.write('" + result + "');");
                    }
                    ds.Dispose();
                    Response.Write("document.write('" + row["Skin_Footer"].ToString().Replace("\r\n", "") + "');");
                }
            }

            // Folder listing mode; only the value 4 produces output.
            if (Request["type"] != null)
            {
                if (Request["type"] == "4")
                {
                    // Each CSS class is optional; when given it is encoded with ScriptText and
                    // becomes a full class="..." attribute, otherwise an empty string.
                    string tableClass = "";
                    string rowClass = "";
                    string cellClass = "";
                    string headRowClass = "";
                    string headCellClass = "";
                    if (Request["class1"] != null)
                    {
                        tableClass = " class=\"" + ScriptText(Request["class1"]) + "\"";
                    }
                    if (Request["class2"] != null)
                    {
                        rowClass = " class=\"" + ScriptText(Request["class2"]) + "\"";
                    }
                    if (Request["class3"] != null)
                    {
                        cellClass = " class=\"" + ScriptText(Request["class3"]) + "\"";
                    }
                    if (Request["headclass1"] != null)
                    {
                        headRowClass = " class=\"" + ScriptText(Request["headclass1"]) + "\"";
                    }
                    if (Request["headclass2"] != null)
                    {
                        headCellClass = " class=\"" + ScriptText(Request["headclass2"]) + "\"";
                    }
                    Response.Write("document.write('<table width=100%" + tableClass + ">');");

                    // The header row appears only with head=1; the size and time columns appear
                    // only with size=1 and time=1, for the header and for every row alike.
                    if (Request["head"] != null && Request["head"] == "1")
                    {
                        Response.Write("document.write('<tr" + headRowClass + ">');");
                        Response.Write("document.write('<td width=5" + headCellClass + "><input type=checkbox name=chkSelect id=chkSelect onClick=checkAll(); /></td>');");
                        Response.Write("document.write('<td" + headCellClass + "><div align=center>名称<div></td>');");
                        if (Request["size"] != null && Request["size"] == "1")
                        {
                            Response.Write("document.write('<td width=100" + cellClass + "><div align=center>大小<div></td>');");
                        }
                        if (Request["time"] != null && Request["time"] == "1")
                        {
                            Response.Write("document.write('<td width=100" + cellClass + "><div align=center>最后更新<div></td>');");
                        }
                        Response.Write("document.write('</tr>');");
                    }

                    string folderUrl = Request.Url.AbsolutePath.Remove(Request.Url.AbsolutePath.LastIndexOf("/") + 1, Request.Url.AbsolutePath.Length - Request.Url.AbsolutePath.LastIndexOf("/") - 1);
                    // where is required, and ToString throws if it is missing. A path with a
                    // parent segment gets no DirectoryInfo, so only the empty table tags are
                    // written.
                    DirectoryInfo theFolder = HasParentSegment(Request["where"].ToString()) ? null : new DirectoryInfo(Other.GetPath(Request["where"].ToString()));
                    if (theFolder != null)
                    {
                        // Only files are listed, not subfolders, in the order GetFiles returns
                        // them.
                        foreach (FileInfo file in theFolder.GetFiles())
                        {
                            Response.Write("document.write('<tr" + rowClass + ">');");
                            // The checkbox value is the where path plus the URL-encoded file name,
                            // read by the host page's AddRemoveValues script.
                            Response.Write("document.write('<td width=5" + cellClass + "><div align=center><input type=checkbox name=checkbox id=chkSelect onClick=AddRemoveValues(this) value=\"" + ScriptText(Request["where"].ToString()) + "/" + Server.UrlEncode(file.Name) + "\"><div></td>');");
                            // The link goes to this page's down branch with the same where/name
                            // path.
                            Response.Write("document.write('<td" + cellClass + "><a href=" + folderUrl + "homeapply.aspx?down=ok&filename=" + Server.UrlEncode(file.Name) + "&filepath=" + Server.UrlEncode(Request["where"].ToString() + "/" + file.Name) + ">" + ScriptText(file.Name) + "</a><div></td>');");
                            if (Request["size"] != null && Request["size"] == "1")
                            {
                                Response.Write("document.write('<td width=80" + cellClass + "><div align=right>" + ShowLen(file.Length) + "<div></td>');");
                            }
                            if (Request["time"] != null && Request["time"] == "1")
                            {
                                Response.Write("document.write('<td width=100" + cellClass + "><div align=center>" + String.Format("{0:yyyy-MM-dd}", file.LastWriteTime) + "<div></td>');");
                            }
                            Response.Write("document.write('</tr>');");
                        }
                    }
                    Response.Write("document.write('</table>');");
                }
            }

            //****************************下载文件
            if (Request["down"] != null)
            {
                // The down value is compared after SqlFilter, so only a value that filters to ok
                // starts a download.
                if (DBUtility.Tools.SqlFilter(Request["down"]) == "ok")
                {
                    // Request lookups ignore case, so the filepath parameter written by the links
                    // above is found as filePath.
                    string filePath = DBUtility.Tools.SqlFilter(Request["filePath"].ToString());
                    // Every ".." is removed before any other step; HasParentSegment is checked
                    // again later on the decoded path.
                    filePath = filePath.Replace("..", "");
                    string userName = filePath;
                    // The owner is the text before the first slash: u1/docs/a.txt gives u1. If the
                    // only slash is the last character, or there is none, slash is -1 and
                    // Substring throws.
                    int slash = userName.IndexOf("/", 0, userName.Length - 1);
                    userName = userName.Substring(0, slash);

                    // The level's rate setting is the streaming buffer size; 0 falls back to
                    // 102400.
                    int BufferSize = Convert.ToInt32(uservices.GetUserLevelItem(userName, "rate"));
                    if (BufferSize == 0)
                    {
                        BufferSize = 102400;
                    }

                    // The path is URL-decoded before it is checked and mapped, because it arrives
                    // URL-encoded from the generated links.
                    if (HasParentSegment(Server.UrlDecode(filePath)) || !File.Exists(Other.GetPath(Server.UrlDecode(filePath))))
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notexistfile"), true);
                        return;
                    }

                    // Requests that map under the application's bin folder or onto web.config are
                    // refused.
                    if (Other.GetPath(Server.UrlDecode(filePath)).StartsWith(Server.MapPath("bin")) || Other.GetPath(Server.UrlDecode(filePath)).StartsWith(Server.MapPath("web.config")))
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/nodown"), true);
                        Response.End();
                    }

                    string sharedFile = Server.UrlDecode(filePath);
                    // The share record is looked up by folder and name: u1/docs/a.txt gives the
                    // folder u1/docs/, with its trailing slash, and the name a.txt.
                    Webdisk.Model.Allpath fileShare = pathservices.GetDirShareInfo(userName, sharedFile.Substring(0, sharedFile.LastIndexOf("/") + 1), "", sharedFile.Substring(sharedFile.LastIndexOf("/") + 1));
                    // Only files shared with share "2" and an OpenPass of exactly "" can be
                    // downloaded; a null OpenPass also fails this test.
                    if (fileShare == null || fileShare.Share != "2" || fileShare.OpenPass != "")
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("allshare/notview"), true);
                        return;
                    }

                    DataRow userRow = uservices.GetUserShow(userName);

                    // Referrer rules come from one of three places, in order: the user's own
                    // allowurl list, when the referrer is on another host; otherwise, when the
                    // level sets outlink to 0 and no admin session exists, fromurl1 as an allow
                    // list; otherwise fromurl2 as a block list. All matching is substring matching
                    // on the full referrer.
                    if (userRow["allowurl"] != null && userRow["allowurl"].ToString() != "" && Request.UrlReferrer != null && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority) == -1)
                    {
                        bool allowedUrl = false;
                        string[] allowUrls = userRow["allowurl"].ToString().Split(',');
                        for (int k = 0; k <= allowUrls.Length - 1; k++)
                        {
                            if (Request.UrlReferrer.ToString().IndexOf(allowUrls[k]) != -1)
                            {
                                allowedUrl = true;
                                break;
                            }
                        }
                        if (!allowedUrl)
                        {
                            Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/noout"), true);
                        }
                    }
                    else if (uservices.GetUserLevelItem(userName, "outlink") == "0" && Session["adminabcd"] == null)
                    {
                        bool allowed = false;
                        if (Request.UrlReferrer != null && uservices.GetUserLevelItem(userName, "fromurl1") != "" && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority) == -1)
                        {
                            string[] fromUrls = uservices.GetUserLevelItem(userName, "fromurl1").Split(',');
                            for (int k = 0; k <= fromUrls.Length - 1; k++)
                            {
                                if (Request.UrlReferrer.ToString().IndexOf(fromUrls[k]) != -1)
                                {
                                    allowed = true;
                                    break;
                                }
                            }
                            if (!allowed)
                            {
                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/noout"), true);
                            }
                        }
                        // With no fromurl1 match, a missing referrer or one from another host is
                        // refused, so only pages on this host can link the file.
                        if (!allowed)
                        {
                            if (Request.UrlReferrer == null || Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority) == -1)
                            {
                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/noout"), true);
                                Response.End();
                            }
                        }
                    }
                    else
                    {
                        // The block list applies only to referrers from other hosts; any entry
                        // found in the referrer sends the error page.
                        if (Request.UrlReferrer != null && uservices.GetUserLevelItem(userName, "fromurl2") != "" && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority) == -1)
                        {
                            string[] blockedUrls = uservices.GetUserLevelItem(userName, "fromurl2").Split(',');
                            for (int k = 0; k <= blockedUrls.Length - 1; k++)
                            {
                                if (Request.UrlReferrer.ToString().IndexOf(blockedUrls[k]) != -1)
                                {
                                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/noout"), true);
                                }
                            }
                        }
                    }

                    // A maxdown of 0 turns the quota off. Otherwise usage is counted in KB per
                    // calendar day against maxdown times 1024.
                    if (uservices.GetUserLevelItem(userName, "maxdown") != "0")
                    {
                        FileInfo fi = new FileInfo(Other.GetPath(Server.UrlDecode(filePath)));
                        // The cache is seeded from the reg row on first use and then kept in step
                        // with the database updates below.
                        if (Cache["MaxCountDate" + userName] == null)
                        {
                            Cache["MaxCountDate" + userName] = userRow["maxcountdate"];
                        }
                        if (Cache["MaxCount" + userName] == null)
                        {
                            Cache["MaxCount" + userName] = userRow["maxcount"];
                        }

                        if (Cache["MaxCountDate" + userName] != null && Cache["MaxCountDate" + userName].ToString() != "" && Convert.ToDateTime(Cache["MaxCountDate" + userName].ToString()).ToString("yyyy-MM-dd") == DateTime.Now.ToString("yyyy-MM-dd"))
                        {
                            // Example: maxdown 10 allows 10240 KB; with 10000 KB used, a
                            // 307200-byte file adds 300 KB, the total 10300 exceeds the limit, and
                            // the request is refused.
                            if (int.Parse(Cache["MaxCount" + userName].ToString()) + fi.Length / 1024 > int.Parse(uservices.GetUserLevelItem(userName, "maxdown")) * 1024)
                            {
                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/Download"), true);
                                return;
                            }
                            // Integer division truncates, so a file under 1024 bytes adds 0 KB.
                            uservices.ExeSql("update reg set maxcount=maxcount+" + (fi.Length / 1024) + " where uusername='" + userName.Replace("'", "''") + "'");
                            Cache["MaxCount" + userName] = int.Parse(Cache["MaxCount" + userName].ToString()) + fi.Length / 1024;
                        }
                        else
                        {
                            // On a new day, or when no date is stored, the counter restarts at
                            // this file's size and the date is set to now.
                            uservices.ExeSql("update reg set maxcountdate='" + System.DateTime.Now + "',maxcount=" + Convert.ToString(fi.Length / 1024) + " where uusername='" + userName.Replace("'", "''") + "'");
                            Cache["MaxCountDate" + userName] = System.DateTime.Now.ToString();
                            Cache["MaxCount" + userName] = fi.Length / 1024;
                        }
                    }

                    // Streams the mapped file under the name given by the filename parameter, in
                    // chunks of BufferSize bytes.
                    DBUtility.IOTools.ResponseFile(this.Page.Request, this.Page.Response, Request["filename"].ToString(), Other.GetPath(Server.UrlDecode(filePath)), BufferSize);
                }
            }
        }

        private static string ScriptText(string text)
        {
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(text));
        }

        /// <summary>
        /// Splits on both slash kinds and is true when any segment is only dots and spaces with at
        /// least two dots in a row: a/../b and a/ .. /b are true, a/..b is false.
        /// </summary>
        private static bool HasParentSegment(string path)
        {
            foreach (string part in path.Split('/', '\\'))
            {
                if (part.IndexOf("..") >= 0 && part.Trim('.', ' ') == "")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 1024 bytes or fewer stay in bytes: 1024 gives "1024 b", 1536 gives "1.5 K", 1048576
        /// gives "1024 K", 2621440 gives "2.5 M". Rounding is to two places, and the current
        /// culture's number format is used.
        /// </summary>
        static public string ShowLen(long size)
        {

            if (size > 1024 && size <= 1048576)
            {
                return (System.Convert.ToString(System.Math.Round(Convert.ToDouble(size) / 1024, 2)) + " K");
            }
            else if (size > 1048576)
            {
                return (System.Convert.ToString(System.Math.Round(Convert.ToDouble(size) / 1048576, 2)) + " M");
            }
            else
            {
                return (size.ToString() + " b");
            }
        }

        /// <summary>
        /// Builds the address of a user's space. actpath is the page directory without its trailing
        /// slash, and it stays empty when the page sits at the root (last slash at index 0).
        /// </summary>
        public string TowUrl(string str)
        {
            string actpath = "";
            string url = "";
            if (HttpContext.Current.Request.Url.AbsolutePath != null && HttpContext.Current.Request.Url.AbsolutePath != "" && HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/") != 0)
            {
                actpath = HttpContext.Current.Request.Url.AbsolutePath;
                actpath = HttpContext.Current.Request.Url.AbsolutePath.Remove(HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/"), HttpContext.Current.Request.Url.AbsolutePath.Length - HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/"));
            }
            string siteUrlOrg = HttpContext.Current.Request.Url.Authority;
            // The comparison is against the whole authority, port included, so localhost:8080 does
            // not match here.
            if (siteUrlOrg != "127.0.0.1" && siteUrlOrg != "localhost")
            {
                // LAN addresses containing 192.168. always get the myspace.aspx query link.
                if (siteUrlOrg.IndexOf("192.168.", 0, siteUrlOrg.Length - 1) >= 0)
                {
                    url = "http://" + siteUrlOrg + actpath + "/myspace.aspx?username=" + str;
                }
                else
                {
                    if (uservices.GetTwoUrl(str))
                    {
                        if (siteUrlOrg.IndexOf(".") == siteUrlOrg.LastIndexOf("."))
                            url = "http://" + str + "." + siteUrlOrg;
                        else
                            url = "http://" + str + siteUrlOrg.Substring(siteUrlOrg.IndexOf("."), siteUrlOrg.Length - siteUrlOrg.IndexOf("."));
                    }
                    else
                        url = "http://" + siteUrlOrg + actpath + "/myspace.aspx?username=" + str;
                }

            }
            else
                url = "http://" + siteUrlOrg + actpath + "/myspace.aspx?username=" + str;
            return url;
        }

        public string ShowType(string ext)
        {
            // Page directory with a trailing slash, computed the same way as in Page_Load.
            string actpath = HttpContext.Current.Request.Url.AbsolutePath.Remove(HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/") + 1, HttpContext.Current.Request.Url.AbsolutePath.Length - HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/") - 1);
            switch (ext)
            {
                case null:
                case "":
                    return "<img src=" + Other.GetWebSite() + actpath + "filetype/unknown.gif>";
                default:
                    // A substring match against Config.Filetype selects filetype/ext.gif; the
                    // extension is used as passed, which Page_Load has already lowercased.
                    if (Webdisk.DAL.Config.Filetype.IndexOf(ext.ToLower(), 0, Webdisk.DAL.Config.Filetype.Length) < 0)
                    {
                        return "<img src=" + Other.GetWebSite() + actpath + "filetype/unknown.gif>";
                    }
                    else
                    {
                        return "<img src=" + Other.GetWebSite() + actpath + "filetype/" + ext + ".gif>";
                    }
            }
        }

        /// <summary>
        /// Hooks Page_Load to Load before the base init runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

    }
}

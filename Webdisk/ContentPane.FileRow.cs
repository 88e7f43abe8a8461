/*
 * Builds one row of the folder listing for each file. DataBind reads a FileInfo and may delete the
 * file and stop if its extension breaks the upload rules. Otherwise it fills the icon, size, date,
 * edit, preview, download, copy-menu, thumbnail, rename, note and checkbox cells of a new __dr row
 * before adding it to __dt. QueryPart escapes values placed in query strings, PathPart escapes
 * each segment of a direct file path, and ShortcutUrl pulls the target out of a .url shortcut so
 * the name can link straight to it. Each call that builds a download link also appends menu script
 * to currstring and moves currint on, so each such file gets its own linkset index.
 */
namespace Webdisk
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Webdisk.DAL;
    using Webdisk.DBUtility;
    using Webdisk.Model;

    /// <summary>
    /// 文件夹视图
    /// </summary>
    public partial class ContentPane : System.Web.UI.Page
    {
        /// <summary>
        /// path is the folder relative to the user's area. When it starts with "/", the ViewState
        /// "my" value is put in front of it to form file paths. An early return leaves the new row
        /// unadded.
        /// </summary>
        private void DataBind(FileInfo myfile, string path)
        {
            __dr = __dt.NewRow();
            string text = "";
            text = HttpUtility.HtmlEncode(myfile.Name);
            string extension;
            if (myfile.Extension != "")
            {
                // Extension carries the leading dot, so ".JPG " becomes "jpg".
                extension = myfile.Extension.ToLower().Remove(0, 1).Trim();
            }
            else
            {
                extension = "";
            }

            if (extension == "")
            {
                __dr["pic"] = "<img src=filetype/unknown.gif>";
            }
            else
            {
                // Filetype is searched as plain text, so an extension found anywhere in it gets
                // the icon filetype/<ext>.gif.
                if (Webdisk.DAL.Config.Filetype.IndexOf(extension, 0, Webdisk.DAL.Config.Filetype.Length) >= 0)
                {
                    __dr["pic"] = "<img src=filetype/" + extension + ".gif>";
                }
                else
                {
                    __dr["pic"] = "<img src=filetype/unknown.gif>";
                }

                // Mode "2" works as an allow list: a file whose extension is not in AllowType is
                // deleted from disk and gets no row. Mode "1" works as a deny list. Files without
                // an extension skip both checks.
                if (Webdisk.DAL.Config.Uploadmode == "2")
                {
                    if (Webdisk.DAL.Config.AllowType.IndexOf(extension, 0, Webdisk.DAL.Config.AllowType.Length) == -1)
                    {
                        myfile.Delete();
                        return;
                    }
                }
                else if (Webdisk.DAL.Config.Uploadmode == "1")
                {
                    // Wrapping both sides in pipes matches whole entries only: NoType "exe|bat"
                    // with extension "ex" gives "|exe|bat|", which does not contain "|ex|", so the
                    // file stays.
                    if (("|" + Webdisk.DAL.Config.NoType + "|").IndexOf("|" + extension + "|") >= 0)
                    {
                        myfile.Delete();
                        return;
                    }
                }
            }

            __dr["size"] = myfile.Length;
            __dr["update"] = myfile.LastWriteTime.ToString();
            string linkHtml = "";
            string param = "";
            string htmlName = HttpUtility.HtmlEncode(myfile.Name);
            // urlName is for query strings and htmlName is for markup; both are used in the links
            // below.
            string urlName = QueryPart(myfile.Name);

            // Editable types get an edit link. doc and xls open in the office editor, and others
            // in the text editor. A play or picture link below replaces this link.
            if (extension != "" && Webdisk.DAL.Config.Editfiletype.IndexOf(extension, 0, Webdisk.DAL.Config.Editfiletype.Length) >= 0)
            {
                if (extension == "doc" || extension == "xls")
                {
                    linkHtml = "<a href='editoffice.aspx?file=" + QueryPart(path + myfile.Name) + "&path=" + QueryPart(path) + "' title='" + xml.GetStr("ContentPane/Edito") + " " + htmlName + " '><img src='pics/edit.gif' border=0></a>";
                }
                else
                {
                    linkHtml = "<a href='editfile.aspx?file=" + QueryPart(path + myfile.Name) + "&path=" + QueryPart(path) + "' title='" + xml.GetStr("ContentPane/Edit") + " " + htmlName + " '><img src='pics/edit.gif' border=0></a>";
                }
            }

            string prefix = "";
            if (path.StartsWith("/"))
            {
                prefix = this.ViewState["my"].ToString();
            }

            // ".swf" gives show type 3, extensions starting with ".rm" give 5, and the rest give
            // 2. These tests use the file's original extension, not the lowercased one.
            if (extension != "" && Webdisk.DAL.Config.Playfiletype.IndexOf(extension, 0, Webdisk.DAL.Config.Playfiletype.Length) >= 0)
            {
                string showType;
                if (myfile.Extension == ".swf")
                {
                    showType = "3";
                }
                else if (myfile.Extension.StartsWith(".rm"))
                {
                    showType = "5";
                }
                else
                {
                    showType = "2";
                }
                // GUID carries the ViewState "my" value encrypted with Tools.Key; the same value
                // is rebuilt for each server link below.
                linkHtml = "<a href='show.aspx?type=" + showType + "&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Key) + "' title='" + xml.GetStr("ContentPane/multimedia") + " " + htmlName + " ' target='_blank'><img src='pics/music.gif' border=0></a>";
            }
            else if (extension != "" && Webdisk.DAL.Config.Picfiletype.IndexOf(extension, 0, Webdisk.DAL.Config.Picfiletype.Length) >= 0)
            {
                linkHtml = "<a href='show.aspx?type=1&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Key) + "' target='_blank' title='" + xml.GetStr("ContentPane/seeimage") + " " + htmlName + " '><img src='pics/gif.gif' border=0></a>";
                // With cookie showtype3 at "0", the name link gets a hover preview that loads the
                // picture through ContentPane.aspx with see=1.
                if (base.Request.Cookies["showtype3"].Value == "0")
                {
                    param = " onmousemove=show(this.tips,1,'ContentPane.aspx?see=1&down=ok&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Key) + "') onmouseout=show(this.tips,0)  tips='" + htmlName + "'";
                }
            }

            bool needsDownloadLink = true;
            // A .url shortcut is read with the encoding from xml.GetCode(). Only when "URL="
            // appears after the first character, and ShortcutUrl accepts the address, does the
            // name link to it. In that case the download link and copy menu are skipped.
            if (extension == "url")
            {
                StreamReader reader = new StreamReader(Webdisk.DAL.Other.GetPath(prefix + path + myfile.Name), System.Text.Encoding.GetEncoding(xml.GetCode()));
                string content = reader.ReadToEnd();
                if (content.IndexOf("URL=") > 0)
                {
                    string shortcut = ShortcutUrl(content);
                    if (shortcut != null)
                    {
                        text = "<a href=\"" + HttpUtility.HtmlAttributeEncode(shortcut) + "\" target=_blank>" + text + "</a>";
                        needsDownloadLink = false;
                    }
                }
                reader.Close();
            }

            if (needsDownloadLink)
            {
                string download = "";
                // Downmode "1" serves files through ContentPane.aspx with down=ok; other modes
                // link directly under Config.Userpath. download keeps the bare address for the
                // player menu.
                if (Webdisk.DAL.Config.Downmode == "1")
                {
                    text = "<a" + param + " href='ContentPane.aspx?down=ok&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Key) + "'>" + text + "</a>";
                    download = "ContentPane.aspx?down=ok&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Key);
                }
                else
                {
                    text = "<a" + param + " href=\"" + Webdisk.DAL.Config.Userpath + PathPart(prefix + path + myfile.Name) + "\" target=_blank>" + text + "</a>";
                    download = Webdisk.DAL.Config.Userpath + PathPart(prefix + path + myfile.Name);
                }

                string playUrl = "";
                string param2 = "";
                string param3 = "";
                bool linksetStarted = false;
                bool usesPlayerCode = false;
                // Each row of the first table in __ds is a player entry. An empty type matches
                // every extension; otherwise the extension must occur in the type text. With sht
                // "1", the entry's code is passed to std_playUrl next to the file address.
                // Otherwise {fileurl} in the code is replaced by the absolute address built with
                // GetWebSite().
                for (int i = 0; i < __ds.Tables[0].Rows.Count; i++)
                {
                    // usesPlayerCode is reset for each entry, but playUrl keeps its last value
                    // until another non-sht entry replaces it.
                    usesPlayerCode = false;
                    DataRow media = __ds.Tables[0].Rows[i];
                    if (("," + media["type"].ToString() + ",").IndexOf(extension) == -1 && media["type"].ToString() != "")
                    {
                        continue;
                    }
                    if (media["sht"].ToString() == "1")
                    {
                        usesPlayerCode = true;
                    }
                    else
                    {
                        playUrl = media["code"].ToString().Replace("{fileurl}", Webdisk.DAL.Other.GetWebSite() + "/" + download);
                    }

                    if (usesPlayerCode)
                    {
                        // param3 ends up inside a single-quoted JavaScript string in linkset, so
                        // its quotes are backslash-escaped. param2 goes straight into an attribute
                        // and is not escaped.
                        param3 = " onclick=\"javascript:std_playUrl(\\'" + Webdisk.DAL.Other.GetWebSite() + "/" + download + "#\\',\\'" + media["code"].ToString() + "\\');\"";
                    }
                    else
                    {
                        param3 = " onclick=\"javascript:std_playUrl(\\'" + playUrl + "\\',\\'\\');\"";
                    }

                    // The first matching entry assigns linkset[currint] and later ones append with
                    // +=, so the menu lists matching entries in table order.
                    if (!linksetStarted)
                    {
                        currstring = currstring + "linkset[" + currint + "]='<a href=# " + param3 + ">" + media["title"].ToString() + "</a>'" + "\r\n";
                        linksetStarted = true;
                    }
                    else
                    {
                        currstring = currstring + "linkset[" + currint + "]+='<a href=# " + param3 + ">" + media["title"].ToString() + "</a>'" + "\r\n";
                    }

                    // An entry with mr "1" also puts its click handler on the copy icon itself; if
                    // several entries have it, the last one wins.
                    if (media["mr"].ToString() == "1")
                    {
                        if (usesPlayerCode)
                        {
                            param2 = " onclick=\"javascript:std_playUrl('" + Webdisk.DAL.Other.GetWebSite() + "/" + download + "#','" + media["code"].ToString() + "');\"";
                        }
                        else
                        {
                            param2 = " onclick=\"javascript:std_playUrl('" + playUrl + "','');\"";
                        }
                    }
                }
                __dr["copyurl"] = "<a href='#'" + param2 + " onMouseover='showmenu(event,linkset[" + currint + "])' onMouseout='delayhidemenu()'><img src=pics/copy1.gif border=0 title='" + xml.GetStr("ContentPane/copyurl") + "'></a>";
                // Advancing currint only after a menu is written keeps the linkset indexes of
                // successive files distinct.
                currint++;
            }

            // Cookie showtype3 at "1" is the thumbnail view. The longer side is capped at 100 and
            // only one dimension is set, so the browser keeps the aspect ratio. For example,
            // 400x200 gives width=100 and 50x80 gives height=80. Square images take the height
            // branch.
            if (base.Request.Cookies["showtype3"].Value == "1")
            {
                System.Drawing.Image image = System.Drawing.Image.FromFile(Webdisk.DAL.Other.GetPath(prefix + path + myfile.Name));
                string widthAttr = "";
                string heightAttr = "";
                if (image.Width > image.Height)
                {
                    if (image.Width > 100)
                    {
                        widthAttr = " width=100";
                    }
                    else
                    {
                        widthAttr = " width=" + image.Width.ToString();
                    }
                }
                else if (image.Height > 100)
                {
                    heightAttr = " height=100";
                }
                else
                {
                    heightAttr = " height=" + image.Height.ToString();
                }
                // Disposing releases the file handle that Image.FromFile keeps open.
                image.Dispose();

                if (Webdisk.DAL.Config.Downmode == "1")
                {
                    __dr["link"] = "<a href='show.aspx?type=1&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Key) + "' target=_blank><img src='ContentPane.aspx?down=ok&see=1&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Key) + "'" + widthAttr + heightAttr + " border=0></a>";
                }
                else
                {
                    __dr["link"] = "<a href='show.aspx?type=1&filename=" + urlName + "&filepath=" + QueryPart(prefix + path + myfile.Name) + "' target=_blank><img src=\"" + Webdisk.DAL.Config.Userpath + PathPart(prefix + path + myfile.Name) + "\"" + widthAttr + heightAttr + " border=0></a>";
                }
                // In thumbnail view the name link is also stored in the newname cell.
                __dr["newname"] = text;
            }

            __dr["rename"] = "<a href='rename.aspx?path=" + QueryPart(path) + "&Folder=File&name=" + urlName + "&name2=" + QueryPart(path + myfile.Name) + "' title='" + xml.GetStr("ContentPane/Rename") + htmlName + "'><img src='pics/rename.gif' border=0></a>";

            // Apostrophes are stripped from the name before both share and note lookups. The note
            // link appears only when GetFileShareInfo returns true for type "2".
            if (!allpath.GetFileShareInfo(this.ViewState["username"].ToString(), this.ViewState["path1"].ToString(), myfile.Name.Replace("'", ""), "2"))
            {
                __dr["note"] = "";
            }
            else
            {
                __dr["note"] = "<a href='note.aspx?path=" + QueryPart(this.ViewState["path1"].ToString()) + "&filename=" + urlName + "' title='" + xml.GetStr("ContentPane/addcomments") + htmlName + "' target=_blank><img src=pics/icon_edit.gif border=0></a>";
            }
            // The name cell joins the name link, the edit, play or picture link, and the note text
            // returned for the file.
            __dr["name"] = text + linkHtml + allpath.GetFileNoteInfo(this.ViewState["username"].ToString(), this.ViewState["path1"].ToString(), myfile.Name.Replace("'", ""), "2");
            // The checkbox value is the relative path plus the name, HTML-encoded for
            // AddRemoveValues to collect.
            __dr["checked"] = "<input type=checkbox name=checkbox id=chkSelect onClick='AddRemoveValues(this)' value='" + HttpUtility.HtmlEncode(path + myfile.Name) + "'>";
            __dt.Rows.Add(__dr);
        }

        private string QueryPart(string value)
        {
            // Apostrophes left by the encoder become %27 so the value can sit inside single-quoted
            // href attributes.
            return base.Server.UrlEncode(value).Replace("'", "%27");
        }

        private static string PathPart(string value)
        {
            // Each segment between '/' or '\' is escaped separately and the separators are kept,
            // so "/a b/c'd.txt" becomes "/a%20b/c%27d.txt". The loop runs up to value.Length
            // inclusive so the last segment is flushed. An empty input yields "".
            StringBuilder builder = new StringBuilder();
            int start = 0;
            for (int i = 0; i <= value.Length; i++)
            {
                if (i == value.Length || value[i] == '/' || value[i] == '\\')
                {
                    builder.Append(Uri.EscapeDataString(value.Substring(start, i - start)).Replace("'", "%27"));
                    if (i < value.Length)
                    {
                        builder.Append(value[i]);
                    }
                    start = i + 1;
                }
            }
            return builder.ToString();
        }

        /// <summary>快捷方式(.url)里的地址，只取 http、https、ftp、mailto 地址，否则为 null</summary>
        internal static string ShortcutUrl(string content)
        {
            // Only the text after the last "URL=" is used, cut at the first line break, so keys on
            // later lines are dropped. A null result makes DataBind fall back to the normal
            // download link.
            string value = content.Substring(content.LastIndexOf("URL=") + 4).Trim();
            int end = value.IndexOfAny(new char[] { '\r', '\n' });
            if (end >= 0)
            {
                value = value.Substring(0, end).Trim();
            }
            Uri uri;
            if (Uri.TryCreate(value, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp || uri.Scheme == Uri.UriSchemeMailto))
            {
                return value;
            }
            return null;
        }
    }
}

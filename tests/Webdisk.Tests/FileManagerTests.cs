/*
 * Drives the user's file manager pages (listing, toolbar, popups and uploads) through a Browser
 * for new users made by site.NewUser. Each test checks three things: the HTML answer, the files on
 * disk under userfiles/<user>, and the user's AllPath rows. The helpers build the posts the pages
 * expect. Toolbar clicks go as image-button coordinates with the ticked items in
 * HdnSelectedValues, and the popups post a "|"-separated cmd. Copy, cut and paste work as separate
 * requests on one Browser, so the clipboard lives in that browser's session between them. Tests
 * that touch a second user's files use a second Browser and check that the owner's files stay put.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// Shares the "site" collection with AdminTests, so these tests never run alongside the admin
    /// tests that change default levels and settings.
    /// </summary>
    [Collection("site")]
    public class FileManagerTests
    {
        readonly Site site;
        public FileManagerTests(Site site) { this.site = site; }

        /// <summary>
        /// path is appended as text rather than combined, so it must start with "/". For example,
        /// Disk("u", "/a.txt") gives &lt;Dir&gt;/userfiles/u/a.txt.
        /// </summary>
        string Disk(string user, string path = "") { return Path.Combine(site.Dir, "userfiles", user) + path; }

        /// <summary>The user's AllPath rows as "Postion|DirName|FileName" lines, sorted.</summary>
        string Rows(string user)
        {
            // The ifnull calls turn missing names into empty parts. A folder row reads "/|docs|"
            // and a file row reads "/docs/||a.txt", and the user's share row reads "/||".
            return site.Sql("select Postion||'|'||ifnull(DirName,'')||'|'||ifnull(FileName,'') from AllPath where UserName='" + user + "' order by 1");
        }

        /// <summary>
        /// Sorts with an ordinal comparer so that the expected lines come out in the same order as
        /// SQLite's "order by 1" for the ASCII names used here.
        /// </summary>
        static string Lines(params string[] rows) { return string.Join("\n", rows.OrderBy(r => r, System.StringComparer.Ordinal)); }

        /// <summary>Uploads small text files (their names are their contents) into the folder path through upload.aspx.</summary>
        static void Upload(Browser b, string path, params string[] names)
        {
            // The page is loaded first so the post goes to upload.aspx for that folder. Each
            // file's bytes are its own name in ASCII, so "a.txt" is 5 bytes, which is why listings
            // show "5 Byte" and the unzip test reads the names back as contents.
            b.Get("upload.aspx?Path=" + path);
            b.PostFiles(new Dictionary<string, string> { { "__EVENTTARGET", "btn_upload" } }, "m_file", names.ToDictionary(n => n, n => Encoding.ASCII.GetBytes(n)));
        }

        /// <summary>Clicks a toolbar button of the file manager with the given items ticked (",/a.txt,/dir/").</summary>
        static string Click(Browser b, string button, string selected = "")
        {
            // An image button is posted as its name with .x and .y coordinates. selected is a
            // comma-led list of paths, and folders end in "/".
            return b.Post(new Dictionary<string, string> { { "HdnSelectedValues", selected }, { button + ".x", "1" }, { button + ".y", "1" } });
        }

        /// <summary>The new-folder popup (newdir.aspx) opened from the toolbar of the folder shown, posting cmd back.</summary>
        static string NewFolder(Browser b, string name)
        {
            Click(b, "newdir");
            // Reads the folder the popup was opened for from its dirpath field, undoing HTML
            // encoding such as &amp;.
            string dir = System.Web.HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(b.Html, "name=\"dirpath\" value=\"([^\"]*)\"").Groups[1].Value);
            // For the root folder and the name docs, this posts "newFolder|docs|/".
            return b.Post(new Dictionary<string, string> { { "dirname", name }, { "cmd", "newFolder|" + name + "|" + dir } });
        }

        /// <summary>The rename popup (rename.aspx) opened from a row's link, posting cmd back.</summary>
        static string Rename(Browser b, string dir, string kind, string name, string oldPath, string newName)
        {
            b.Get("rename.aspx?path=" + dir + "&Folder=" + kind + "&name=" + name + "&name2=" + oldPath);
            // For the folder rename in NewFolderAndRenameOfFolderAndFile, this posts
            // "Rename|docs|/|Folder|/docs/|papers".
            return b.Post(new Dictionary<string, string> { { "newname", newName }, { "cmd", "Rename|" + name + "|" + dir + "|" + kind + "|" + oldPath + "|" + newName } });
        }

        /// <summary>The site's answer to a GET with the browser's login cookies, redirects not followed: "status body".</summary>
        string RawGet(Browser b, string url)
        {
            // Only the session and login cookies are copied, and only the ones the browser holds.
            var jar = new System.Net.CookieContainer();
            var root = new System.Uri("http://127.0.0.1:" + site.Port + "/");
            foreach (string n in new[] { "ASP.NET_SessionId", "username", "password" })
                if (b.Cookie(n) != null) jar.Add(root, new System.Net.Cookie(n, b.Cookie(n)));
            // With redirects turned off, the first answer itself is seen, so a 302 and its body
            // can be checked. The answer is read by blocking on Result.
            var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = jar, AllowAutoRedirect = false }) { BaseAddress = root };
            var r = http.GetAsync(url).Result;
            return (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// A second user sends fm_ws a message first, so that the dashboard has a message link to
        /// show. The level must read Free, which relies on AdminTests setting the default level
        /// back to Free.
        /// </summary>
        [Fact]
        public void WorkspaceShowsFramesMenuFolderTreeAndDashboard()
        {
            Browser b = site.NewUser("fm_ws");
            Directory.CreateDirectory(Disk("fm_ws", "/photos"));
            Browser other = site.NewUser("fm_ws2");
            other.Get("sms_input.aspx?username=fm_ws");
            other.Post(new Dictionary<string, string> { { "To_User", "fm_ws" }, { "Title", "hi" }, { "Content", "hello" } }, "Submit2");

            string frames = b.Get("webfile.aspx");
            Assert.Contains("LeftTree.aspx", frames);
            Assert.Contains("right.aspx", frames);
            string menu = b.Get("LeftTree.aspx");
            Assert.Contains("fm_ws", menu);
            Assert.Contains("showContents(&quot;ContentPane.aspx&quot;)", menu);
            Assert.Contains("ContentPane.aspx?path=/photos", menu);
            string dash = b.Get("right.aspx");
            Assert.Contains("<span id=\"curruser\">fm_ws</span>", dash);
            Assert.Contains("<span id=\"currlevel\">Free</span>", dash);
            Assert.Contains("gg_show.aspx?id=1", dash);
            Assert.Contains("user_sms.aspx", dash);
        }

        /// <summary>
        /// The owner sets a sub-account password with limit6 ticked, and logs in with that password
        /// under the same name. The folder tree must still list the folders. In a folder name,
        /// &amp; and # must be escaped as %26 and %23 and the space as +.
        /// </summary>
        [Fact]
        public void FolderTreeOfASubAccountShowsTheFolders()
        {
            Browser b = site.NewUser("fm_wsub");
            Directory.CreateDirectory(Disk("fm_wsub", "/photos"));
            b.Get("mylogindetail.aspx");
            b.Post(new Dictionary<string, string> { { "password", "subpass1" }, { "limit6", "on" } }, "Button1");
            Browser sub = site.Browser();
            Assert.True(sub.Login("fm_wsub", "subpass1"));
            Assert.Contains("ContentPane.aspx?path=/photos", sub.Get("LeftTree.aspx"));

            Directory.CreateDirectory(Disk("fm_wsub", "/photos/a&b #1"));
            Assert.Contains("ContentPane.aspx?path=/photos/a%26b+%231", b.Get("LeftTree.aspx"));
        }

        /// <summary>
        /// The radio value 1 must be stored in reg.style, and the page reloads the parent frame so
        /// that the skin takes effect.
        /// </summary>
        [Fact]
        public void ChoosingASkinSavesIt()
        {
            Browser b = site.NewUser("fm_style");
            b.Get("mystyle.aspx");
            Assert.Contains("name=\"rad\" value='1'", b.Html);
            b.Post(new Dictionary<string, string> { { "rad", "1" } }, "Button1");
            Assert.Contains("window.parent.location.reload()", b.Html);
            Assert.Equal("1", site.Sql("select style from reg where uusername='fm_style'"));
        }

        /// <summary>
        /// In the list view the text file shows its size and the subfolder link escapes the leading
        /// slash as %2f. Clicking pic sets the showtype3 cookie to 1 and shows images and folders
        /// only, so a.txt drops out. A second click sets it back to 0.
        /// </summary>
        [Fact]
        public void FolderListsAsListAndAsThumbnails()
        {
            Browser b = site.NewUser("fm_list");
            Upload(b, "/", "a.txt");
            File.WriteAllBytes(Disk("fm_list", "/p.png"), System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg=="));
            Directory.CreateDirectory(Disk("fm_list", "/sub"));
            b.Get("ContentPane.aspx");
            Assert.Contains("a.txt", b.Html);
            Assert.Contains("5 Byte", b.Html);
            Assert.Contains("p.png", b.Html);
            Assert.Contains("ContentPane.aspx?Path=%2fsub/", b.Html);

            Click(b, "pic");
            Assert.Equal("1", b.Cookie("showtype3"));
            Assert.Contains("<img src='ContentPane.aspx?down=ok&see=1&filename=p.png", b.Html);
            Assert.Contains("pics/folderother.gif", b.Html);
            Assert.DoesNotContain("a.txt", b.Html);
            Click(b, "pic");
            Assert.Equal("0", b.Cookie("showtype3"));
            Assert.Contains("a.txt", b.Html);
        }

        /// <summary>
        /// The .c and .h uploads must be kept on disk and listed, even where the type is only part
        /// of a forbidden type.
        /// </summary>
        [Fact]
        public void ListingKeepsFilesWhoseTypeIsOnlyPartOfAForbiddenOne()
        {
            Browser b = site.NewUser("fm_ctype");
            Upload(b, "/", "main.c", "util.h");
            b.Get("ContentPane.aspx");
            Assert.Contains("main.c", b.Html);
            Assert.True(File.Exists(Disk("fm_ctype", "/main.c")));
            Assert.True(File.Exists(Disk("fm_ctype", "/util.h")));
        }

        /// <summary>
        /// The folder name needs escaping. After the view changes to thumbnails, then refresh, then
        /// paging to page 1, then a 3-column setting stored in the Columns cookie, p.png must still
        /// show, which proves each answer kept the folder.
        /// </summary>
        [Fact]
        public void ThumbnailPagesAndColumnsKeepTheFolder()
        {
            Browser b = site.NewUser("fm_pages");
            Directory.CreateDirectory(Disk("fm_pages", "/a&b #1"));
            File.WriteAllBytes(Disk("fm_pages", "/a&b #1/p.png"), System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg=="));
            b.Get("ContentPane.aspx?Path=" + System.Uri.EscapeDataString("/a&b #1/"));
            Click(b, "pic");
            Assert.Contains("p.png", b.Html);
            Click(b, "RefreshBtn");
            Assert.Contains("p.png", b.Html);
            Click(b, "ImageButton3");
            Assert.Contains("<span id=\"lblCurrentIndex\">第 1 页</span>", b.Html);
            Assert.Contains("p.png", b.Html);
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", "sort3" }, { "sort3", "3" } });
            Assert.Equal("3", b.Cookie("Columns"));
            Assert.Contains("p.png", b.Html);
        }

        /// <summary>
        /// Renaming a file to "b" keeps its extension, giving b.txt. Afterwards AllPath must hold
        /// just the renamed folder row and the renamed file row under the new folder path.
        /// </summary>
        [Fact]
        public void NewFolderAndRenameOfFolderAndFile()
        {
            Browser b = site.NewUser("fm_new");
            b.Get("ContentPane.aspx");
            NewFolder(b, "docs");
            Assert.True(Directory.Exists(Disk("fm_new", "/docs")));
            Assert.Contains("ContentPane.aspx?Path=%2fdocs/", b.Html);
            Upload(b, "/docs/", "a.txt");

            Rename(b, "/", "Folder", "docs", "/docs/", "papers");
            Assert.Contains("ContentPane.aspx?Path=%2fpapers/", b.Html);
            Assert.True(File.Exists(Disk("fm_new", "/papers/a.txt")));
            Assert.False(Directory.Exists(Disk("fm_new", "/docs")));
            Rename(b, "/papers/", "File", "a.txt", "/papers/a.txt", "b");
            Assert.Contains("b.txt", b.Html);
            Assert.True(File.Exists(Disk("fm_new", "/papers/b.txt")));
            Assert.Equal(Lines("/|papers|", "/papers/||b.txt"), Rows("fm_new"));
        }

        /// <summary>
        /// A new-folder command sent as a plain GET query must create the folder and answer with a
        /// redirect. The body must not contain the permission or folder-access messages.
        /// </summary>
        [Fact]
        public void NewFolderAnswersWithTheListingOnly()
        {
            Browser b = site.NewUser("fm_made");
            b.Get("ContentPane.aspx");
            string answer = RawGet(b, "ContentPane.aspx?cmd=" + System.Uri.EscapeDataString("newFolder|made|/"));
            Assert.True(Directory.Exists(Disk("fm_made", "/made")));
            Assert.StartsWith("302 ", answer);
            Assert.DoesNotContain(">没有权限创建文件夹", answer);
            Assert.DoesNotContain("无法访问目录", answer);
        }

        /// <summary>
        /// Copy leaves a.txt in both folders, while cut moves b.txt. The AllPath rows must follow
        /// the files exactly, with one row per folder and one per file.
        /// </summary>
        [Fact]
        public void CopyAndMoveFilesBetweenFolders()
        {
            Browser b = site.NewUser("fm_copy");
            b.Get("ContentPane.aspx");
            NewFolder(b, "one");
            NewFolder(b, "two");
            Upload(b, "/one/", "a.txt", "b.txt");

            b.Get("ContentPane.aspx?Path=/one/");
            Click(b, "copy", ",/one/a.txt");
            b.Get("ContentPane.aspx?Path=/two/");
            Click(b, "pas");
            Assert.Contains("a.txt", b.Html);
            b.Get("ContentPane.aspx?Path=/one/");
            Click(b, "cut", ",/one/b.txt");
            b.Get("ContentPane.aspx?Path=/two/");
            Click(b, "pas");
            Assert.Contains("b.txt", b.Html);

            Assert.True(File.Exists(Disk("fm_copy", "/one/a.txt")));
            Assert.True(File.Exists(Disk("fm_copy", "/two/a.txt")));
            Assert.False(File.Exists(Disk("fm_copy", "/one/b.txt")));
            Assert.True(File.Exists(Disk("fm_copy", "/two/b.txt")));
            Assert.Equal(Lines("/|one|", "/|two|", "/one/||a.txt", "/two/||a.txt", "/two/||b.txt"), Rows("fm_copy"));
        }

        /// <summary>
        /// 3 &lt;&lt; 20 is 3145728 bytes, which is 3 MB, and 1 &lt;&lt; 20 is 1 MB. Of the three
        /// items cut, only big/ moves, because dup/ and b.bin already exist in /two/ and stay where
        /// they were. spacetotal must be unchanged, since nothing left the user's own space.
        /// </summary>
        [Fact]
        public void MovingWithinOwnSpaceKeepsTheStoredUsage()
        {
            Browser b = site.NewUser("fm_size");
            foreach (string d in new[] { "/one/big", "/one/dup", "/two/dup" }) Directory.CreateDirectory(Disk("fm_size", d));
            File.WriteAllBytes(Disk("fm_size", "/one/big/a.bin"), new byte[3 << 20]);
            File.WriteAllBytes(Disk("fm_size", "/one/dup/c.bin"), new byte[3 << 20]);
            File.WriteAllBytes(Disk("fm_size", "/one/b.bin"), new byte[3 << 20]);
            File.WriteAllBytes(Disk("fm_size", "/two/b.bin"), new byte[1 << 20]);
            string before = site.Sql("select spacetotal from reg where uusername='fm_size'");
            b.Get("ContentPane.aspx?Path=/one/");
            Click(b, "cut", ",/one/big/,/one/dup/,/one/b.bin");
            b.Get("ContentPane.aspx?Path=/two/");
            Click(b, "pas");
            Assert.True(File.Exists(Disk("fm_size", "/two/big/a.bin")));
            Assert.True(File.Exists(Disk("fm_size", "/one/dup/c.bin")));
            Assert.True(File.Exists(Disk("fm_size", "/one/b.bin")));
            Assert.Equal(before, site.Sql("select spacetotal from reg where uusername='fm_size'"));
        }

        /// <summary>
        /// The inserted root row with Share '2' and DelFile '1' lets the second user cut from
        /// fm_mvown/. spacetotal is set to 3 by hand to match the 3 MB file. After the paste, that
        /// 3 must move from the owner to the mover. Then a folder moves with both its folder row
        /// and its file row, and the owner keeps only the share row "/||".
        /// </summary>
        [Fact]
        public void MovingOutOfAnotherUsersSharedFolderMovesRowsAndRecountsUsage()
        {
            Browser owner = site.NewUser("fm_mvown");
            File.WriteAllBytes(Disk("fm_mvown", "/big.bin"), new byte[3 << 20]);
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,Share,DelFile) values ('fm_mvown','/','','','2','1'); update reg set spacetotal=3 where uusername='fm_mvown'");
            Browser b = site.NewUser("fm_mvoth");
            b.Get("ContentPane.aspx?Path=fm_mvown/");
            Click(b, "cut", ",fm_mvown/big.bin");
            b.Get("ContentPane.aspx");
            Click(b, "pas");
            Assert.True(File.Exists(Disk("fm_mvoth", "/big.bin")));
            Assert.Equal("0", site.Sql("select spacetotal from reg where uusername='fm_mvown'"));
            Assert.Equal("3", site.Sql("select spacetotal from reg where uusername='fm_mvoth'"));

            // a folder moves with its rows
            owner.Get("ContentPane.aspx");
            NewFolder(owner, "d");
            Upload(owner, "/d/", "x.txt");
            b.Get("ContentPane.aspx?Path=fm_mvown/");
            Click(b, "cut", ",fm_mvown/d/");
            b.Get("ContentPane.aspx");
            Click(b, "pas");
            Assert.True(File.Exists(Disk("fm_mvoth", "/d/x.txt")));
            Assert.Equal("/||", Rows("fm_mvown"));
            Assert.Equal(Lines("/|d|", "/d/||x.txt"), Rows("fm_mvoth"));
        }

        /// <summary>
        /// Deleting a folder removes its contents too. Only the rows of the undeleted c.txt remain.
        /// </summary>
        [Fact]
        public void DeleteRemovesFolderWithItsContentsAndFile()
        {
            Browser b = site.NewUser("fm_del");
            b.Get("ContentPane.aspx");
            NewFolder(b, "old");
            Upload(b, "/old/", "a.txt");
            Upload(b, "/", "b.txt", "c.txt");
            b.Get("ContentPane.aspx");
            Click(b, "del", ",/old/,/b.txt");
            Assert.DoesNotContain("b.txt", b.Html);
            Assert.False(Directory.Exists(Disk("fm_del", "/old")));
            Assert.False(File.Exists(Disk("fm_del", "/b.txt")));
            Assert.Equal("/||c.txt", Rows("fm_del"));
        }

        /// <summary>
        /// Each of the three buttons is tried with two paths that point into fm_keep from fm_take's
        /// root: a bare user prefix and a "/../" climb. That makes six attempts, each followed by a
        /// paste. The owner's file, and its row, must stay, and no copy may appear in fm_take.
        /// </summary>
        [Fact]
        public void DeleteCopyAndCutTakeOnlyItemsOfTheFolderShown()
        {
            Browser owner = site.NewUser("fm_keep");
            Upload(owner, "/", "keep.txt");
            Browser b = site.NewUser("fm_take");
            foreach (string button in new[] { "del", "copy", "cut" })
                foreach (string item in new[] { ",fm_keep/keep.txt", ",/../fm_keep/keep.txt" })
                {
                    b.Get("ContentPane.aspx");
                    Click(b, button, item);
                    b.Get("ContentPane.aspx");
                    Click(b, "pas");
                }
            Assert.True(File.Exists(Disk("fm_keep", "/keep.txt")));
            Assert.False(File.Exists(Disk("fm_take", "/keep.txt")));
            Assert.Equal("/||keep.txt", Rows("fm_keep"));
        }

        /// <summary>
        /// Deleting /deep/report.txt from the root view must drop only that file's row, not the
        /// namesake's. In a folder shared with delete rights, the owner's share row "/||" and the
        /// untouched b.txt row must remain.
        /// </summary>
        [Fact]
        public void DeleteDropsTheRowsOfTheItemDeleted()
        {
            // a search result in a subfolder, beside a namesake in the folder shown
            Browser b = site.NewUser("fm_drow");
            b.Get("ContentPane.aspx");
            NewFolder(b, "deep");
            Upload(b, "/", "report.txt");
            Upload(b, "/deep/", "report.txt");
            b.Get("ContentPane.aspx");
            Click(b, "del", ",/deep/report.txt");
            Assert.True(File.Exists(Disk("fm_drow", "/report.txt")));
            Assert.False(File.Exists(Disk("fm_drow", "/deep/report.txt")));
            Assert.Equal(Lines("/|deep|", "/||report.txt"), Rows("fm_drow"));

            // an item of another user's folder shared with the right to delete
            Browser owner = site.NewUser("fm_dsh");
            Upload(owner, "/", "a.txt", "b.txt");
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,Share,DelFile) values ('fm_dsh','/','','','2','1')");
            b.Get("ContentPane.aspx?Path=fm_dsh/");
            Click(b, "del", ",fm_dsh/a.txt");
            Assert.False(File.Exists(Disk("fm_dsh", "/a.txt")));
            Assert.Equal(Lines("/||", "/||b.txt"), Rows("fm_dsh"));
        }

        /// <summary>
        /// The search for "repo" must also return the subfolder repo2/, and each result carries its
        /// full path as the checkbox value.
        /// </summary>
        [Fact]
        public void SearchFindsAFileInASubfolder()
        {
            Browser b = site.NewUser("fm_find");
            b.Get("ContentPane.aspx");
            NewFolder(b, "deep");
            Upload(b, "/deep/", "report.txt", "other.txt");
            Directory.CreateDirectory(Disk("fm_find", "/deep/repo2"));
            b.Get("ContentPane.aspx");
            Click(b, "search");
            Assert.Contains("name=\"txtname\"", b.Html);
            b.Post(new Dictionary<string, string> { { "txtname", "repo" }, { "zi", "1" }, { "txttime1", "" }, { "txttime2", "" }, { "txtsize1", "" }, { "txtsize2", "" }, { "txttype", "" } });
            Assert.Contains("report.txt", b.Html);
            Assert.DoesNotContain("other.txt", b.Html);
            Assert.Contains("value='/deep/report.txt'", b.Html);
            Assert.Contains("value='/deep/repo2/'", b.Html);
        }

        /// <summary>
        /// A Hidpath that names another user's folder, whether directly or through "/../", must
        /// find nothing there.
        /// </summary>
        [Fact]
        public void SearchLooksOnlyInTheFolderShown()
        {
            Browser owner = site.NewUser("fm_fown");
            Upload(owner, "/", "secret.txt");
            Browser b = site.NewUser("fm_foth");
            foreach (string where in new[] { "fm_fown/", "/../fm_fown/" })
            {
                b.Get("ContentPane.aspx");
                Click(b, "search");
                b.Post(new Dictionary<string, string> { { "Hidpath", where }, { "txtname", "secret" }, { "txttime1", "" }, { "txttime2", "" }, { "txtsize1", "" }, { "txtsize2", "" }, { "txttype", "" } });
                Assert.DoesNotContain("secret.txt", b.Html);
            }
        }

        /// <summary>
        /// The note link escapes the folder as %2f. Saving reloads the opener, stores the text in
        /// AllPath.Note, and the listing then shows it.
        /// </summary>
        [Fact]
        public void NoteOnAFileIsSavedAndShown()
        {
            Browser b = site.NewUser("fm_note");
            Upload(b, "/", "a.txt");
            b.Get("ContentPane.aspx");
            Assert.Contains("note.aspx?path=%2f&filename=a.txt", b.Html);
            b.Get("note.aspx?path=%2f&filename=a.txt");
            b.Post(new Dictionary<string, string> { { "content", "first draft" } }, "Submit1");
            Assert.Contains("window.opener.location.reload()", b.Html);
            Assert.Equal("first draft", site.Sql("select Note from AllPath where UserName='fm_note' and FileName='a.txt'"));
            Assert.Contains("first draft", b.Get("ContentPane.aspx"));
        }

        /// <summary>
        /// Another user's note page must show the refusal, and posting to it must leave Note empty.
        /// A file name that contains markup must appear HTML-encoded, never as live tags.
        /// </summary>
        [Fact]
        public void NoteOfAnotherUsersFileIsNotSavedAndItsNameIsShownAsText()
        {
            Browser owner = site.NewUser("fm_nown");
            Directory.CreateDirectory(Disk("fm_nown", "/d"));
            Upload(owner, "/d/", "a.txt");
            Browser b = site.NewUser("fm_noth");
            b.Get("note.aspx?path=fm_nown%2fd%2f&filename=a.txt");
            Assert.Contains("您没有修改备注的权限", b.Html);
            b.Post(new Dictionary<string, string> { { "content", "not mine" } }, "Submit1");
            Assert.Equal("", site.Sql("select ifnull(Note,'') from AllPath where UserName='fm_nown' and FileName='a.txt'"));

            b.Get("note.aspx?path=%2f&filename=" + System.Uri.EscapeDataString("<b>x</b>.txt"));
            Assert.Contains("&lt;b&gt;x&lt;/b&gt;.txt", b.Html);
            Assert.DoesNotContain("<b>x</b>", b.Html);
        }

        /// <summary>
        /// The archive name gets the suffix (1). ISO-8859-1 maps every byte to one character, so
        /// the entry names in the ZIP headers can be found as text. a.txt is deleted before
        /// unzipping, so the extracted copy proves it came from the archive. Extraction goes into a
        /// folder named after the archive without ".zip".
        /// </summary>
        [Fact]
        public void ZipTwoFilesAndExtractTheZip()
        {
            Browser b = site.NewUser("fm_zip");
            b.Get("ContentPane.aspx");
            NewFolder(b, "z");
            Upload(b, "/z/", "a.txt", "b.txt");
            b.Get("ContentPane.aspx?Path=/z/");
            Click(b, "zip", ",/z/a.txt,/z/b.txt");
            string zip = Disk("fm_zip", "/z/在线压缩(1).zip");
            Assert.True(File.Exists(zip));
            Assert.Contains("在线压缩(1).zip", b.Html);
            string entries = File.ReadAllText(zip, Encoding.GetEncoding("iso-8859-1"));
            Assert.Contains("a.txt", entries);
            Assert.Contains("b.txt", entries);

            File.Delete(Disk("fm_zip", "/z/a.txt"));
            Click(b, "unzip", ",/z/在线压缩(1).zip");
            Assert.Contains("在线压缩(1)</a>", b.Html);
            Assert.Equal("a.txt", File.ReadAllText(Disk("fm_zip", "/z/在线压缩(1)/a.txt")));
            Assert.Equal("b.txt", File.ReadAllText(Disk("fm_zip", "/z/在线压缩(1)/b.txt")));
        }

        /// <summary>
        /// Names with "*", the name "..", a ":" and a 101-character name must each get their
        /// message. An empty folder name just returns the listing. Afterwards the disk must hold
        /// only a.txt, and AllPath only its row.
        /// </summary>
        [Fact]
        public void BadNamesGetTheirMessagesAndChangeNothing()
        {
            Browser b = site.NewUser("fm_bad");
            Upload(b, "/", "a.txt");
            b.Get("ContentPane.aspx");
            NewFolder(b, "x*y");
            Assert.Contains("文件夹名称含有非法字符", b.Html);
            b.Get("ContentPane.aspx");
            NewFolder(b, "..");
            Assert.Contains("文件夹名称含有非法字符", b.Html);
            b.Get("ContentPane.aspx");
            NewFolder(b, "");
            Assert.Contains("a.txt", b.Html);
            Rename(b, "/", "File", "a.txt", "/a.txt", "b:c");
            Assert.Contains("文件名称含有非法字符", b.Html);
            Rename(b, "/", "File", "a.txt", "/a.txt", new string('n', 101));
            Assert.Contains("名称不能超过100个字符", b.Html);
            Assert.Equal(new[] { "a.txt" }, Directory.GetFileSystemEntries(Disk("fm_bad")).Select(Path.GetFileName));
            Assert.Equal("/||a.txt", Rows("fm_bad"));
        }

        /// <summary>
        /// Copy and zip with nothing ticked each get their message. Pasting a folder into its own
        /// subfolder is refused and leaves it empty.
        /// </summary>
        [Fact]
        public void ClipboardRulesGetTheirMessages()
        {
            Browser b = site.NewUser("fm_clip");
            b.Get("ContentPane.aspx");
            NewFolder(b, "outer");
            Click(b, "copy");
            Assert.Contains("请先选择要复制的文件或文件夹", b.Html);
            b.Get("ContentPane.aspx");
            Click(b, "zip");
            Assert.Contains("请先选择要压缩或解压的文件", b.Html);
            b.Get("ContentPane.aspx");
            Click(b, "copy", ",/outer/");
            b.Get("ContentPane.aspx?Path=/outer/");
            Click(b, "pas");
            Assert.Contains("目标文件夹不能是源文件夹的子目录，无法复制", b.Html);
            Assert.Empty(Directory.GetFileSystemEntries(Disk("fm_clip", "/outer")));

            // moving onto a folder or file of the same name leaves both where they are, on disk and in AllPath
            b.Get("ContentPane.aspx");
            NewFolder(b, "box");
            b.Get("ContentPane.aspx?Path=/box/");
            NewFolder(b, "outer");
            Upload(b, "/", "t.txt");
            Upload(b, "/box/", "t.txt");
            // Snapshot of the rows taken before the cut, used to check that the clashing paste
            // changes nothing in AllPath.
            string rows = Rows("fm_clip");
            b.Get("ContentPane.aspx?Path=/box/");
            Click(b, "cut", ",/box/outer/,/box/t.txt");
            b.Get("ContentPane.aspx");
            Click(b, "pas");
            Assert.True(Directory.Exists(Disk("fm_clip", "/box/outer")));
            Assert.True(File.Exists(Disk("fm_clip", "/box/t.txt")));
            Assert.Equal(rows, Rows("fm_clip"));
        }
    }
}

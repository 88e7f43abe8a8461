/*
 * End-to-end tests of the web disk's file pages. Each test drives Browser sessions against one
 * Site fixture, creates its own users, and works through upload.aspx, the listing, download, view
 * and edit pages. It then checks the rendered HTML, the AllPath, DownShow and reg rows read back
 * with site.Sql, and the files under site.Dir/userfiles. Upload and Link move a session from page
 * to page. Level and ShareRoot write rows straight into the database to set up quota and sharing
 * states, and Bytes builds repeatable payloads. Every user name starts with up_ and differs from
 * test to test, so rows and folders of one test stay apart from the others. site.Sql results are
 * compared as rows joined by a newline, with columns joined by '|'.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// Places the class in the xUnit collection named site; the Site handed to the constructor is
    /// state shared with every other test in that collection.
    /// </summary>
    [Collection("site")]
    public class FileTests
    {
        readonly Site site;
        public FileTests(Site site) { this.site = site; }

        // a 200 x 100 PNG
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAMgAAABkCAIAAABM5OhcAAAAzElEQVR42u3SMQ0AAAgEsZeERKQhDRMMDE2q4HKpHjgXCTAWxsJYYCyMhbHAWBgLY4GxMBbGAmNhLIwFxsJYGAuMhbEwFhgLY2EsMBbGwlhgLIyFscBYGAtjgbEwFsYCY2EsjAXGwlgYC4yFsTAWGAtjYSwwFsbCWGAsjIWxwFgYC2OBsTAWxgJjYSyMBcbCWBgLjIWxMBYYC2NhLDAWxsJYYCyMhbHAWBgLY4GxMBbGAmNhLIyFsVTAWBgLY4GxMBbGAmNhLIwFxuK3BWsXVJFImFg/AAAAAElFTkSuQmCC");

        /// <summary>Opens upload.aspx for the folder and posts the files with its upload button (a __doPostBack button).</summary>
        static string Upload(Browser b, string path, Dictionary<string, byte[]> files, string query = "")
        {
            // Loads the folder's upload page before posting. path and query are concatenated
            // unescaped, so callers escape path themselves and start query with '&'.
            b.Get("upload.aspx?Path=" + path + query);
            // ASP.NET's __doPostBack reads __EVENTTARGET to tell which control fired, here
            // btn_upload. Every file goes under the one field m_file.
            return b.PostFiles(new Dictionary<string, string> { { "__EVENTTARGET", "btn_upload" } }, "m_file", files);
        }

        /// <summary>The first link of the current page that starts with the given page name (single-quoted href).</summary>
        static string Link(Browser b, string start, string contains = "")
        {
            // Matches only single-quoted href or src attributes, so double-quoted links are
            // skipped. start is escaped, so the '?' in "ContentPane.aspx?down=ok" is matched
            // literally.
            foreach (Match m in Regex.Matches(b.Html, "(?:href|src)='(" + Regex.Escape(start) + "[^']*)'"))
            {
                // Attribute values carry &amp; for '&', and decoding turns them back into a usable
                // URL.
                string link = HttpUtility.HtmlDecode(m.Groups[1].Value);
                // With the default empty contains, the first matching link is returned.
                if (link.Contains(contains)) return link;
            }
            // The whole page goes into the message so a failing test shows what was actually
            // rendered.
            throw new Exception("no link " + start + " " + contains + " in " + b.Html);
        }

        /// <summary>
        /// Byte i is (i*7+seed) truncated to a byte, so seed 1 gives 1, 8, 15, … and i=37 gives 260
        /// → 4. Since 7*256 is a multiple of 256, the pattern repeats every 256 bytes, and
        /// different seeds keep files distinct.
        /// </summary>
        static byte[] Bytes(int n, byte seed)
        {
            byte[] data = new byte[n];
            for (int i = 0; i < n; i++) data[i] = (byte)(i * 7 + seed);
            return data;
        }

        /// <summary>Puts the user on a new level like Free with the given settings (the admin pages are another area).</summary>
        void Level(string user, string level, string set)
        {
            // Inserts the level with defaults (spacesize 1000, uploadsize 100, maxdown 0, rate 0,
            // all limits '1'). It then applies set as a raw SQL SET clause and moves the user onto
            // the level, so callers pass literal SQL such as "maxdown=1".
            site.Sql("insert into level (level,spacesize,uploadsize,[order],enddate,limit1,limit2,limit3,limit4,limit5,limit6,limit7,tools,outlink,maxdown,rate) " +
                "values ('" + level + "',1000,100,9,0,'1','1','1','1','1','1','1','1','1',0,0); update level set " + set + " where level='" + level + "';" +
                " update reg set level='" + level + "' where uusername='" + user + "'");
        }

        /// <summary>Shares the user's root folder with everyone, visitors may add files (the share pages are another area;
        /// the row is written as share.aspx writes a root row: no DirName or FileName).</summary>
        void ShareRoot(string user)
        {
            // Share '2' with AddFile '1' on the root row '/' lets anyone add files there.
            site.Sql("insert into AllPath (UserName,Postion,LastTime,Share,AddFile) values ('" + user + "','/','2024-01-01 00:00:00','2','1')");
        }

        [Fact]
        public void UploadTwoFilesAndSeeThemListed()
        {
            Browser b = site.NewUser("up_two");
            Upload(b, "/", new Dictionary<string, byte[]> { { "a.txt", Encoding.ASCII.GetBytes("first") }, { "b.png", Png } });
            // A successful upload from the owner's own folder ends on the listing page.
            Assert.Contains("ContentPane.aspx", b.Url);
            Assert.Contains("a.txt", b.Html);
            Assert.Contains("b.png", b.Html);
            // Rows are ordered by FileName. "first" is 5 bytes.
            Assert.Equal("/|a.txt|5\n/|b.png|" + Png.Length, site.Sql("select Postion, FileName, FileSize from AllPath where UserName='up_two' order by FileName"));
            Assert.Equal(Png, File.ReadAllBytes(site.Dir + "/userfiles/up_two/b.png"));
        }

        [Fact]
        public void ForbiddenTypeAndOversizeAreRefused()
        {
            Browser b = site.NewUser("up_refuse");
            // One allowed and one forbidden type go in a single post; the check below finds no row
            // at all, so the whole batch is refused.
            Upload(b, "/", new Dictionary<string, byte[]> { { "ok.txt", new byte[10] }, { "tool.exe", new byte[10] } });
            Assert.Contains("上传失败", b.Html);
            Assert.Contains("tool.exe", b.Html);

            Level("up_refuse", "up_small", "uploadsize=1");
            // 1100*1024 = 1,126,400 bytes is over the 1024 KB that uploadsize=1 allows.
            Upload(b, "/", new Dictionary<string, byte[]> { { "big.txt", new byte[1100 * 1024] } });
            Assert.Contains("上传失败", b.Html);
            Assert.Contains("1024 KB", b.Html);

            Assert.Equal("0", site.Sql("select count(*) from AllPath where UserName='up_refuse'"));
            // Passes when the folder is missing or empty.
            Assert.False(Directory.Exists(site.Dir + "/userfiles/up_refuse") && Directory.GetFiles(site.Dir + "/userfiles/up_refuse").Length > 0);
        }

        [Fact]
        public void VisitorUploadsIntoASpaceThatAllowsIt()
        {
            site.NewUser("up_space");
            ShareRoot("up_space");
            Browser visitor = site.Browser();
            // The visitor walks through the space pages before the out=1 upload, as the site's
            // links would.
            visitor.Get("myspace.aspx?username=up_space");
            visitor.Get("mypane.aspx?username=up_space");
            // A path without a leading '/' names another user's folder. With out=1 a success
            // answers with window.close().
            Upload(visitor, "up_space/", new Dictionary<string, byte[]> { { "visit.txt", Encoding.ASCII.GetBytes("hello") } }, "&out=1");
            Assert.Contains("window.close()", visitor.Html);
            // FileName<>'' leaves out the root share row, whose FileName is unset.
            Assert.Equal("/|visit.txt|5", site.Sql("select Postion, FileName, FileSize from AllPath where UserName='up_space' and FileName<>''"));
            Assert.Equal("hello", File.ReadAllText(site.Dir + "/userfiles/up_space/visit.txt"));
            // the file takes the folder's share: everyone sees it in the space
            Assert.Contains("visit.txt", site.Browser().Get("mypane.aspx?username=up_space"));
            // the share lets visitors add files, not overwrite them
            Upload(visitor, "up_space/", new Dictionary<string, byte[]> { { "visit.txt", Encoding.ASCII.GetBytes("again") } }, "&out=1");
            // The share grants adding only, so a same-named file is refused and the stored text
            // below stays "hello".
            Assert.Contains("已存在同名文件，您没有覆盖的权限", visitor.Html);
            Assert.Equal("hello", File.ReadAllText(site.Dir + "/userfiles/up_space/visit.txt"));
        }

        [Fact]
        public void NamedUserUploadsIntoASpaceSharedWithThemAndNoOneElse()
        {
            site.NewUser("up_named");
            // Share '3' opens the root to the users listed in ShareAdd, a comma-terminated list of
            // names.
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,Share,ShareAdd) values ('up_named','/','','','3','up_namedv,')");
            Browser named = site.NewUser("up_namedv");
            named.Get("mypane.aspx?username=up_named");
            Upload(named, "up_named/", new Dictionary<string, byte[]> { { "named.txt", Encoding.ASCII.GetBytes("named") } }, "&out=1");
            Assert.Contains("window.close()", named.Html);
            Assert.Equal("named", File.ReadAllText(site.Dir + "/userfiles/up_named/named.txt"));

            Browser other = site.NewUser("up_namedo");
            other.Get("mypane.aspx?username=up_named");
            // A user absent from ShareAdd is refused as soon as the upload page opens.
            other.Get("upload.aspx?out=1&Path=up_named/");
            Assert.Contains("您没有在此目录上传的权限", other.Html);
        }

        [Fact]
        public void DownloadGivesTheSameBytesCountedAndLogged()
        {
            Browser b = site.NewUser("up_down");
            byte[] data = Bytes(3000, 1);
            Upload(b, "/", new Dictionary<string, byte[]> { { "data.bin", data } });
            // After the upload the browser is on the listing, where each file has a download link.
            string link = Link(b, "ContentPane.aspx?down=ok", "data.bin");
            // Three downloads must return identical bytes and raise DownCount to 3.
            for (int i = 0; i < 3; i++) Assert.Equal(data, b.GetBytes(link));
            Assert.Equal("3", site.Sql("select DownCount from AllPath where UserName='up_down' and FileName='data.bin'"));
            // distinct folds the three log rows into one: the file URL, the downloading user and
            // 3000 bytes.
            Assert.Equal("up_down/data.bin|up_down|3000", site.Sql("select distinct FileURL, DownUser, DownSize from DownShow where UserName='up_down'"));
            b.Get("downcount.aspx");
            Assert.Contains("up_down/data.bin", b.Html);
        }

        [Fact]
        public void DownloadRulesRefererRateAndDailyQuota()
        {
            Browser b = site.NewUser("up_rules");
            // outlink '0' refuses links from outside the site, maxdown 6 allows 6 MB a day, and
            // rate 2048 is KB per second.
            Level("up_rules", "up_rules", "outlink='0', maxdown=6, rate=2048");
            // 5,500,000 bytes is over 5 MB (5,242,880), so this file is sent at the level's rate.
            byte[] big = Bytes(5500000, 2);
            Upload(b, "/", new Dictionary<string, byte[]> { { "big.bin", big }, { "small.bin", Bytes(1024 * 1024, 3) } });
            string bigLink = Link(b, "ContentPane.aspx?down=ok", "big.bin"), smallLink = Link(b, "ContentPane.aspx?down=ok", "small.bin");

            // no link from outside the site
            Assert.Contains("不允许从外部网站链接下载", Encoding.UTF8.GetString(b.GetBytes(bigLink)));
            // files over 5 MB go out at the level's rate (2048 KB/s)
            Stopwatch watch = Stopwatch.StartNew();
            // The referer is a page of the site. At 2048 KB/s (2,097,152 bytes/s) 5,500,000 bytes
            // need about 2.6 s, so 2000 ms leaves a margin.
            Assert.Equal(big, b.GetBytes(bigLink, "ContentPane.aspx?path=/"));
            Assert.True(watch.ElapsedMilliseconds >= 2000, watch.ElapsedMilliseconds + " ms");
            // 6 MB a day: 5.2 MB + 1 MB is over
            Assert.Contains("今日下载流量已超过限制", Encoding.UTF8.GetString(b.GetBytes(smallLink, "ContentPane.aspx")));
            // Only the rate-limited download is logged; the refused referer and the quota refusal
            // add no rows.
            Assert.Equal("1", site.Sql("select count(*) from DownShow where UserName='up_rules'"));
        }

        [Fact]
        public void DownloadFromOneOfTheOwnersAllowedSites()
        {
            // The same rules are checked through each of the three pages that serve downloads.
            foreach (string page in new[] { "ContentPane.aspx", "mypane.aspx", "homeapply.aspx" })
            {
                // The first two letters make each user distinct: up_allowco, up_allowmy,
                // up_allowho.
                string user = "up_allow" + page.Substring(0, 2).ToLower();
                Browser b = site.NewUser(user);
                Upload(b, "/", new Dictionary<string, byte[]> { { "a.txt", Encoding.ASCII.GetBytes("allowed") } });
                // allowurl is a comma-separated host list, and Share '2' on every row lets the
                // hand-built link reach the file.
                site.Sql("update reg set allowurl='one.example,two.example' where uusername='" + user + "'; update AllPath set Share='2' where UserName='" + user + "'");
                // The link is built by hand with an escaped filepath and the GUID value Site.Des
                // gives for the user.
                string link = page + "?down=ok&filename=a.txt&filepath=" + user + "%2fa.txt&GUID=" + Site.Des(user, true);
                // A listed host as referer is accepted. A leading U+FEFF is trimmed because text
                // files may come back with a byte-order mark.
                Assert.Equal("allowed", Encoding.UTF8.GetString(b.GetBytes(link, "http://two.example/page.html")).TrimStart('\uFEFF'));
                // A host missing from allowurl gets the outside-link refusal.
                Assert.Contains("不允许从外部网站链接下载", Encoding.UTF8.GetString(b.GetBytes(link, "http://three.example/page.html")));
            }
        }

        [Fact]
        public void DailyQuotaCountsEachDownloadOnceFromTheStoredTotal()
        {
            foreach (string page in new[] { "ContentPane.aspx", "mypane.aspx", "homeapply.aspx" })
            {
                string user = "up_quota" + page.Substring(0, 2).ToLower();
                Browser b = site.NewUser(user);
                Level(user, user, "maxdown=1");
                // 600 KB against a 1 MB (1024 KB) daily limit.
                byte[] data = Bytes(600 * 1024, 4);
                Upload(b, "/", new Dictionary<string, byte[]> { { "q.bin", data } });
                // 300 KB downloaded earlier today (before the site's cache was filled); 1 MB a day
                site.Sql("update reg set maxcount=300, maxcountdate=datetime('now','localtime') where uusername='" + user + "'; update AllPath set Share='2' where UserName='" + user + "'");
                string link = page + "?down=ok&filename=q.bin&filepath=" + user + "%2fq.bin&GUID=" + Site.Des(user, true);
                // 300 + 600 = 900 KB is within 1024, so this download passes.
                Assert.Equal(data, b.GetBytes(link));
                // The stored total is 900, not 1500: the download is added once to the 300 already
                // in reg.
                Assert.Equal("900", site.Sql("select maxcount from reg where uusername='" + user + "'"));
                // A second 600 KB would reach 1500 KB, over 1024, so it is refused.
                Assert.Contains("今日下载流量已超过限制", Encoding.UTF8.GetString(b.GetBytes(link)));
            }
        }

        [Fact]
        public void ViewAPictureAndItsThumbnail()
        {
            Browser b = site.NewUser("up_pic");
            Upload(b, "/", new Dictionary<string, byte[]> { { "pic.png", Png } });
            b.Get(Link(b, "show.aspx?type=1", "pic.png"));
            // The first double-quoted img on the show page is the full picture.
            Match img = Regex.Match(b.Html, "<img src=\"([^\"]*)\"");
            Assert.Equal(Png, b.GetBytes(HttpUtility.HtmlDecode(img.Groups[1].Value)));

            // the picture picker sizes each thumbnail from the picture (System.Drawing): 200 x 100 -> width 100
            b.Get("editpic_sel.aspx?path=/");
            // The width is matched as the literal attribute width=100, unquoted and followed by a
            // space.
            Match thumb = Regex.Match(b.Html, "<img src='([^']*)' width=100 ");
            Assert.True(thumb.Success, b.Html);
            Assert.Contains("returntu('pic.png')", b.Html);
            Assert.Equal(Png, b.GetBytes(HttpUtility.HtmlDecode(thumb.Groups[1].Value)));
        }

        [Fact]
        public void PictureNamesAreShownAsTextAndUpperCaseTypesArePicked()
        {
            Browser b = site.NewUser("up_pname");
            // The files are written directly, bypassing upload; this relies on NewUser having
            // created the user's folder.
            File.WriteAllBytes(site.Dir + "/userfiles/up_pname/it's.png", Png);
            File.WriteAllBytes(site.Dir + "/userfiles/up_pname/UP.PNG", Png);
            b.Get("editpic_sel.aspx?path=/");
            // The apostrophe must appear only percent-encoded in links, never as raw text.
            Assert.Contains("filename=it%27s.png&", b.Html);
            Assert.DoesNotContain("it's", b.Html);
            Assert.Contains("returntu('UP.PNG')", b.Html);

            b.Get("show.aspx?type=1&filename=" + Uri.EscapeDataString("<i>x</i>.png") + "&filepath=" + Uri.EscapeDataString("up_pname/<i>x</i>.png"));
            // Markup in a name comes out percent-encoded with lowercase hex, so no <i> tag reaches
            // the page.
            Assert.Contains("filename=%3ci%3ex%3c%2fi%3e.png", b.Html);
            Assert.DoesNotContain("<i>", b.Html);

            // a text view stays inside the users' folders
            b.Get("show.aspx?type=4&filename=a.txt&filepath=" + Uri.EscapeDataString("up_pname/../../Web.config"));
            // cookiekey appears only in Web.config, so its absence shows the '..' path was not
            // read.
            Assert.DoesNotContain("cookiekey", b.Html);
        }

        [Fact]
        public void EditATextFileAndReadTheNewTextBack()
        {
            Browser b = site.NewUser("up_edit");
            Upload(b, "/", new Dictionary<string, byte[]> { { "note.txt", Encoding.ASCII.GetBytes("old text") } });
            b.Get(Link(b, "editfile.aspx", "note.txt"));
            Assert.Contains("old text", b.Html);
            // Posts the edited text through the SaveBtn button.
            b.Post(new Dictionary<string, string> { { "CodeText", "new text" } }, "SaveBtn");
            Assert.Contains("已保存", b.Html);

            b.Get("show.aspx?type=4&filename=note.txt&filepath=up_edit%2fnote.txt");
            // The text view renders spaces as &nbsp;.
            Assert.Contains("new&nbsp;text", b.Html);
            // The listing is reloaded because the edit page has no download link.
            b.Get("ContentPane.aspx?Path=/");
            Assert.Equal("new text", Encoding.UTF8.GetString(b.GetBytes(Link(b, "ContentPane.aspx?down=ok", "note.txt"))).TrimStart('\uFEFF'));
        }

        [Fact]
        public void SaveAsKeepsItsOwnTypeAndFolder()
        {
            Browser a = site.NewUser("up_sa1");
            Upload(a, "/", new Dictionary<string, byte[]> { { "a.txt", Encoding.ASCII.GetBytes("text a") } });
            Browser b = site.NewUser("up_sa2");
            // The subfolder d is created on disk so that saving into it can be checked.
            Directory.CreateDirectory(site.Dir + "/userfiles/up_sa2/d");
            Upload(b, "/", new Dictionary<string, byte[]> { { "b.html", Encoding.ASCII.GetBytes("text b") } });

            // a's edit page is kept so its form can be posted later. b opens its own .html editor
            // in between, and a's save must still produce .txt in a's folder.
            a.Get(Link(a, "editfile.aspx", "a.txt"));
            string page = a.Html;
            b.Get(Link(b, "editfile.aspx", "b.html"));
            a.Post(new Dictionary<string, string> { { "SaveAsTxt", "copy" } }, "SaveAs");
            Assert.True(File.Exists(site.Dir + "/userfiles/up_sa1/copy.txt"));
            Assert.False(File.Exists(site.Dir + "/userfiles/up_sa1/copy.html"));

            // the same form posted back to another user's folder
            a.Html = Regex.Replace(page, "action=\"[^\"]*\"", "action=\"editfile.aspx?file=up_sa2%2fd%2fa.txt&amp;path=up_sa2%2fd%2f\"");
            a.Post(new Dictionary<string, string> { { "SaveAsTxt", "mine" } }, "SaveAs");
            Assert.Contains("您没有编辑此文件的权限", a.Html);
            // The refusal writes nothing into the other user's folder.
            Assert.Empty(Directory.GetFiles(site.Dir + "/userfiles/up_sa2/d"));
            // a folder path led by '/' is one's own: a file named without it saves there, not in the other user's folder
            a.Html = Regex.Replace(page, "action=\"[^\"]*\"", "action=\"editfile.aspx?file=a.txt&amp;path=%2fup_sa2%2fd%2f\"");
            a.Post(new Dictionary<string, string> { { "SaveAsTxt", "mine" } }, "SaveAs");
            Assert.Empty(Directory.GetFiles(site.Dir + "/userfiles/up_sa2/d"));
        }

        [Fact]
        public void EditAnOfficeDocumentThroughUsertmp()
        {
            Browser b = site.NewUser("up_office");
            Upload(b, "/", new Dictionary<string, byte[]> { { "report.doc", Encoding.ASCII.GetBytes("draft") } });
            b.Get(Link(b, "editoffice.aspx", "report.doc"));
            // The editor page offers the working copy as a double-quoted link under usertmp/.
            string doc = Regex.Match(b.Html, "<a href=\"([^\"]*usertmp/[^\"]*)\"").Groups[1].Value;
            Assert.Equal("draft", Encoding.ASCII.GetString(b.GetBytes(doc)));

            // The working copy is named <user>tmp plus the file's extension.
            string tmp = site.Dir + "/usertmp/up_officetmp.doc";
            File.WriteAllText(tmp, "final");   // the editor saves the copy
            // Button1 with no fields copies the working copy back over the original and returns to
            // the listing.
            b.Post(new Dictionary<string, string>(), "Button1");
            Assert.Contains("ContentPane.aspx", b.Url);
            Assert.Equal("final", File.ReadAllText(site.Dir + "/userfiles/up_office/report.doc"));
            // The working copy is removed after saving.
            Assert.False(File.Exists(tmp));

            // in a folder whose name has '&' and '#', saving comes back to that folder
            Directory.CreateDirectory(site.Dir + "/userfiles/up_office/a&b #1");
            // Escaping keeps '&' and '#' from ending the query value or starting a fragment.
            Upload(b, Uri.EscapeDataString("/a&b #1/"), new Dictionary<string, byte[]> { { "memo.doc", Encoding.ASCII.GetBytes("memo") } });
            b.Get("ContentPane.aspx?Path=" + Uri.EscapeDataString("/a&b #1/"));
            b.Get(Link(b, "editoffice.aspx", "memo.doc"));
            b.Post(new Dictionary<string, string>(), "Button1");
            Assert.Contains("memo.doc", b.Html);
        }

        [Fact]
        public void OfficeEditorOpensOnlyTheFolderItWasAllowed()
        {
            Browser owner = site.NewUser("up_offa");
            Upload(owner, "/", new Dictionary<string, byte[]> { { "report.doc", Encoding.ASCII.GetBytes("private") } });
            Browser b = site.NewUser("up_offb");
            // Both another user's path and a '..' climb out of b's own root are refused.
            foreach (string file in new[] { "up_offa/report.doc", "/../up_offa/report.doc" })
            {
                b.Get("editoffice.aspx?file=" + Uri.EscapeDataString(file) + "&path=%2f");
                Assert.Contains("文件路径错误", b.Html);
                // A refused file leaves no working copy in usertmp.
                Assert.False(File.Exists(site.Dir + "/usertmp/up_offbtmp.doc"));
            }
        }

        [Fact]
        public void UploadIntoSomeoneElsesFolderNeedsTheirShare()
        {
            site.NewUser("up_owner");
            Browser other = site.NewUser("up_other");
            // A logged-in user without a share on up_owner's folder is refused.
            other.Get("upload.aspx?Path=up_owner/");
            Assert.Contains("您没有在此目录上传的权限", other.Html);

            Browser visitor = site.Browser();
            visitor.Get("mypane.aspx?username=up_owner");
            visitor.Get("upload.aspx?out=1&Path=up_owner/");
            Assert.Contains("您没有在此目录上传的权限", visitor.Html);
            // the upload-code form leads to out=2; a folder without an upload code takes no files that way
            visitor.Get("upload.aspx?out=2&Path=up_owner/");
            Assert.Contains("您没有在此目录上传的权限", visitor.Html);
            // Passes when up_owner's folder is missing or empty.
            Assert.False(Directory.Exists(site.Dir + "/userfiles/up_owner") && Directory.GetFiles(site.Dir + "/userfiles/up_owner").Length > 0);
        }
    }
}

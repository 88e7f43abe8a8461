/*
 * Drives the web disk's sharing pages end to end, the way a browser would, and checks the HTML,
 * database values and captured mail that come back. It covers sharing with everyone, with named
 * users or behind a password, categories, pick codes, upload codes, sending files by mail or site
 * message, the embeddable homeapply script and short links. Each test makes its own users through
 * the shared Site fixture, puts files straight on disk or rows straight into the database with
 * site.Sql, then GETs a page and POSTs its form. PutFile, NewFolder, Select and Share wrap the
 * page sequences that repeat, and each post follows the Get or Select that brought up the form it
 * submits. The tests share one running site, so every user name starts with sh_ and is unique to
 * its test.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// Puts the class in the xUnit collection named site, so these tests do not run in parallel
    /// with the other classes of that collection, and the Site instance comes in through the
    /// constructor.
    /// </summary>
    [Collection("site")]
    public class SharingTests
    {
        /// <summary>
        /// The running site the tests talk to, which gives its folder on disk (Dir), its Port,
        /// logged-in users, anonymous browsers and raw SQL.
        /// </summary>
        readonly Site site;
        public SharingTests(Site site) { this.site = site; }

        /// <summary>Writes a file straight into a user's folder on disk (uploading is not the job under test).</summary>
        void PutFile(string user, string path, string content)
        {
            // The path is joined by plain concatenation, so it must start with '/'. For user
            // sh_pub and "/pubdir/notes.txt" this writes Dir/userfiles/sh_pub/pubdir/notes.txt.
            // The folder must already exist, or File.WriteAllText throws, which is why callers
            // make it first with NewFolder or Directory.CreateDirectory.
            File.WriteAllText(site.Dir + "/userfiles/" + user + path, content);
        }

        /// <summary>Makes a folder in the user's root the way the newdir popup does.</summary>
        static void NewFolder(Browser b, string name)
        {
            // The popup is loaded first so that the post below goes to it.
            b.Get("newdir.aspx?path=/");
            // The cmd value joins the action, the name and the parent path with '|'. For example,
            // "newFolder|pubdir|/" makes /pubdir/ under the user's root.
            b.Post(new Dictionary<string, string> { { "dirname", name }, { "cmd", "newFolder|" + name + "|/" } });
        }

        /// <summary>Ticks one item in the file manager's root and clicks a toolbar button (share, code, send).</summary>
        static void Select(Browser b, string item, string button)
        {
            // The file manager page has to be loaded first, because the toolbar click below is a
            // post back to it.
            b.Get("ContentPane.aspx?Path=/");
            // HdnSelectedValues holds the ticked items as a comma-led list, such as ",/pubdir/",
            // with folders ending in '/'. ASP.NET image buttons send name.x and name.y, and
            // sending both is what counts as the click.
            b.Post(new Dictionary<string, string> { { "HdnSelectedValues", "," + item }, { button + ".x", "1" }, { button + ".y", "1" } });
        }

        /// <summary>Shares one item: chooses the mode on share.aspx, then saves it with the given fields.</summary>
        static void Share(Browser b, string item, string mode, params string[] fields)
        {
            // Select lands the browser on share.aspx for that item.
            Select(b, item, "share");
            // The first post only changes the mode, so the page redraws the form for it before any
            // field is filled.
            b.Post(new Dictionary<string, string> { { "RadioButtonList1", mode } });
            // The fields come in name/value pairs after the mode. For example, ("TextBox3",
            // "pw42") sets form["TextBox3"] = "pw42", and an odd count throws at fields[i + 1]. In
            // this file the mode is "2" for everyone, "3" for named users and "0" to unshare.
            var form = new Dictionary<string, string> { { "RadioButtonList1", mode } };
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            // Button3 saves the share with the mode and the extra fields together.
            b.Post(form, "Button3");
        }

        /// <summary>
        /// Returns the control id that a LinkButton with the given text posts back. The pattern
        /// matches __doPostBack('id','')"&gt;text&lt; with its quotes encoded as &amp;#39;. It
        /// returns "" when nothing matches, and because linkText goes into the pattern as is, it
        /// must hold no regex special characters.
        /// </summary>
        static string PostBackTarget(string html, string linkText)
        {
            return Regex.Match(html, @"__doPostBack\(&#39;([^&]+)&#39;,&#39;&#39;\)"">" + linkText + "<").Groups[1].Value;
        }

        [Fact]
        public void FolderSharedWithEveryoneIsFoundAndOpenedByAnotherUser()
        {
            // NewUser returns a browser that is already logged in as the new user.
            Browser a = site.NewUser("sh_pub");
            NewFolder(a, "pubdir");
            PutFile("sh_pub", "/pubdir/notes.txt", "shared notes");
            Share(a, "/pubdir/", "2");
            Assert.Contains("共享设置成功", a.Html);
            // type=1 shows the owner's own share list, where the new share must now appear.
            Assert.Contains("pubdir", a.Get("sharesee.aspx?type=1"));

            Browser b = site.NewUser("sh_pubv");
            // Another user's share page lists the files inside the shared folder.
            b.Get("allshare.aspx?user=sh_pub");
            Assert.Contains("notes.txt", b.Html);
            // The folder link uses the "owner/folder/" form with no leading '/', which is how a
            // path into another user's disk is written. Following that link must list the file.
            Assert.Contains("notes.txt", b.Get(Regex.Match(b.Html, "href='(ContentPane.aspx\\?Path=sh_pub/pubdir/)'").Groups[1].Value));
            b.Get("allfolder.aspx?user=sh_pub");
            // Posting __EVENTTARGET with the id of the 查看 link acts like clicking it on
            // allfolder.aspx.
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(b.Html, "查看") }, { "__EVENTARGUMENT", "" } });
            Assert.Contains("notes.txt", b.Html);

            // a folder name and note with markup in them are shown as text, and the folder still opens
            Directory.CreateDirectory(site.Dir + "/userfiles/sh_pub/R&D <x>");
            PutFile("sh_pub", "/R&D <x>/plan.txt", "plan");
            Share(a, "/R&D <x>/", "2");
            // The note is set straight in the database so that it too carries markup.
            site.Sql("update allpath set note='see <y>' where username='sh_pub' and dirname='R&D <x>'");
            b.Get("allfolder.aspx?user=sh_pub");
            // A search on allfolder.aspx for "R&D" narrows the list to the odd folder before the
            // view link is clicked.
            b.Post(new Dictionary<string, string> { { "key", "R&D" } }, "Submit2");
            Assert.DoesNotContain("<x>", b.Html);
            Assert.DoesNotContain("<y>", b.Html);
            // The name must come back HTML-encoded, with & as &amp; and < > as &lt; &gt;.
            Assert.Contains("R&amp;D &lt;x&gt;", b.Html);
            // The view link still opens the folder even though its name is shown encoded.
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(b.Html, "查看") }, { "__EVENTARGUMENT", "" } });
            Assert.Contains("plan.txt", b.Html);
        }

        [Fact]
        public void SharedFileNamesAndShortcutTargetsAreShownAsText()
        {
            Browser a = site.NewUser("sh_names");
            NewFolder(a, "odd");
            PutFile("sh_names", "/odd/it's <b>.txt", "quoted");
            // An internet shortcut file whose URL holds double quotes and a space, to check how
            // the address is put into an href.
            PutFile("sh_names", "/odd/site.url", "[InternetShortcut]\r\nURL=http://example.com/?q=\"x\" y");
            Share(a, "/odd/", "2");

            Browser b = site.NewUser("sh_namesv");
            b.Get("allshare.aspx?user=sh_names");
            // The apostrophe is expected as &#39; and the angle brackets as entities.
            Assert.Contains("it&#39;s &lt;b&gt;.txt", b.Html);
            Assert.DoesNotContain("it's <b>", b.Html);
            // The shortcut's address is used as the link target, with its quotes encoded as &quot;
            // so the attribute stays closed.
            Assert.Contains("href=\"http://example.com/?q=&quot;x&quot; y\"", b.Html);
        }

        [Fact]
        public void FolderOfAUserOnAnotherTeamHostOpenedFromTheCommandGoesThere()
        {
            site.NewUser("sh_far");
            // Puts sh_far on a team whose TeamURL is another host, so that opening sh_far's folder
            // has to leave this site.
            site.Sql("insert into team (Team,TeamURL) values ('sh_farteam','far.example'); update reg set team='sh_farteam' where uusername='sh_far'");
            Browser b = site.NewUser("sh_near");
            // A raw HttpClient request is used instead of Browser so that the redirect can be seen
            // rather than followed. The cmd value "open|x|sh_far/docs/" is URL-escaped as one
            // query value.
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://127.0.0.1:" + site.Port + "/ContentPane.aspx?cmd=" + System.Uri.EscapeDataString("open|x|sh_far/docs/"));
            // Copies the session and login cookies from b, so the request runs as the logged-in
            // sh_near.
            request.Headers.Add("Cookie", "ASP.NET_SessionId=" + b.Cookie("ASP.NET_SessionId") + "; username=" + b.Cookie("username") + "; password=" + b.Cookie("password"));
            // With AllowAutoRedirect off, the 302 response itself comes back. .Result blocks until
            // the request is done.
            var r = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false }).SendAsync(request).Result;
            Assert.Equal(System.Net.HttpStatusCode.Found, r.StatusCode);
            // The redirect goes to the team's host, with the path URL-encoded ('/' as %2f) and
            // followed by an add parameter.
            Assert.StartsWith("http://far.example/ContentPane.aspx?Path=sh_far%2fdocs%2f&add=", r.Headers.Location.ToString());
        }

        [Fact]
        public void FolderPasswordStopsVisitorUntilGiven()
        {
            Browser a = site.NewUser("sh_lock");
            NewFolder(a, "locked");
            PutFile("sh_lock", "/locked/plan.txt", "plan");
            // TextBox3 is the folder password field on the share form.
            Share(a, "/locked/", "2", "TextBox3", "pw42");

            Browser b = site.NewUser("sh_lockv");
            // The share list does not show what is inside the locked folder.
            Assert.DoesNotContain("plan.txt", b.Get("allshare.aspx?user=sh_lock"));
            b.Get("ContentPane.aspx?Path=sh_lock/locked/");
            // Without the password, the folder page points to openpass.aspx instead of listing
            // files.
            Assert.Contains("openpass.aspx", b.Html);
            Assert.DoesNotContain("plan.txt", b.Html);
            Assert.DoesNotContain("plan.txt", b.Get("ContentPane.aspx?Path=sh_lock/locked/&pass=wrong"));
            Assert.Contains("plan.txt", b.Get("ContentPane.aspx?Path=sh_lock/locked/&pass=pw42"));
            // Once the right password has been given, later requests by the same browser open the
            // folder without it.
            Assert.Contains("plan.txt", b.Get("ContentPane.aspx?Path=sh_lock/locked/"));
        }

        [Fact]
        public void SharingAFolderKeepsToThatFolder()
        {
            Browser a = site.NewUser("sh_under");
            // In SQL LIKE, '_' matches any one character, so "d_1" used as a pattern would also
            // match "dx1". The two names are set up so the checks below show that setting a
            // password on d_1, or unsharing it, leaves dx1 untouched.
            NewFolder(a, "d_1");
            NewFolder(a, "dx1");
            PutFile("sh_under", "/d_1/inner.txt", "inner");
            PutFile("sh_under", "/dx1/other.txt", "other");
            Share(a, "/dx1/", "2");
            Browser b = site.NewUser("sh_underv");
            Assert.Contains("other.txt", b.Get("allshare.aspx?user=sh_under"));

            // a folder whose name holds '_' takes its password and its unsharing alone
            Share(a, "/d_1/", "2", "TextBox3", "pw7");
            Assert.Contains("other.txt", b.Get("allshare.aspx?user=sh_under"));
            Share(a, "/d_1/", "0");
            Assert.Contains("other.txt", b.Get("allshare.aspx?user=sh_under"));
            // The file row inside dx1 still holds Share "2", the share-with-everyone value.
            Assert.Equal("2", site.Sql("select Share from AllPath where UserName='sh_under' and Postion='/dx1/' and FileName='other.txt'"));
        }

        [Fact]
        public void UnsharingAFolderInTheShareListLeavesItsNamesakes()
        {
            Browser a = site.NewUser("sh_unlist");
            // "rep" is a prefix of "report", so unsharing rep must not catch report.
            NewFolder(a, "rep");
            NewFolder(a, "report");
            PutFile("sh_unlist", "/rep/r.txt", "r");
            PutFile("sh_unlist", "/report/long.txt", "long");
            Share(a, "/rep/", "2");
            Share(a, "/report/", "2");
            Browser b = site.NewUser("sh_unlistv");
            Assert.Contains("long.txt", b.Get("allshare.aspx?user=sh_unlist"));

            a.Get("sharesee.aspx?type=1");
            // Ticks "/rep", with no trailing '/', in the owner's share list, and Button3 unshares
            // it there.
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/rep" } }, "Button3");
            b.Get("allshare.aspx?user=sh_unlist");
            Assert.DoesNotContain("r.txt", b.Html);
            // The namesake with the longer name keeps its share.
            Assert.Contains("long.txt", b.Html);
        }

        [Fact]
        public void NamedUsersAloneSeeTheFolderAndCategoryAndUnsharingApply()
        {
            // Users d (not named), c (named) and a (the owner) are made first, so that c already
            // exists when the picker searches for it.
            Browser d = site.NewUser("sh_namedd");
            Browser c = site.NewUser("sh_namedc");
            Browser a = site.NewUser("sh_named");
            NewFolder(a, "team");
            PutFile("sh_named", "/team/list.txt", "list");
            a.Get("share_user.aspx?type=1");
            a.Post(new Dictionary<string, string> { { "key", "sh_namedc" } }, "Submit2");
            // The picker offers sh_namedc as a checkbox value.
            Assert.Contains("value=\"sh_namedc\"", a.Html);
            Select(a, "/team/", "share");
            // Choosing mode 3 redraws share.aspx for named users.
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "3" } });
            // what the user picker hands back to share.aspx
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "3" }, { "Hidden1", "sh_namedc," }, { "type", "1" } });
            // Saving with mode 3 keeps the names posted just before.
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "3" } }, "Button3");

            Assert.Contains("list.txt", c.Get("ContentPane.aspx?Path=sh_named/team/"));
            Assert.Contains("list.txt", c.Get("allshare.aspx?user=sh_named"));
            // A user who is not named is turned away from the folder with the no-permission
            // message.
            Assert.Contains("您没有浏览此目录的权限", d.Get("ContentPane.aspx?Path=sh_named/team/"));
            Assert.DoesNotContain("list.txt", d.Get("allshare.aspx?user=sh_named"));
            // a file uploaded into the shared folder takes its share
            a.Get("upload.aspx?Path=/team/");
            // Uploads through the owner's upload page, the way the upload form posts it, with
            // btn_upload as the event target.
            a.PostFiles(new Dictionary<string, string> { { "__EVENTTARGET", "btn_upload" } }, "m_file", new Dictionary<string, byte[]> { { "later.txt", System.Text.Encoding.UTF8.GetBytes("later") } });
            // The file uploaded into the shared folder is seen by the named user without being
            // shared on its own.
            Assert.Contains("later.txt", c.Get("allshare.aspx?user=sh_named"));

            // a file shared with everyone under a category is found under that category only; unsharing hides it
            PutFile("sh_named", "/guide.txt", "guide");
            Select(a, "/guide.txt", "share");
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" } });
            // Choosing kind1, the top category, is a post back on its own, which fills the kind2
            // choices before they are sent.
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "kind1", "1" } });
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "kind1", "1" }, { "kind2", "3" } }, "Button3");
            Assert.Contains("guide.txt", d.Get("allshare.aspx?user=sh_named&kind1=1"));
            // Filtering by another top category hides the file.
            Assert.DoesNotContain("guide.txt", d.Get("allshare.aspx?user=sh_named&kind1=2"));
            Share(a, "/guide.txt", "0");
            Assert.DoesNotContain("guide.txt", d.Get("allshare.aspx?user=sh_named"));
        }

        [Fact]
        public void UserPickerSearchHoldsWhenSortedAndSkipsUnapprovedUsers()
        {
            site.NewUser("sh_pickc");
            // Gives sh_pickc a real name, so the search below can only find it by that name and
            // not by its user name.
            site.Sql("update reg set realname='sh_pickname' where uusername='sh_pickc'");
            site.NewUser("sh_pickun");
            // Setting umark to '0' makes sh_pickun a user the picker must not offer.
            site.Sql("update reg set umark='0' where uusername='sh_pickun'");
            Browser a = site.NewUser("sh_picka");
            a.Get("share_user.aspx?type=1");
            a.Post(new Dictionary<string, string> { { "key", "sh_pickname" } }, "Submit2");
            Assert.Contains("value=\"sh_pickc\"", a.Html);
            // Clicking the 用户名 column link to sort must keep the search key and the result.
            a.Post(new Dictionary<string, string> { { "key", "sh_pickname" }, { "__EVENTTARGET", PostBackTarget(a.Html, "用户名") }, { "__EVENTARGUMENT", "" } });
            Assert.Contains("value=\"sh_pickc\"", a.Html);

            a.Post(new Dictionary<string, string> { { "key", "sh_pickun" } }, "Submit2");
            // The unapproved user may show up in the text, but never as a checkbox that can be
            // ticked.
            Assert.DoesNotMatch("<input[^>]*checkbox[^>]*sh_pickun", a.Html);
        }

        [Fact]
        public void TopCategoryAloneIsKept()
        {
            Browser a = site.NewUser("sh_kind");
            PutFile("sh_kind", "/tool.txt", "tool");
            Select(a, "/tool.txt", "share");
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" } });
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "kind1", "2" } });
            // After kind1 is chosen, the first kind2 option has the value 不指定.
            Assert.Matches("name=\"kind2\"[^>]*>\\s*<option[^>]*value=\"不指定\"", a.Html);
            a.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "kind1", "2" }, { "kind2", "不指定" } }, "Button3");
            // With that option saved, only the top category is stored, so kind holds "2", the
            // kind1 that was chosen.
            Assert.Equal("2", site.Sql("select kind from AllPath where UserName='sh_kind' and FileName='tool.txt'"));
            Browser d = site.NewUser("sh_kindv");
            Assert.Contains("tool.txt", d.Get("allshare.aspx?user=sh_kind&kind1=2"));
        }

        [Fact]
        public void PickCodeFetchesItsFileAndAWrongCodeGetsTheMessage()
        {
            Browser a = site.NewUser("sh_pick");
            PutFile("sh_pick", "/report.txt", "report body");
            // The code button opens the pick-code page, which shows the selected file's path.
            Select(a, "/report.txt", "code");
            Assert.Contains("/report.txt", a.Html);
            a.Post(new Dictionary<string, string> { { "pickcode", "shpick7" } }, "Submit2");
            Assert.Contains("提取码设置成功", a.Html);

            // An anonymous browser, since pick codes work without logging in.
            Browser v = site.Browser();
            v.Get("pick.aspx");
            v.Post(new Dictionary<string, string> { { "code", "shpick7" } }, "Button1");
            // Finds the download link that the pick page offers for the code.
            string link = Regex.Match(v.Html, "href='(pick.aspx\\?down=ok[^']*)'").Groups[1].Value;
            for (int i = 0; i < 3; i++) Assert.Equal("report body", v.Get(link));
            // Each of the three downloads adds one to pickcount, so a fresh code ends at 3.
            Assert.Equal("3", site.Sql("select pickcount from AllPath where PickCode='shpick7'"));
            v.Get("pick.aspx");
            v.Post(new Dictionary<string, string> { { "code", "shnocode" } }, "Button1");
            Assert.Contains("没有找到提取码对应的文件", v.Html);
            // another user cannot take the same pick code
            Browser b = site.NewUser("sh_pick2");
            PutFile("sh_pick2", "/other.txt", "other body");
            Select(b, "/other.txt", "code");
            b.Post(new Dictionary<string, string> { { "pickcode", "shpick7" } }, "Submit2");
            // Pick codes are unique across users, so a second owner is refused the same code.
            Assert.Contains("提取码已被使用", b.Html);
        }

        [Fact]
        public void PickListShowsTheFileNameAsTextAndItsLinkKeepsTheCode()
        {
            Browser a = site.NewUser("sh_pickname");
            PutFile("sh_pickname", "/R&D <v2>.txt", "r and d");
            Select(a, "/R&D <v2>.txt", "code");
            // The '&' in the code means the code has to stay encoded in the download link, or it
            // would split the query.
            a.Post(new Dictionary<string, string> { { "pickcode", "sh&pick8" } }, "Submit2");
            Assert.Contains("提取码设置成功", a.Html);

            Browser v = site.Browser();
            v.Get("pick.aspx");
            v.Post(new Dictionary<string, string> { { "code", "sh&pick8" } }, "Button1");
            Assert.Contains(">R&amp;D &lt;v2&gt;.txt</a>", v.Html);
            Assert.DoesNotContain("<v2>", v.Html);
            // The link extracted from the page still downloads the file, so the code survived the
            // round trip.
            Assert.Equal("r and d", v.Get(Regex.Match(v.Html, "href='(pick.aspx\\?down=ok[^']*)'").Groups[1].Value));
        }

        [Fact]
        public void PickCodesAreListedCancelledAndExpire()
        {
            Browser a = site.NewUser("sh_codes");
            PutFile("sh_codes", "/old.txt", "old");
            PutFile("sh_codes", "/gone.txt", "gone");
            Select(a, "/old.txt", "code");
            a.Post(new Dictionary<string, string> { { "pickcode", "shold1" } }, "Submit2");
            Select(a, "/gone.txt", "code");
            a.Post(new Dictionary<string, string> { { "pickcode", "shgone1" } }, "Submit2");
            a.Get("codelist.aspx");
            Assert.Contains("shold1", a.Html);
            Assert.Contains("shgone1", a.Html);

            // cancelling a code in codelist
            a.Post(new Dictionary<string, string> { { "__EVENTTARGET", Regex.Match(a.Html, @"shgone1</td><td><a href=""javascript:__doPostBack\(&#39;([^&]+)&#39;").Groups[1].Value }, { "__EVENTARGUMENT", "" } });
            Assert.DoesNotContain("shgone1", a.Html);
            Browser v = site.Browser();
            v.Get("pick.aspx");
            v.Post(new Dictionary<string, string> { { "code", "shgone1" } }, "Button1");
            Assert.Contains("没有找到提取码对应的文件", v.Html);

            // a code older than the configured days is refused and dropped
            site.Sql("update AllPath set PickTime='2000-01-01 00:00:00' where PickCode='shold1'");
            v.Get("pick.aspx");
            v.Post(new Dictionary<string, string> { { "code", "shold1" } }, "Button1");
            // The code is still found on lookup. The expiry is reported when its download link is
            // followed.
            Assert.Contains("提取码已过期", v.Get(Regex.Match(v.Html, "href='(pick.aspx\\?down=ok[^']*)'").Groups[1].Value));
            // After the expiry is reported, no row holds that code any more.
            Assert.Equal("0", site.Sql("select count(*) from AllPath where PickCode='shold1'"));
        }

        [Fact]
        public void UploadCodeLetsAnotherUserUploadIntoTheFolder()
        {
            Browser a = site.NewUser("sh_drop");
            NewFolder(a, "inbox");
            // uploadcode on the share form sets the code that lets others upload into the folder.
            Share(a, "/inbox/", "2", "uploadcode", "shup55");
            Assert.Contains("共享设置成功", a.Html);

            Browser b = site.NewUser("sh_dropv");
            b.Get("uploadfile.aspx");
            b.Post(new Dictionary<string, string> { { "code", "shup55" } }, "Button1");
            // Entering the code shows the owner's target folder.
            Assert.Contains("sh_drop/inbox", b.Html);
            b.PostFiles(new Dictionary<string, string> { { "__EVENTTARGET", "btn_upload" } }, "m_file", new Dictionary<string, byte[]> { { "from_b.txt", System.Text.Encoding.UTF8.GetBytes("hello from b") } });
            // The upload lands on disk inside the owner's folder.
            Assert.Equal("hello from b", File.ReadAllText(site.Dir + "/userfiles/sh_drop/inbox/from_b.txt"));
            // without giving the code, the folder's upload page stays shut
            Assert.Contains("您没有在此目录上传的权限", site.NewUser("sh_dropw").Get("upload.aspx?out=2&Path=sh_drop/inbox"));

            b.Get("uploadfile.aspx");
            b.Post(new Dictionary<string, string> { { "code", "shnocode" } }, "Button1");
            Assert.Contains("上传码错误", b.Html);
            NewFolder(b, "mine");
            Share(b, "/mine/", "2", "uploadcode", "shup55");
            // Upload codes are unique across users, just as pick codes are.
            Assert.Contains("上传码已被使用", b.Html);
        }

        [Fact]
        public void FileSentByMailIsDownloadedWithItsCode()
        {
            Browser a = site.NewUser("sh_mail");
            PutFile("sh_mail", "/letter.txt", "dear friend");
            Select(a, "/letter.txt", "send");
            // Smtp is made before the send, so it is there to catch the message the site mails
            // out.
            Smtp smtp = new Smtp();
            a.Post(new Dictionary<string, string> { { "title", "a file for you" }, { "mailurl", "friend@example.com" }, { "memo", "have a look" } }, "Button3");
            Assert.Contains("邮件发送成功", a.Html);
            string mail = smtp.Message;
            Assert.Contains("friend@example.com", mail);
            // The mail carries a send.aspx link with a code that downloads the file without
            // logging in.
            string link = Regex.Match(mail, "href='([^']*send.aspx\\?code=[^']*)'").Groups[1].Value;

            Browser v = site.Browser();
            Assert.Equal("dear friend", v.Get(link));
            // Puts a 1 in front of the numeric code, so code=4821 becomes code=14821, and that
            // different code must be refused.
            Assert.Contains("下载码错误", v.Get(Regex.Replace(link, "code=(\\d+)", "code=1$1")));
        }

        [Fact]
        public void FileWithAPlusInItsNameSentByMailIsDownloaded()
        {
            Browser a = site.NewUser("sh_mailplus");
            // The '+' and '%' in the name only survive if the link encodes them, since a bare '+'
            // in a query reads as a space.
            PutFile("sh_mailplus", "/a+b 100%.txt", "plus body");
            Select(a, "/a+b 100%.txt", "send");
            Smtp smtp = new Smtp();
            a.Post(new Dictionary<string, string> { { "title", "plus" }, { "mailurl", "friend@example.com" }, { "memo", "see" } }, "Button3");
            Assert.Contains("邮件发送成功", a.Html);
            string link = Regex.Match(smtp.Message, "href='([^']*send.aspx\\?code=[^']*)'").Groups[1].Value;
            Assert.Equal("plus body", site.Browser().Get(link));
        }

        [Fact]
        public void SharedUsersFileSentByMailIsDownloaded()
        {
            Browser o = site.NewUser("sh_mailown");
            NewFolder(o, "pub");
            PutFile("sh_mailown", "/pub/their.txt", "their body");
            Share(o, "/pub/", "2");

            Browser a = site.NewUser("sh_mailfwd");
            a.Get("ContentPane.aspx?Path=sh_mailown/pub/");
            Assert.Contains("their.txt", a.Html);
            // Selects the other user's file by its "owner/path" form while viewing that owner's
            // shared folder, then presses send.
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",sh_mailown/pub/their.txt" }, { "send.x", "1" }, { "send.y", "1" } });
            Smtp smtp = new Smtp();
            a.Post(new Dictionary<string, string> { { "title", "theirs" }, { "mailurl", "friend@example.com" }, { "memo", "see" } }, "Button3");
            Assert.Contains("邮件发送成功", a.Html);
            string link = Regex.Match(smtp.Message, "href='([^']*send.aspx\\?code=[^']*)'").Groups[1].Value;
            // The link names the owner's file through downpath, URL-encoded.
            Assert.Contains("downpath=sh_mailown%2fpub%2ftheir.txt", link);
            Assert.Equal("their body", site.Browser().Get(link));

            // a file of the owner's that is not shared is not sent
            PutFile("sh_mailown", "/own.txt", "own body");
            a.Get("ContentPane.aspx?Path=sh_mailown/pub/");
            // own.txt lies outside the shared folder, so sending it must be refused.
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",sh_mailown/own.txt" }, { "send.x", "1" }, { "send.y", "1" } });
            a.Post(new Dictionary<string, string> { { "title", "theirs" }, { "mailurl", "friend@example.com" }, { "memo", "see" } }, "Button3");
            Assert.Contains("您没有浏览此目录的权限", a.Html);
            // No mail code is stored on the unshared file's row.
            Assert.Equal("", site.Sql("select MailCode from AllPath where UserName='sh_mailown' and FileName='own.txt'"));
        }

        [Fact]
        public void MailTemplateShowsTheDownloadCount()
        {
            Browser admin = site.Admin();
            // The template and the count are read first so that the finally block can put them
            // back for the other tests.
            string content = site.Sql("select mailcontent from config"), count = site.Sql("select maildowncount from config");
            try
            {
                // &fromname, &downurl and &downcount are placeholders in the mail template, and
                // the count is set to 3.
                SaveConfig(admin, "&fromname sends &downurl, good for &downcount downloads", "3");
                Browser a = site.NewUser("sh_mailtpl");
                PutFile("sh_mailtpl", "/tpl.txt", "tpl");
                Select(a, "/tpl.txt", "send");
                Smtp smtp = new Smtp();
                a.Post(new Dictionary<string, string> { { "title", "tpl" }, { "mailurl", "friend@example.com" }, { "memo", "see" } }, "Button3");
                // &downcount is replaced with the configured count.
                Assert.Contains("good for 3 downloads", smtp.Message);
            }
            finally { SaveConfig(admin, content, count); }
        }

        /// <summary>Sets the mail template and the download count on the admin settings page (the admin pages are another area).</summary>
        static void SaveConfig(Browser admin, string mailcontent, string maildowncount)
        {
            // Loads the settings form so its current values can be posted back.
            admin.Get("admin/admin_config.aspx");
            // Starts from every field already on the form, so that the settings not changed here
            // are posted back as they were.
            var f = admin.Fields();
            f["mailcontent"] = mailcontent;
            f["maildowncount"] = maildowncount;
            admin.Post(f, "Button1");
        }

        [Fact]
        public void FileSentToSiteUsersArrivesAsMessage()
        {
            Browser b = site.NewUser("sh_sendto");
            Browser a = site.NewUser("sh_sender");
            PutFile("sh_sender", "/memo.txt", "memo");
            Select(a, "/memo.txt", "send");
            // To_User holds site user names, each followed by a comma. The file goes out as a site
            // message instead of a mail.
            a.Post(new Dictionary<string, string> { { "title", "memo for you" }, { "To_User", "sh_sendto," }, { "memo", "see" } }, "Button3");
            Assert.Contains("转发成功", a.Html);
            Assert.Contains("memo for you", b.Get("user_sms.aspx"));

            Select(a, "/memo.txt", "send");
            a.Post(new Dictionary<string, string> { { "title", "t" }, { "To_User", "sh_nobody," }, { "memo", "see" } }, "Button3");
            // An unknown user name is named in the error.
            Assert.Contains("sh_nobody用户不存在", a.Html);
        }

        [Fact]
        public void FileSentByMailAndToSiteUsersReachesBoth()
        {
            Browser b = site.NewUser("sh_bothto");
            Browser a = site.NewUser("sh_both");
            PutFile("sh_both", "/both.txt", "both");
            Select(a, "/both.txt", "send");
            Smtp smtp = new Smtp();
            // Filling both mailurl and To_User sends the file both ways in one post.
            a.Post(new Dictionary<string, string> { { "title", "both ways" }, { "mailurl", "friend@example.com" }, { "To_User", "sh_bothto," }, { "memo", "see" } }, "Button3");
            Assert.Contains("friend@example.com", smtp.Message);
            Assert.Contains("转发成功", a.Html);
            Assert.Contains("both ways", b.Get("user_sms.aspx"));
        }

        [Fact]
        public void HomeapplyScriptListsSharedFiles()
        {
            // A transfer row defines an embeddable snippet by name. Skin_Head, Skin_Main for each
            // item, and Skin_Footer make up its output, with {$filename} and {$user} filled in for
            // each file.
            site.Sql("insert into transfer (T_name,T_type,T_count,T_len,T_order,T_filter,T_user,T_kind,Skin_Head,Skin_Main,Skin_Footer) " +
                "values ('sh_list','1',50,30,'0','0','','','<ul>','<li>{$filename} by {$user}</li>','</ul>')");
            Browser a = site.NewUser("sh_embed");
            PutFile("sh_embed", "/open.txt", "open");
            PutFile("sh_embed", "/private.txt", "private");
            // Only open.txt is shared, while private.txt stays private.
            Share(a, "/open.txt", "2");

            string script = site.Browser().Get("homeapply.aspx?GetName=sh_list");
            // The snippet comes back as JavaScript that writes the HTML with document.write.
            Assert.StartsWith("document.write('<ul>');", script);
            Assert.Contains("<li>open.txt by sh_embed</li>", script);
            Assert.DoesNotContain("private.txt", script);
        }

        [Fact]
        public void HomeapplyDownloadsSharedFilesOnlyAndKeepsNamesInsideTheScript()
        {
            // T_user limits this snippet to sh_embedd's files, and {$down} puts in each file's
            // download URL.
            site.Sql("insert into transfer (T_name,T_type,T_count,T_len,T_order,T_filter,T_user,T_kind,Skin_Head,Skin_Main,Skin_Footer) " +
                "values ('sh_down','1',50,30,'0','0','sh_embedd','','','<a href=\"{$down}\">{$filename}</a>','')");
            Browser a = site.NewUser("sh_embedd");
            PutFile("sh_embedd", "/open.txt", "open");
            PutFile("sh_embedd", "/private.txt", "private");
            PutFile("sh_embedd", "/it's.txt", "quoted");
            PutFile("sh_embedd", "/site.url", "[InternetShortcut]\r\nURL=http://example.com/a\r\nIconIndex=0\r\n");
            PutFile("sh_embedd", "/local.url", "[InternetShortcut]\r\nURL=file:///C:/docs/a.txt\r\n");
            // The files' rows are written straight into AllPath, with Share '2' for shared and '0'
            // for private. In "it''s.txt" the SQL doubles the quote to store a single apostrophe.
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,FileSize,FileExt,LastTime,Share) values " +
                "('sh_embedd','/','','open.txt',4,'txt','2024-01-01 00:00:00','2'),('sh_embedd','/','','private.txt',7,'txt','2024-01-01 00:00:00','0')," +
                "('sh_embedd','/','','it''s.txt',6,'txt','2024-01-01 00:00:00','2'),('sh_embedd','/','','site.url',50,'url','2024-01-01 00:00:00','2')," +
                "('sh_embedd','/','','local.url',40,'url','2024-01-01 00:00:00','2')");

            string script = site.Browser().Get("homeapply.aspx?GetName=sh_down");
            // a quote in a name and the lines after a link file's address stay out of the script's strings
            Assert.Contains(">it&#39;s.txt</a>", script);
            // A shortcut file is linked to its URL line, and the lines after it (IconIndex) stay
            // out.
            Assert.Contains("<a href=\"http://example.com/a\">site.url</a>", script);
            Assert.DoesNotContain("IconIndex", script);
            // a link file to a local file is downloaded from the site, not linked
            Assert.DoesNotContain("href=\"file:", script);

            // Picks the download link of open.txt from the script.
            string open = Regex.Match(script, "href=\"(http://[^\"]*homeapply\\.aspx\\?down=ok[^\"]*open\\.txt)\"").Groups[1].Value;
            Assert.Equal("open", site.Browser().Get(open));
            // The same link pointed at the unshared file is refused.
            Assert.Contains("不允许您查看其共享", site.Browser().Get(open.Replace("open.txt", "private.txt")));
            site.Sql("update AllPath set OpenPass='pw' where UserName='sh_embedd' and FileName='open.txt'");
            // Once an open password is set, homeapply refuses even a shared file.
            Assert.Contains("不允许您查看其共享", site.Browser().Get(open));
        }

        [Fact]
        public void HomeapplyFolderListingKeepsNamesAndClassesInsideTheScript()
        {
            site.NewUser("sh_embedf");
            Directory.CreateDirectory(site.Dir + "/userfiles/sh_embedf/it's");
            PutFile("sh_embedf", "/it's/o'x.txt", "x");
            // type=4 lists the folder given in where. class1 and class3 are put into class
            // attributes, and both hold characters that need care: a space in one and an
            // apostrophe in the other.
            string script = site.Browser().Get("homeapply.aspx?type=4&where=" + System.Uri.EscapeDataString("sh_embedf/it's") + "&class1=" + System.Uri.EscapeDataString("wide list") + "&class3=" + System.Uri.EscapeDataString("a'b"));
            Assert.Contains("<table width=100% class=\"wide list\">", script);
            Assert.Contains("class=\"a&#39;b\"", script);
            // In the value, the folder part is HTML-encoded (&#39;) and the file name is
            // URL-encoded (%27), so no raw apostrophe appears.
            Assert.Contains("value=\"sh_embedf/it&#39;s/o%27x.txt\"", script);
            Assert.Contains(">o&#39;x.txt</a>", script);
            // No raw apostrophe from the input is left anywhere in the script.
            Assert.DoesNotContain("'b", script);
            Assert.DoesNotContain("o'x", script);
        }

        [Fact]
        public void HomeapplySnippetsFilterByUserAndLevel()
        {
            // Snippets of type '1' list files, '2' folders and '3' users, with T_user and T_level
            // as the filters. The sh_nobody ones name a user who owns nothing, and the level ones
            // split between 'Free' and 'VIP'.
            site.Sql("insert into transfer (T_name,T_type,T_count,T_len,T_order,T_filter,T_user,T_level,Skin_Main) values " +
                "('sh_byuser','1',50,30,'0','0','sh_embedb','','{$filename};'),('sh_nobody','1',50,30,'0','0','sh_nobody','','{$filename};'), " +
                "('sh_users','3',100,30,'0','0','','Free','{$username};'),('sh_vips','3',100,30,'0','0','','VIP','{$username};'), " +
                "('sh_dirsbyuser','2',50,30,'0','0','sh_embedb','','{$dirname};'),('sh_dirsnobody','2',50,30,'0','0','sh_nobody','','{$dirname};')");
            Browser a = site.NewUser("sh_embedb");
            PutFile("sh_embedb", "/mine.txt", "mine");
            Share(a, "/mine.txt", "2");

            Assert.Contains("mine.txt;", site.Browser().Get("homeapply.aspx?GetName=sh_byuser"));
            Assert.DoesNotContain("mine.txt", site.Browser().Get("homeapply.aspx?GetName=sh_nobody"));
            // The new user is listed under 'Free' but not under 'VIP'.
            Assert.Contains("sh_embedb;", site.Browser().Get("homeapply.aspx?GetName=sh_users"));
            Assert.DoesNotContain("sh_embedb", site.Browser().Get("homeapply.aspx?GetName=sh_vips"));
            // Adds a shared folder row straight into AllPath, so the folder snippets have a folder
            // to list.
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,LastTime,Share,Root) values ('sh_embedb','/','pubdir','','2024-01-01 00:00:00','2','1')");
            Assert.Contains("pubdir;", site.Browser().Get("homeapply.aspx?GetName=sh_dirsbyuser"));
            Assert.DoesNotContain("pubdir", site.Browser().Get("homeapply.aspx?GetName=sh_dirsnobody"));
        }

        [Fact]
        public void ShortLinkFromTheFileListLeadsToTheFile()
        {
            // A copyurl row with sht '1' defines a short-link template whose {fileurl} is filled
            // with the file's address.
            site.Sql("insert into copyurl (title, code, type, sht, mr) values ('sh_ShortLink', '[url]{fileurl}[/url]', '', '1', '')");
            Browser a = site.NewUser("sh_short");
            PutFile("sh_short", "/short.txt", "short body");
            a.Get("ContentPane.aspx?Path=/");
            // The file list's script opens shorturl.aspx with the file URL (its trailing '#'
            // removed) and the template, both URI-encoded.
            Assert.Contains("window.open('shorturl.aspx?txt=' + encodeURIComponent(u.replace(/#$/, '')) + '&url=' + encodeURIComponent(c)", a.Html);
            // Captures the file URL up to the '#' and the template from the std_playUrl call. The
            // quotes around them are written as \' because the call sits inside a script string.
            Match call = Regex.Match(a.Html, @"std_playUrl\(\\'([^']*short\.txt[^']*)#\\',\\'(\[url\]\{fileurl\}\[/url\])\\'\)");
            Assert.True(call.Success, a.Html);
            a.Get("shorturl.aspx?txt=" + System.Uri.EscapeDataString(call.Groups[1].Value) + "&url=" + System.Uri.EscapeDataString(call.Groups[2].Value));
            string shortUrl = Regex.Match(a.Html, @"\[url\](http://[^\[]*/\?\?\d+)\[/url\]").Groups[1].Value;
            Assert.StartsWith("http://127.0.0.1:" + site.Port + "/??", shortUrl);
            // Following the short URL returns the file's content.
            Assert.Equal("short body", a.Get(shortUrl));
        }
    }
}

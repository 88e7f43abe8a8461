/*
 * Drives the site's social pages end to end through Browser sessions against the shared Site
 * fixture. It covers space settings and passwords, the space file list and its downloads, the
 * guestbook, site messages and the mailbox, friends, sub-accounts, bulletins, abuse reports and
 * per-level limits. Each test registers its own users, whose names start with so_, so its lookups
 * by user name find only its own rows. Where a page would need extra steps, rows and files are
 * laid down directly with Site.Sql and the file system. Results are checked both in the returned
 * HTML and in the database.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// Joins the "site" collection, so xUnit gives every test the single Site started for it and
    /// runs the collection's tests one after another.
    /// </summary>
    [Collection("site")]
    public class SocialTests
    {
        readonly Site site;
        public SocialTests(Site site) { this.site = site; }

        /// <summary>
        /// Returns the first capture group of pattern in html and fails the test with the whole
        /// page as the message when there is no match; tests use it to pull ids and links out of
        /// pages.
        /// </summary>
        static string Find(string html, string pattern)
        {
            Match m = Regex.Match(html, pattern);
            Assert.True(m.Success, pattern + " not in " + html);
            return m.Groups[1].Value;
        }

        [Fact]
        public void SpaceIsSetUpAndItsPasswordStopsVisitorsUntilGiven()
        {
            Browser owner = site.NewUser("so_space");
            owner.Get("mysetup.aspx");
            // allowadd 1 lets friends be added without approval (2 asks for it, as a later test
            // shows) and allowly 1 keeps the guestbook open (0 closes it); l1 is a link's text and
            // l2 its address.
            owner.Post(new Dictionary<string, string> { { "spacetitle", "So Space" }, { "gg", "Space bulletin" }, { "spacepass", "open1" }, { "l1", "Home" }, { "l2", "http://example.com/home" }, { "allowadd", "1" }, { "allowly", "1" } }, "Button1");
            Assert.Contains("保存成功", owner.Html);

            Browser visitor = site.Browser();
            // The bare query after index.aspx names the space; with a password set, the page
            // points to openpass.aspx and withholds the bulletin.
            visitor.Get("index.aspx?so_space");
            Assert.Contains("openpass.aspx?dir=so_space", visitor.Html);
            Assert.Contains("该空间设有密码", visitor.Html);
            Assert.DoesNotContain("Space bulletin", visitor.Html);
            // Giving the password as the pass parameter opens the space at once.
            visitor.Get("myspace.aspx?username=so_space&pass=open1");
            Assert.Contains("<title>So Space</title>", visitor.Html);
            Assert.Contains("Space bulletin", visitor.Html);
            Assert.Contains("href='http://example.com/home'", visitor.Html);
            Assert.Contains("mypane.aspx?username=so_space", visitor.Html);

            // saving again with the password field hidden keeps the password
            owner.Get("mysetup.aspx");
            owner.Post(new Dictionary<string, string> { { "spacetitle", "So Space 2" }, { "gg", "Space bulletin" }, { "allowadd", "1" }, { "allowly", "1" } }, "Button1");
            // sqlite3 prints columns joined by "|", so this reads the new title together with the
            // password kept from the first save.
            Assert.Equal("So Space 2|open1", site.Sql("select spacetitle, spacepass from reg where uusername='so_space'"));
        }

        [Fact]
        public void BoundDomainOpensTheSpace()
        {
            Browser owner = site.NewUser("so_domain");
            // the site sees its authority with the port, as a bound domain on port 80 would be seen without it
            string domain = "so-domain.test:" + site.Port;
            owner.Get("mysetup.aspx");
            owner.Post(new Dictionary<string, string> { { "spacetitle", "Domain Space" }, { "domain", domain }, { "allowadd", "1" }, { "allowly", "1" } }, "Button1");
            Assert.Equal(domain, site.Sql("select domain from reg where uusername='so_domain'"));

            // A fresh HttpClient without cookies sets its own Host header, as a visitor arriving
            // by the bound name would; the space's title in the page shows which space the name
            // selected.
            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:" + site.Port + "/index.aspx");
            request.Headers.Host = "so-domain.test";
            string html = new HttpClient().SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("<title>Domain Space</title>", html);
        }

        [Fact]
        public void SpaceFileListShowsSharedFilesAndDownloadsThem()
        {
            site.NewUser("so_pane");
            // the files and their share flags are laid down directly: sharing is done by the sharing pages
            Directory.CreateDirectory(Path.Combine(site.Dir, "userfiles/so_pane/docs"));
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_pane/docs/notes.txt"), "shared notes");
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_pane/secret.txt"), "secret");
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_pane/docs/site.url"), "[InternetShortcut]\r\nURL=http://example.com/a\r\n");
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_pane/docs/local.url"), "[InternetShortcut]\r\nURL=file:///C:/docs/a.txt\r\n");
            // Share '2' marks the docs folder and its three files as shared, and '0' keeps
            // secret.txt private. Postion is the folder an entry sits in, and a folder row has
            // DirName set and FileName empty.
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,FileSize,FileExt,LastTime,Share) values " +
                "('so_pane','/','docs','',0,'','2024-01-01 00:00:00','2'),('so_pane','/docs/','','notes.txt',12,'txt','2024-01-01 00:00:00','2')," +
                "('so_pane','/docs/','','site.url',40,'url','2024-01-01 00:00:00','2'),('so_pane','/docs/','','local.url',40,'url','2024-01-01 00:00:00','2')," +
                "('so_pane','/','','secret.txt',6,'txt','2024-01-01 00:00:00','0')");

            Browser visitor = site.Browser();
            visitor.Get("mypane.aspx?username=so_pane");
            Assert.DoesNotContain("secret.txt", visitor.Html);
            // Follows the docs link taken from the listing instead of building the URL by hand.
            visitor.Get(Find(visitor.Html, "href='(mypane\\.aspx\\?Path=[^']*docs/)'"));
            // a link file opens its web address; one to a local file is downloaded
            Assert.Contains("<a href=\"http://example.com/a\" target=_blank>", visitor.Html);
            Assert.DoesNotContain("href=\"file:", visitor.Html);
            // The down=ok link returns the file's bytes as the body, and the download adds one to
            // the row's DownCount.
            string link = Find(visitor.Html, "href='(mypane\\.aspx\\?down=ok[^']*notes\\.txt)'");
            Assert.Equal("shared notes", visitor.Get(link));
            Assert.Equal("1", site.Sql("select DownCount from AllPath where UserName='so_pane' and FileName='notes.txt'"));
        }

        [Fact]
        public void SpaceDownloadsOnlySharedFilesAndAskedTheFolderPassword()
        {
            site.NewUser("so_only");
            Directory.CreateDirectory(Path.Combine(site.Dir, "userfiles/so_only/locked"));
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_only/secret.txt"), "secret");
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_only/locked/inner.txt"), "inner");
            // secret.txt is not shared, while the locked folder and its file are shared but carry
            // OpenPass 'pw'.
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,FileSize,FileExt,LastTime,Share,OpenPass) values " +
                "('so_only','/','','secret.txt',6,'txt','2024-01-01 00:00:00','0',''),('so_only','/','locked','',0,'','2024-01-01 00:00:00','2','pw')," +
                "('so_only','/locked/','','inner.txt',5,'txt','2024-01-01 00:00:00','2','pw')");

            Browser visitor = site.Browser();
            // A direct download is refused for an unshared file even though the file exists on
            // disk.
            Assert.Contains("不允许您查看其共享", visitor.Get("mypane.aspx?down=ok&filename=secret.txt&filepath=so_only%2fsecret.txt"));
            string inner = "mypane.aspx?down=ok&filename=inner.txt&filepath=so_only%2flocked%2finner.txt";
            // Shared but password-protected content is refused until the folder's password has
            // been given.
            Assert.Contains("不允许您查看其共享", visitor.Get(inner));
            // The password is accepted for this browser, which keeps its cookies, so the same
            // download URL now returns the file.
            visitor.Get("mypane.aspx?Path=so_only/locked/&pass=pw");
            Assert.Equal("inner", visitor.Get(inner));
        }

        [Fact]
        public void SpaceFileListSortsLinksAndSearchesInThumbnails()
        {
            site.NewUser("so_sort");
            Directory.CreateDirectory(Path.Combine(site.Dir, "userfiles/so_sort"));
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_sort/a.txt"), "small");
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_sort/b.txt"), new string('b', 2000));
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_sort/site.url"), "[InternetShortcut]\r\nURL=http://example.com/a?b=1&c=\"d\"\r\nIconIndex=0\r\n");
            // The doubled quote is how SQL writes a single quote, so this row is named o'x.txt,
            // like the file written next.
            site.Sql("insert into AllPath (UserName,Postion,DirName,FileName,FileSize,FileExt,LastTime,Share) values " +
                "('so_sort','/','','a.txt',5,'txt','2024-01-01 00:00:00','2'),('so_sort','/','','b.txt',2000,'txt','2024-01-01 00:00:00','2')," +
                "('so_sort','/','','site.url',60,'url','2024-01-01 00:00:00','2'),('so_sort','/','','o''x.txt',1,'txt','2024-01-01 00:00:00','2')");
            File.WriteAllText(Path.Combine(site.Dir, "userfiles/so_sort/o'x.txt"), "x");

            Browser visitor = site.Browser();
            visitor.Get("mypane.aspx?username=so_sort");
            // the link file opens its address, its text kept inside the attribute
            Assert.Contains("href=\"http://example.com/a?b=1&amp;c=&quot;d&quot;\" target=_blank>site.url</a>", visitor.Html);
            // a quote in a file name stays inside the link's attribute and text
            Assert.Contains("filename=o%27x.txt&", visitor.Html);
            Assert.Contains(">o&#39;x.txt</a>", visitor.Html);
            Assert.DoesNotContain("o'x", visitor.Html);
            // In the first listing a.txt (5 bytes) comes before b.txt (2000 bytes).
            Assert.True(visitor.Html.IndexOf("a.txt") < visitor.Html.IndexOf("b.txt"));
            // largest first
            visitor.Post(new Dictionary<string, string> { { "__EVENTTARGET", "sort2" }, { "sort1", "size" }, { "sort2", "DESC" } });
            // Setting __EVENTTARGET to sort2 mimics the drop-down's postback with size and DESC
            // chosen, which moves the 2000-byte b.txt ahead of a.txt.
            Assert.True(visitor.Html.IndexOf("b.txt") < visitor.Html.IndexOf("a.txt"), visitor.Html);

            // a search in the thumbnail view finds text files too
            visitor.Post(new Dictionary<string, string> { { "__EVENTTARGET", "imglist" } });
            // The imglist postback switches the list to thumbnails first, and the search page is
            // then opened from the space with action=mypane.
            visitor.Get("searchfile.aspx?path=so_sort/&action=mypane");
            // An empty name matches every file; the result page names the space's owner in a
            // script that sets hiduser.
            visitor.Post(new Dictionary<string, string> { { "txtname", "" } });
            Assert.Contains("hiduser.value='so_sort'", visitor.Html);

            // a name ending in a backslash stays inside the script's string
            visitor.Get("mypane.aspx?username=" + System.Uri.EscapeDataString("so_sort\\"));
            // In the page this reads 'so_sort\\': the backslash is doubled so it cannot escape the
            // closing quote.
            Assert.Contains("hiduser.value='so_sort\\\\'", visitor.Html);
            // and a name with markup is shown as text
            visitor.Get("mypane.aspx?username=" + System.Uri.EscapeDataString("so_sort<i>"));
            // The angle brackets come back as entities, and the raw tag appears nowhere in the
            // page.
            Assert.Contains(">so_sort&lt;i&gt;</a>", visitor.Html);
            Assert.DoesNotContain("so_sort<i>", visitor.Html);
        }

        [Fact]
        public void SpaceDownloadOfAFileKeptOnAnotherTeamHostGoesThere()
        {
            site.NewUser("so_far");
            // Moves the user onto a team whose TeamURL is another host; sqlite3 runs all three
            // semicolon-separated statements in one call.
            site.Sql("insert into team (Team,TeamURL) values ('so_farteam','far.example'); update reg set team='so_farteam' where uusername='so_far'; " +
                "insert into AllPath (UserName,Postion,DirName,FileName,FileSize,FileExt,LastTime,Share) values ('so_far','/','','a.txt',1,'txt','2024-01-01 00:00:00','2')");
            // Redirects are not followed, so the test can read the 302 and its Location: the same
            // download query on the team host, with %2f written as a slash.
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            HttpResponseMessage r = client.GetAsync("http://127.0.0.1:" + site.Port + "/mypane.aspx?down=ok&filename=a.txt&filepath=so_far%2fa.txt").Result;
            Assert.Equal(System.Net.HttpStatusCode.Found, r.StatusCode);
            Assert.StartsWith("http://far.example/mypane.aspx?down=ok&filename=a.txt&filepath=so_far/a.txt", r.Headers.Location.ToString());
        }

        [Fact]
        public void GuestbookMessageIsLeftReadAnsweredAndDeleted()
        {
            Browser owner = site.NewUser("so_ly");
            Browser guest = site.NewUser("so_lyguest");
            Assert.Contains("ly_input.aspx?username=", guest.Get("myspace.aspx?username=so_ly"));
            guest.Get("ly_input.aspx?username=so_ly");
            // Instead of a message, the reply to the post is a script that reloads the guestbook
            // in the opener window.
            guest.Post(new Dictionary<string, string> { { "ly_user", "so_lyguest" }, { "ly_content", "Nice space" } }, "Submit1");
            Assert.Contains("opener.ly.location.reload", guest.Html);

            owner.Get("user_ly.aspx");
            Assert.Contains("Nice space", owner.Html);
            // The id comes from the reply link in the owner's list of guestbook messages.
            string id = Find(owner.Html, "ly_reply\\.aspx\\?id=(\\d+)");
            owner.Get("ly_reply.aspx?id=" + id);
            owner.Post(new Dictionary<string, string> { { "ly_content", "Thanks for coming" } }, "Submit1");

            guest.Get("myly.aspx?username=so_ly");
            Assert.Contains("Nice space", guest.Html);
            Assert.Contains("Thanks for coming", guest.Html);

            // Opening user_ly.aspx with a message id deletes that message, leaving the owner no
            // rows.
            owner.Get("user_ly.aspx?id=" + id);
            Assert.Equal("0", site.Sql("select count(*) from ly where username='so_ly'"));
        }

        [Fact]
        public void OnlyTheGuestbookOwnerAnswersAMessage()
        {
            site.NewUser("so_lyr");
            // The message is inserted directly with an empty reply, so only the check on who may
            // answer is tested.
            site.Sql("insert into ly (username, ly_user, ly_content, ly_reply) values ('so_lyr', 'guest', 'Hello', '')");
            string id = site.Sql("select id from ly where username='so_lyr'");
            // Both another logged-in member and a visitor who is not logged in post an answer, and
            // neither may change ly_reply.
            foreach (Browser other in new[] { site.NewUser("so_lyrx"), site.Browser() })
            {
                other.Get("ly_reply.aspx?id=" + id);
                other.Post(new Dictionary<string, string> { { "ly_content", "Not mine to answer" } }, "Submit1");
            }
            Assert.Equal("", site.Sql("select ly_reply from ly where id=" + id));
        }

        [Fact]
        public void SiteMessagesAreSentReadAndAnswered()
        {
            Browser a = site.NewUser("so_msga");
            Browser b = site.NewUser("so_msgb");
            a.Get("sms_input.aspx?username=so_msgb");
            // Opening the form with a username fills in the recipient field.
            Assert.Contains("value=\"so_msgb\"", a.Html);
            // Submit2 sends the message; Submit3 saves it as a draft instead (see the mailbox
            // test).
            a.Post(new Dictionary<string, string> { { "To_User", "so_msgb" }, { "Title", "Hello B" }, { "Content", "First message" } }, "Submit2");
            Assert.Contains("短消息发送成功", a.Html);

            b.Get("user_sms.aspx");
            // Tying the id to the title in the pattern keeps other messages on the page from being
            // picked.
            string id = Find(b.Html, "sms_show\\.aspx\\?id=(\\d+)'>Hello B");
            b.Get("sms_show.aspx?id=" + id);
            Assert.Contains("First message", b.Html);
            // Opening the message stores the time it was read in InceptTime.
            Assert.NotEqual("", site.Sql("select InceptTime from message where id=" + id));
            b.Post(new Dictionary<string, string> { { "txt", "RE:Hello B" }, { "reply", "Got it" } }, "Submit2");
            Assert.Contains("回复成功", b.Html);

            // type=1 is a's inbox, which now holds the reply; the type=3 list shows the message a
            // sent.
            Assert.Contains("RE:Hello B", a.Get("user_sms.aspx?type=1"));
            Assert.Contains("Hello B", a.Get("user_sms.aspx?type=3"));
        }

        [Fact]
        public void MessageLinksAreShownAsLinks()
        {
            Browser a = site.NewUser("so_msgurl");
            site.NewUser("so_msgurlb");
            a.Get("sms_input.aspx");
            // Sent to the sender's own name, so the sender's inbox holds it; the [url] tag becomes
            // a link that opens in a new window.
            a.Post(new Dictionary<string, string> { { "To_User", "so_msgurl" }, { "Title", "Link" }, { "Content", "See [url]http://example.com/page[/url]" } }, "Submit2");
            string id = Find(a.Get("user_sms.aspx"), "sms_show\\.aspx\\?id=(\\d+)'>Link");
            Assert.Contains("<a href=\"http://example.com/page\" target=\"_blank\">http://example.com/page</a>", a.Get("sms_show.aspx?id=" + id));
            // an address of another kind than http, https, ftp, mailto or a path on this site stays text
            a.Get("sms_input.aspx");
            a.Post(new Dictionary<string, string> { { "To_User", "so_msgurl" }, { "Title", "Local" }, { "Content", "See [url]file:///C:/a.txt[/url]" } }, "Submit2");
            id = Find(a.Get("user_sms.aspx"), "sms_show\\.aspx\\?id=(\\d+)'>Local");
            // A file: address is left as the raw tag text.
            Assert.Contains("[url]file:///C:/a.txt[/url]", a.Get("sms_show.aspx?id=" + id));
        }

        [Fact]
        public void MailboxKeepsDraftsMovesToTrashAndShowsSystemMessagesWithoutReply()
        {
            Browser a = site.NewUser("so_box");
            site.NewUser("so_boxto");
            a.Get("sms_input.aspx");
            // Submit3 keeps the message as a draft, listed under type=2.
            a.Post(new Dictionary<string, string> { { "To_User", "so_boxto" }, { "Title", "Draft note" }, { "Content", "Later" } }, "Submit3");
            string draft = Find(a.Get("user_sms.aspx?type=2"), "sms_show\\.aspx\\?id=(\\d+)'>Draft note");
            a.Get("sms_show.aspx?id=" + draft);
            // Opening a draft through sms_show.aspx lands on sms_input.aspx with its id and the
            // fields filled in, so it can be finished.
            Assert.Contains("sms_input.aspx?id=" + draft, a.Url);
            Assert.Contains("value=\"Draft note\"", a.Html);

            // another member can neither open nor save over the draft
            Browser x = site.NewUser("so_boxx");
            Assert.Contains("您不能查看此短消息", x.Get("sms_input.aspx?id=" + draft));
            Assert.DoesNotContain("Draft note", x.Html);
            x.Get("sms_input.aspx");
            // Rewrites the form's action to add ?id= and the draft's id, posting as if from that
            // draft's edit page; the row must still hold the first owner's sender, recipient and
            // title.
            x.Html = Regex.Replace(x.Html, "(<form[^>]*action=\"[^\"]*sms_input\\.aspx)", "$1?id=" + draft);
            x.Post(new Dictionary<string, string> { { "To_User", "so_boxx" }, { "Title", "Taken" }, { "Content", "Taken" } }, "Submit3");
            Assert.Equal("so_box|so_boxto|Draft note", site.Sql("select From_User, To_User, Title from message where id=" + draft));

            // A message from the sender name shown here has no reply button (Submit2) in its view.
            site.Sql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('系统消息','so_box','Maintenance','Tonight','2024-01-01 00:00:00','1')");
            string id = Find(a.Get("user_sms.aspx"), "sms_show\\.aspx\\?id=(\\d+)'>Maintenance");
            a.Get("sms_show.aspx?id=" + id);
            Assert.Contains("Tonight", a.Html);
            Assert.DoesNotContain("name=\"Submit2\"", a.Html);

            a.Get("user_sms.aspx");
            // HdnSelectedValues carries the chosen ids, each after a comma. Submit1 in the inbox
            // moves them to trash (Type 4), and the same post from the type=4 list deletes them.
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", "," + id } }, "Submit1");
            Assert.Equal("4", site.Sql("select Type from message where id=" + id));
            a.Get("user_sms.aspx?type=4");
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", "," + id } }, "Submit1");
            Assert.Equal("0", site.Sql("select count(*) from message where id=" + id));
        }

        [Fact]
        public void UserIsFoundAndAddedAsFriend()
        {
            Browser a = site.NewUser("so_fra");
            Browser b = site.NewUser("so_frb");
            a.Get("search_user.aspx");
            // With mo ticked, the key so_fr lists both users; the search for so_frb that follows
            // does not list so_fra.
            a.Post(new Dictionary<string, string> { { "key", "so_fr" }, { "mo", "on" } }, "Submit2");
            Assert.Contains("userinfo.aspx?username=so_frb", a.Html);
            Assert.Contains("userinfo.aspx?username=so_fra", a.Html);
            a.Post(new Dictionary<string, string> { { "key", "so_frb" } }, "Submit2");
            Assert.DoesNotContain("userinfo.aspx?username=so_fra", a.Html);

            a.Get("userinfo.aspx?username=so_frb");
            // Button1 on a profile adds the friend at once while the space allows it, and the
            // added user gets a site message saying so.
            a.Post(new Dictionary<string, string>(), "Button1");
            Assert.Contains("添加好友成功", a.Html);
            Assert.Contains("so_fra已将您加为好友", b.Get("user_sms.aspx"));
            Assert.Contains("so_fra", b.Get("myfriendadd.aspx"));

            a.Get("myfriend.aspx");
            Assert.Contains("userinfo.aspx?username=so_frb", a.Html);
            // The grid's delete link is a __doPostBack call; its target is read from the page,
            // allowing for the quote written as &#39;, and posted back as __EVENTTARGET.
            a.Post(new Dictionary<string, string> { { "__EVENTTARGET", Find(a.Html, "__doPostBack\\((?:'|&#39;)(DataGrid[^'&]*)") } });
            Assert.Equal("0", site.Sql("select count(*) from friend where UserName='so_fra'"));
        }

        [Fact]
        public void FriendRequestNeedsApprovalWhenTheSpaceAsksForIt()
        {
            Browser a = site.NewUser("so_reqa");
            Browser b = site.NewUser("so_reqb");
            b.Get("mysetup.aspx");
            // allowadd 2 makes additions wait for the space owner's approval.
            b.Post(new Dictionary<string, string> { { "spacetitle", "B" }, { "allowadd", "2" }, { "allowly", "1" } }, "Button1");

            a.Get("userinfo.aspx?username=so_reqb");
            a.Post(new Dictionary<string, string>(), "Button1");
            // Here Button1 leads to a request form, and Button2 sends the request with its text;
            // no friend row exists yet.
            a.Post(new Dictionary<string, string> { { "msg", "Let me in" } }, "Button2");
            Assert.Contains("好友请求已发送", a.Html);
            Assert.Equal("0", site.Sql("select count(*) from friend where UserName='so_reqa'"));

            string id = Find(b.Get("user_sms.aspx"), "sms_show\\.aspx\\?id=(\\d+)'>so_reqa");
            b.Get("sms_show.aspx?id=" + id);
            Assert.Contains("Let me in", b.Html);
            // The request message carries an approval link with a number in friend and add=1;
            // opening it as b creates the friendship under a's name.
            b.Get(Find(b.Html, "href=(userinfo\\.aspx\\?friend=\\d+&add=1)"));
            Assert.Equal("so_reqb", site.Sql("select FriendName from friend where UserName='so_reqa'"));
        }

        [Fact]
        public void SubAccountLogsInAndIsRefusedARightItLacks()
        {
            Browser owner = site.NewUser("so_sub");
            owner.Get("mylogindetail.aspx");
            // limit13 is the only right ticked; with it the sub-account reaches user_ly.aspx but
            // not the message pages.
            owner.Post(new Dictionary<string, string> { { "password", "sub123" }, { "limit13", "on" } }, "Button1");
            Assert.Contains("子帐号添加成功", owner.Html);
            // The owner's list of sub-accounts shows their passwords.
            Assert.Contains("sub123", owner.Get("mylogin.aspx"));

            Browser sub = site.Browser();
            // A sub-account logs in with the owner's user name and its own password.
            Assert.True(sub.Login("so_sub", "sub123"), sub.Html);
            Assert.Contains("留言管理", sub.Get("user_ly.aspx"));
            Assert.Contains("您没有使用短消息的权限", sub.Get("user_sms.aspx"));
            Assert.Contains("子帐号不能管理子帐号", sub.Get("mylogin.aspx"));
            // the owner's own password keeps every right
            Assert.DoesNotContain("您没有使用短消息的权限", owner.Get("user_sms.aspx"));
        }

        [Fact]
        public void SubAccountPageShowsOnlyMyOwnAndNotToASubAccount()
        {
            Browser owner = site.NewUser("so_subd");
            owner.Get("mylogindetail.aspx");
            owner.Post(new Dictionary<string, string> { { "password", "subd123" }, { "limit13", "on" } }, "Button1");
            string id = site.Sql("select id from login where username='so_subd'");
            Browser other = site.NewUser("so_subdx");
            // Another member asking for this sub-account by its id must not get its password; the
            // owner gets it in the form.
            Assert.DoesNotContain("subd123", other.Get("mylogindetail.aspx?id=" + id));
            Assert.Contains("value=\"subd123\"", owner.Get("mylogindetail.aspx?id=" + id));

            Browser sub = site.Browser();
            Assert.True(sub.Login("so_subd", "subd123"), sub.Html);
            Assert.Contains("子帐号不能管理子帐号", sub.Get("mylogindetail.aspx?id=" + id));
            Assert.DoesNotContain("subd123", sub.Html);
        }

        [Fact]
        public void SubAccountPostingAPageItHasNoRightForIsRefused()
        {
            Browser owner = site.NewUser("so_subp");
            owner.Get("mylogindetail.aspx");
            owner.Post(new Dictionary<string, string> { { "password", "subp123" }, { "limit13", "on" } }, "Button1");
            site.Sql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('so_subd','so_subp','Keep','Keep me','2024-01-01 00:00:00','1')");
            string id = site.Sql("select id from message where To_User='so_subp'");

            Browser sub = site.Browser();
            Assert.True(sub.Login("so_subp", "subp123"), sub.Html);
            Assert.Contains("您没有使用短消息的权限", sub.Get("user_sms.aspx"));
            sub.Html = ""; // the form posted straight to the page
            sub.Url = "http://127.0.0.1:" + site.Port + "/user_sms.aspx";
            // Submit1 with an id is the inbox's move-to-trash post; Type must stay '1' because the
            // page refuses this sub-account even on a post.
            sub.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "HdnSelectedValues", "," + id } }, "Submit1");
            Assert.Equal("1", site.Sql("select Type from message where id=" + id));
        }

        [Fact]
        public void SeededBulletinIsRead()
        {
            Browser b = site.NewUser("so_gg");
            // Takes the bulletin link from right.aspx and checks the page against row 1 of gg
            // instead of fixed text.
            string link = Find(b.Get("right.aspx"), "(gg_show\\.aspx\\?id=\\d+)");
            b.Get(link);
            Assert.Contains(site.Sql("select title from gg where id=1"), b.Html);
            Assert.Contains(site.Sql("select content from gg where id=1"), b.Html);
        }

        [Fact]
        public void AbuseReportIsStored()
        {
            Browser b = site.Browser();
            b.Get("jb.aspx");
            b.Post(new Dictionary<string, string> { { "mail", "so_jb@example.com" }, { "url", "http://example.com/bad" }, { "type", "侵权" }, { "memo", "Copied work" } }, "Button1");
            Assert.Contains("举报成功", b.Html);
            // The report's row keeps url, type and memo exactly as posted.
            Assert.Equal("http://example.com/bad|侵权|Copied work", site.Sql("select url, type, memo from jb where mail='so_jb@example.com'"));
        }

        [Fact]
        public void LevelCountsLimitFriendsGuestbookAndMessages()
        {
            // A level with FriendCount and LyCount of 1 and all fourteen right columns set to '1'.
            site.Sql("insert into Level (level, FriendCount, LyCount, limit1, limit2, limit3, limit4, limit5, limit6, limit7, limit8, limit9, limit10, limit11, limit12, limit13, limit14) " +
                "values ('so_lim', 1, 1, '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1')");
            Browser a = site.NewUser("so_lima");
            Browser b = site.NewUser("so_limb");
            site.NewUser("so_limc");
            // Only so_lima is moved to this level, so the limits bind what so_lima can hold,
            // whoever is adding to it.
            site.Sql("update reg set level='so_lim' where uusername='so_lima'");

            a.Get("userinfo.aspx?username=so_limb");
            a.Post(new Dictionary<string, string>(), "Button1");
            Assert.Contains("添加好友成功", a.Html);
            a.Get("userinfo.aspx?username=so_limc");
            a.Post(new Dictionary<string, string>(), "Button1");
            // A second friend is refused once FriendCount 1 is reached.
            Assert.Contains("您的好友数已达上限", a.Html);

            b.Get("ly_input.aspx?username=so_lima");
            b.Post(new Dictionary<string, string> { { "ly_user", "so_limb" }, { "ly_content", "One" } }, "Submit1");
            // After one message, opening the guestbook form already reports that the owner's limit
            // is reached.
            Assert.Contains("该用户的留言数已达上限", b.Get("ly_input.aspx?username=so_lima"));

            // The second of two messages to so_lima is refused, leaving one Type '1' row.
            for (int i = 0; i < 2; i++)
            {
                b.Get("sms_input.aspx");
                b.Post(new Dictionary<string, string> { { "To_User", "so_lima" }, { "Title", "Note " + i }, { "Content", "Hi" } }, "Submit2");
            }
            Assert.Contains("so_lima的短消息数已达上限", b.Html);
            Assert.Equal("1", site.Sql("select count(*) from message where To_User='so_lima' and Type='1'"));
        }

        [Fact]
        public void GuestbookClosedAfterThePageWasOpenedRefusesThePost()
        {
            Browser owner = site.NewUser("so_late");
            Browser guest = site.NewUser("so_latex");
            // The form is opened before the owner closes the guestbook, so the refusal shows the
            // setting is checked again when the post arrives.
            guest.Get("ly_input.aspx?username=so_late");
            owner.Get("mysetup.aspx");
            owner.Post(new Dictionary<string, string> { { "spacetitle", "Late" }, { "allowadd", "1" }, { "allowly", "0" } }, "Button1");
            guest.Post(new Dictionary<string, string> { { "ly_user", "so_latex" }, { "ly_content", "Too late" } }, "Submit1");
            Assert.Contains("该用户已关闭留言功能", guest.Html);
            Assert.Equal("0", site.Sql("select count(*) from ly where username='so_late'"));
        }

        [Fact]
        public void ClosedGuestbookAndOthersMessagesAreRefused()
        {
            Browser owner = site.NewUser("so_shut");
            Browser other = site.NewUser("so_shutx");
            owner.Get("mysetup.aspx");
            owner.Post(new Dictionary<string, string> { { "spacetitle", "Closed" }, { "allowadd", "1" }, { "allowly", "0" } }, "Button1");
            Assert.Contains("该用户已关闭留言功能", other.Get("ly_input.aspx?username=so_shut"));
            // The owner can still reach the form of a closed guestbook.
            Assert.Contains("ly_content", owner.Get("ly_input.aspx?username=so_shut"));

            site.Sql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('so_shutx','so_shut','Private','For owner only','2024-01-01 00:00:00','1')");
            string id = site.Sql("select id from message where Title='Private' and To_User='so_shut'");
            // The sender posts a delete for the recipient's message from its own trash list, then
            // tries to open it; both are refused and the row remains.
            other.Get("user_sms.aspx?type=4");
            other.Post(new Dictionary<string, string> { { "HdnSelectedValues", "," + id } }, "Submit1");
            Assert.Contains("您不能查看此短消息", other.Get("sms_show.aspx?id=" + id));
            Assert.DoesNotContain("For owner only", other.Html);
            Assert.Equal("1", site.Sql("select count(*) from message where id=" + id));
        }
    }
}

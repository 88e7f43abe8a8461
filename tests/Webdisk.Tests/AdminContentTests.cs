/*
 * Tests that an administrator can add, edit and delete site content through the admin pages:
 * categories, bulletins, abuse reports, guestbook and site messages, link formats, short links,
 * embed snippets, menu entries, skins and templates. Each test checks the effect in the database
 * through site.Sql and, where it applies, on a user's pages. Row commands in admin grids are
 * posted back by Click, which finds the __doPostBack target in the matching table row. Some tests
 * put seeded rows or files back afterwards, because other tests in the same site collection depend
 * on them.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Webdisk.Tests
{
    [Collection("site")]
    public class AdminContentTests
    {
        readonly Site site;
        public AdminContentTests(Site site) { this.site = site; }

        Browser Admin() { return AdminMemberTests.Admin(site); }

        /// <summary>Posts a grid's row command back: the link labelled label in the table row that shows rowText.</summary>
        static string Click(Browser b, string rowText, string label)
        {
            // Singleline lets . cross line breaks, and the lazy .*? matches each row separately.
            // The first row that contains rowText and has a link with that label is posted.
            foreach (Match row in Regex.Matches(b.Html, "<tr>.*?</tr>", RegexOptions.Singleline))
            {
                if (!row.Value.Contains(rowText)) continue;
                // The __doPostBack arguments appear HTML-encoded as &#39; inside the href. Group 1
                // is the control id that is posted as __EVENTTARGET.
                Match link = Regex.Match(row.Value, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + label + "<");
                if (link.Success) return b.Post(new Dictionary<string, string> { { "__EVENTTARGET", link.Groups[1].Value } });
            }
            throw new Xunit.Sdk.XunitException("no " + label + " in the row of " + rowText);
        }

        static string Field(string html, string tagPattern)
        {
            // When nothing matches, Groups[1].Value is empty, so callers get "" rather than an
            // exception.
            return Regex.Match(html, tagPattern).Groups[1].Value;
        }

        [Fact]
        public void CategoryAddedByAdminIsOfferedWhenSharing()
        {
            Browser a = Admin();
            a.Get("admin/admin_kind1.aspx");
            // An empty category name with an order given must be refused with an alert.
            a.Post(new Dictionary<string, string> { { "kind1", "" }, { "korder1", "1" } }, "btnlock");
            Assert.Contains("alert('分类名称和排序不能为空')", a.Html);
            a.Get("admin/admin_kind1.aspx");
            a.Post(new Dictionary<string, string> { { "kind1", "ac_Music" }, { "korder1", "5" } }, "btnlock");
            // root=0 marks a top-level category. Its id becomes the parent (root1) of ac_Jazz
            // below.
            string id = site.Sql("select id from kind where kind='ac_Music' and root=0");
            Assert.Contains(">ac_Music<", a.Html);
            a.Get("admin/admin_kind2.aspx");
            a.Post(new Dictionary<string, string> { { "root1", id }, { "kind1", "ac_Jazz" }, { "korder1", "1" } }, "btnlock");
            Assert.Equal(id, site.Sql("select root from kind where kind='ac_Jazz'"));

            Browser u = site.NewUser("ac_kind");
            u.Get("newdir.aspx?path=/");
            // The cmd value lists the action, the new folder name and the parent path, separated
            // by '|'.
            u.Post(new Dictionary<string, string> { { "dirname", "music" }, { "cmd", "newFolder|music|/" } });
            u.Get("ContentPane.aspx?Path=/");
            // HdnSelectedValues is a comma-led list of the selected paths. share.x and share.y
            // submit the share image button.
            u.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/music/" }, { "share.x", "1" }, { "share.y", "1" } });
            // Each RadioButtonList1 postback fills the next list: first the top categories, then
            // the sub-categories of kind1. Button3 saves the folder with kind2.
            u.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" } });
            Assert.Contains("<option value=\"" + id + "\">ac_Music</option>", u.Html);
            u.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "kind1", id } });
            Assert.Contains(">ac_Jazz</option>", u.Html);
            string jazz = site.Sql("select id from kind where kind='ac_Jazz'");
            u.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "kind1", id }, { "kind2", jazz } }, "Button3");
            Assert.Equal(jazz, site.Sql("select kind from allpath where username='ac_kind' and dirname='music'"));

            // deleting the top category takes its sub-categories with it and puts their folders back to no category
            a.Get("admin/admin_kind1.aspx");
            Click(a, "ac_Music", "删除");
            Assert.Equal("", site.Sql("select id from kind where kind in ('ac_Music', 'ac_Jazz')"));
            Assert.Equal("0", site.Sql("select kind from allpath where username='ac_kind' and dirname='music'"));
        }

        [Fact]
        public void BulletinAddedByAdminIsListedShownAndDeleted()
        {
            Browser a = Admin();
            a.Get("admin/admin_gg_add.aspx");
            // The level check box name carries an index that the page decides, so it is looked up
            // by its Free value.
            string free = Field(a.Html, "name=\"(level\\$\\d+)\" value=\"Free\"");
            a.Post(new Dictionary<string, string> { { "title", "ac_Notice" }, { "content", "ac notice body" }, { free, "Free" } }, "Submit1");
            Assert.Contains("window.location='admin_gg.aspx'", a.Html);
            string id = site.Sql("select id from gg where title='ac_Notice'");

            Browser u = site.NewUser("ac_gg");
            // A fresh user has level Free, and the bulletin was posted for Free, so right.aspx
            // must link to it.
            Assert.Contains("gg_show.aspx?id=" + id + "'", u.Get("right.aspx"));
            Assert.Contains("ac notice body", u.Get("gg_show.aspx?id=" + id));

            a.Get("admin/admin_gg.aspx");
            Click(a, "ac_Notice", "删除");
            Assert.DoesNotContain("ac_Notice", a.Html);
            Assert.DoesNotContain("gg_show.aspx?id=" + id + "'", u.Get("right.aspx"));
        }

        [Fact]
        public void AbuseReportIsListedAndDeleted()
        {
            // The report row is inserted straight into jb, and the admin page is expected to list
            // it.
            site.Sql("insert into jb (mail, url, type, memo) values ('ac_jb@example.com', 'http://example.com/ac_bad', '其他', 'ac report')");
            Browser a = Admin();
            a.Get("admin/admin_jb.aspx");
            Assert.Contains("http://example.com/ac_bad", a.Html);
            Click(a, "ac_bad", "删除");
            Assert.DoesNotContain("ac_bad", a.Html);
            Assert.Equal("0", site.Sql("select count(*) from jb where mail='ac_jb@example.com'"));
        }

        [Fact]
        public void GuestbookMessagesAreSearchedByUserAndDeleted()
        {
            site.NewUser("ac_ly");
            site.NewUser("ac_ly2");
            // Two visitors leave one message each, on different users' guestbooks. This lets the
            // search show that it filters by user.
            foreach (string[] m in new[] { new[] { "ac_ly", "ac first note" }, new[] { "ac_ly2", "ac other note" } })
            {
                Browser g = site.Browser();
                g.Get("ly_input.aspx?username=" + m[0]);
                g.Post(new Dictionary<string, string> { { "ly_user", "visitor" }, { "ly_content", m[1] } }, "Submit1");
            }
            Browser a = Admin();
            a.Get("admin/admin_ly.aspx");
            a.Post(new Dictionary<string, string> { { "username", "ac_ly" } }, "Button1");
            Assert.Contains("ac first note", a.Html);
            Assert.DoesNotContain("ac other note", a.Html);
            // The delete link of the one listed message gives the id used to call the delete
            // address directly.
            string id = Field(a.Html, "admin_ly\\.aspx\\?id=(\\d+)'>删除");
            // a visitor without an administrator's session is sent to the login and deletes nothing
            Browser v = site.Browser();
            v.Get("admin/admin_ly.aspx?id=" + id);
            Assert.EndsWith("/admin/index.aspx", v.Url);
            Assert.Equal("1", site.Sql("select count(*) from ly where username='ac_ly'"));
            // Only the admin's request deletes. The other user's message must stay.
            a.Get("admin/admin_ly.aspx?id=" + id);
            Assert.Equal("0", site.Sql("select count(*) from ly where username='ac_ly'"));
            Assert.Equal("1", site.Sql("select count(*) from ly where username='ac_ly2'"));
        }

        [Fact]
        public void OneUsersSiteMessagesArePurged()
        {
            site.NewUser("ac_sms2");
            // ac_sms1 and ac_sms3 each send ac_sms2 a message through sms_input.aspx.
            foreach (string from in new[] { "ac_sms1", "ac_sms3" })
            {
                Browser s = site.NewUser(from);
                s.Get("sms_input.aspx");
                s.Post(new Dictionary<string, string> { { "To_User", "ac_sms2" }, { "Title", "title from " + from }, { "Content", "hello" } }, "Submit2");
            }
            Browser a = Admin();
            a.Get("admin/admin_sms.aspx");
            // This purges ac_sms1's messages with only the type2 box ticked.
            a.Post(new Dictionary<string, string> { { "username", "ac_sms1" }, { "type2", "on" } }, "Submit1");
            Assert.Contains("alert('删除成功')", a.Html);
            // the unread inbox copy goes, the sent copy (type 3) stays
            Assert.Equal("3", site.Sql("select group_concat(type) from message where From_User='ac_sms1' or To_User='ac_sms1'"));
            Browser r = site.Browser();
            // NewUser without a password gives secret1, which this login relies on.
            Assert.True(r.Login("ac_sms2", "secret1"));
            string inbox = r.Get("user_sms.aspx");
            Assert.Contains("title from ac_sms3", inbox);
            Assert.DoesNotContain("title from ac_sms1", inbox);
        }

        [Fact]
        public void LinkFormatAddedAsDefaultIsOfferedByTheFileList()
        {
            Browser u = site.NewUser("ac_link");
            // The file is written straight into the user's folder on disk, so the list shows it
            // without an upload.
            File.WriteAllText(site.Dir + "/userfiles/ac_link/song.mp3", "x");
            Browser a = Admin();
            a.Get("admin/admin_copyurl_add.aspx");
            // {fileurl} is filled in per file. type limits the format to mp3 files, and mr makes
            // it a default that the file list offers.
            a.Post(new Dictionary<string, string> { { "title", "ac_Player" }, { "code", "<embed src=\"{fileurl}\">" }, { "type", "mp3" }, { "mr", "on" } }, "Submit1");
            Assert.Contains("window.location='admin_copyurl.aspx'", a.Html);

            u.Get("ContentPane.aspx?Path=/");
            Assert.Contains("\">ac_Player</a>", u.Html);
            Assert.Contains("<a href='#' onclick=\"javascript:std_playUrl('<embed src=\"http://127.0.0.1:" + site.Port + "/ContentPane.aspx?down=ok&filename=song.mp3", u.Html);

            // the seeded format becomes the default again, and the new one goes
            a.Get("admin/admin_copyurl_add.aspx?id=1");
            // This saves the seeded format with id 1 as the default again. The next assertion
            // expects exactly one default row, id 1.
            a.Post(new Dictionary<string, string> { { "title", "下载地址" }, { "code", "{fileurl}" }, { "type", "" }, { "mr", "on" } }, "Submit1");
            a.Get("admin/admin_copyurl.aspx");
            Click(a, "ac_Player", "删除");
            Assert.Equal("1", site.Sql("select group_concat(id) from copyurl where mr='1'"));
            Assert.DoesNotContain("ac_Player", u.Get("ContentPane.aspx?Path=/"));
        }

        [Fact]
        public void ShortLinkDeletedNoLongerLeadsToItsAddress()
        {
            Browser u = site.NewUser("ac_short");
            // url is the text {fileurl} percent-encoded. The short link is then read back from the
            // page as /??id.
            u.Get("shorturl.aspx?txt=" + System.Uri.EscapeDataString("http://example.com/ac_long") + "&url=%7Bfileurl%7D");
            string id = Field(u.Html, "/\\?\\?(\\d+)\"");
            Assert.Equal("http://example.com/ac_long", site.Sql("select url from shorturl where id=" + id));
            Browser a = Admin();
            a.Get("admin/admin_copyurl_see.aspx");
            Assert.Contains("http://example.com/ac_long", a.Html);
            // The id is posted as a comma-led selection list, and btndel deletes the selected
            // short links.
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", "," + id } }, "btndel");
            Assert.DoesNotContain("ac_long", a.Html);
            Browser v = site.Browser();
            v.Get("index.aspx??" + id);
            // A deleted short link lands on index.aspx itself instead of the stored address.
            Assert.EndsWith(":" + site.Port + "/index.aspx", v.Url);
        }

        [Fact]
        public void EmbedSnippetAddedIsServedByHomeapply()
        {
            Browser a = Admin();
            a.Get("admin/admin_transfer_add.aspx");
            // The count and length fields carry the type number as a suffix (T_count4, T_len4).
            // {$title} and {$adduser} are filled in for each bulletin.
            a.Post(new Dictionary<string, string> { { "T_name", "ac_news" }, { "T_sm", "bulletins" }, { "T_type", "4" }, { "T_count4", "5" }, { "T_len4", "30" },
                { "Skin_Head", "<ul>" }, { "Skin_Main", "<li>{$title} {$adduser}</li>" }, { "Skin_Footer", "</ul>" } }, "Submit1");
            Assert.Contains("window.location='admin_transfer.aspx'", a.Html);
            a.Get("admin/admin_transfer.aspx");
            Assert.Contains("homeapply.aspx?GetName=ac_news", a.Html);

            string script = site.Browser().Get("homeapply.aspx?GetName=ac_news");
            Assert.StartsWith("document.write('<ul>');", script);
            // The expected title is read from gg, so the snippet must print bulletin 1 with its
            // stored title and the user admin.
            Assert.Contains("gg_show.aspx?id=1 target=_blank>" + site.Sql("select title from gg where id=1") + "</a> admin</li>');", script);
            Assert.EndsWith("document.write('</ul>');", script.Trim());

            // editing the description keeps the stored title length
            a.Get("admin/admin_transfer_add.aspx?id=" + site.Sql("select id from transfer where T_name='ac_news'"));
            // All current fields are posted back with only T_sm changed. The expected "news|30"
            // shows that T_len must not be reset by the edit.
            var form = a.Fields();
            form["T_sm"] = "news";
            a.Post(form, "Submit1");
            Assert.Equal("news|30", site.Sql("select T_sm, T_len from transfer where T_name='ac_news'"));
        }

        [Fact]
        public void MenuEntryAddedShowsInTheUserMenuUntilHidden()
        {
            Browser a = Admin();
            a.Get("admin/admin_menu_add.aspx");
            var entry = new Dictionary<string, string> { { "ParentNodeId", "3" }, { "Text", "ac_Help" }, { "ImageUrl", "pics/folder2.gif" }, { "Url", "ac_help.aspx" }, { "Target", "main" }, { "OrderID", "9" }, { "Show", "on" } };
            a.Post(entry, "Submit1");
            Assert.Contains("window.location='admin_menu.aspx'", a.Html);
            string id = site.Sql("select id from Menu where Text='ac_Help'");
            // The entry goes under ParentNodeId 3 and is expected to get depth 1.
            Assert.Equal("1", site.Sql("select Depth from Menu where id=" + id));

            Browser u = site.NewUser("ac_menu");
            // The target address appears with &quot; because it is written inside an HTML
            // attribute.
            Assert.Contains("showContents(&quot;ac_help.aspx&quot;)\">ac_Help</a>", u.Get("LeftTree.aspx"));
            a.Get("admin/admin_menu_add.aspx");
            a.Post(new Dictionary<string, string> { { "ParentNodeId", id }, { "Text", "ac_FAQ" }, { "ImageUrl", "pics/folder2.gif" }, { "Url", "ac_faq.aspx" }, { "Target", "main" }, { "OrderID", "1" } }, "Submit1");

            a.Get("admin/admin_menu_add.aspx?id=" + id);
            // Posting the entry without Show unticks that box, which must hide the entry from
            // LeftTree.aspx.
            entry.Remove("Show");
            a.Post(entry, "Submit1");
            Assert.DoesNotContain("ac_Help", u.Get("LeftTree.aspx"));

            // the child of the hidden entry, edited and saved, stays under it
            a.Get("admin/admin_menu_add.aspx?id=" + site.Sql("select id from Menu where Text='ac_FAQ'"));
            a.Post(a.Fields(), "Submit1");
            Assert.Equal(id, site.Sql("select ParentNodeId from Menu where Text='ac_FAQ'"));

            a.Get("admin/admin_menu.aspx");
            // The row containing right.aspx is a system entry, and its deletion must be refused
            // with an alert.
            Click(a, "right.aspx", "删除");
            Assert.Contains("alert('系统菜单不能删除')", a.Html);
            a.Get("admin/admin_menu.aspx");
            Click(a, "ac_Help", "删除");
            Assert.Equal("0", site.Sql("select count(*) from Menu where Text='ac_Help'"));
        }

        [Fact]
        public void SkinAddedBecomesTheDefaultAndItsCssIsEdited()
        {
            Directory.CreateDirectory(site.Dir + "/style/ac_blue");
            File.WriteAllText(site.Dir + "/style/ac_blue/style.css", "body { color: blue; }");
            Browser a = Admin();
            a.Get("admin/admin_style.aspx");
            // The style path points to a file that does not exist, so the skin must be refused.
            // The ac_blue CSS was written to disk above so the next add can pass this check.
            a.Post(new Dictionary<string, string> { { "title", "ac_None" }, { "pic", "" }, { "path", "style/ac_none/style.css" }, { "show", "on" } }, "Button1");
            Assert.Contains("alert('风格文件不存在')", a.Html);
            a.Get("admin/admin_style.aspx");
            a.Post(new Dictionary<string, string> { { "title", "ac_Blue" }, { "pic", "style/ac_blue/style.gif" }, { "path", "style/ac_blue/style.css" }, { "show", "on" } }, "Button1");
            string id = site.Sql("select id from style where title='ac_Blue'");

            a.Get("admin/admin_style_edit.aspx?id=" + id);
            Assert.Contains("body { color: blue; }", a.Html);
            // Ticking mr makes ac_Blue the default. A user created afterwards must see it checked
            // and get its CSS on right.aspx.
            a.Post(new Dictionary<string, string> { { "title", "ac_Blue" }, { "pic", "style/ac_blue/style.gif" }, { "path", "style/ac_blue/style.css" }, { "show", "on" }, { "mr", "on" } }, "Button1");
            Browser u = site.NewUser("ac_skin");
            u.Get("mystyle.aspx");
            Assert.Contains("value='" + id + "' checked", u.Html);
            Assert.DoesNotContain("value='1' checked", u.Html);
            Assert.Contains("href=\"style/ac_blue/style.css\"", u.Get("right.aspx"));

            a.Get("admin/admin_style_edit.aspx?id=" + id);
            // Button2 writes the textarea into the skin's CSS file on disk, which the site then
            // serves as it is.
            a.Post(new Dictionary<string, string> { { "style", "body { color: navy; }" } }, "Button2");
            Assert.Contains("body { color: navy; }", site.Browser().Get("style/ac_blue/style.css"));

            a.Get("admin/admin_style_edit.aspx?id=1");
            // This restores skin 1 as the default before ac_Blue is deleted. Afterwards the user's
            // page must show skin 1 again and no ac_Blue.
            a.Post(new Dictionary<string, string> { { "title", "默认样式" }, { "pic", "style/default/style.gif" }, { "path", "style/default/style.css" }, { "show", "on" }, { "mr", "on" } }, "Button1");
            a.Get("admin/admin_style.aspx");
            Click(a, "ac_Blue", "删除");
            Assert.Contains("value='1' checked", u.Get("mystyle.aspx"));
            Assert.DoesNotContain("ac_Blue", u.Html);
        }

        [Fact]
        public void TemplateEditShowsOnTheFrontPage()
        {
            Browser a = Admin();
            a.Get("admin/admin_template.aspx");
            Assert.Contains("admin_template_edit.aspx?path=index.ascx", a.Html);
            a.Get("admin/admin_template_edit.aspx?path=index.ascx");
            // The textarea holds the file HTML-encoded, so [^<]* runs to the closing tag and
            // HtmlDecode gives the file text back.
            string original = System.Web.HttpUtility.HtmlDecode(Field(a.Html, "<textarea name=\"template\"[^>]*>([^<]*)<"));
            Assert.Contains("<%@ Control", original);
            a.Post(new Dictionary<string, string> { { "template", original + "<div>ac front notice</div>\n" } }, "Button2");
            Assert.Contains("window.location='admin_template.aspx'", a.Html);

            // the page is compiled again once the site sees the file changed
            Browser g = site.Browser();
            // The front page is polled up to 50 times, 200 ms apart, which waits at most about 10
            // seconds for the new page.
            for (int i = 0; i < 50 && !g.Get("index.aspx").Contains("ac front notice"); i++) Thread.Sleep(200);
            Assert.Contains("<div>ac front notice</div>", g.Html);
            Assert.Contains("login1$username", g.Html);

            // A path that leaves the template folder must not show the contents of Web.config.
            Assert.DoesNotContain("appSettings", a.Get("admin/admin_template_edit.aspx?path=../Web.config"));
            a.Get("admin/admin_template_edit.aspx?path=index.ascx");
            // The original template is written back so that later tests see the usual front page.
            a.Post(new Dictionary<string, string> { { "template", original } }, "Button2");
        }
    }
}

/*
 * Drives the web disk's admin area through a Browser and checks each result against the database
 * read with site.Sql. Most tests log in with site.Admin, load a page, post its form back with some
 * fields changed, then compare the page text and table rows. Tests that change the config table or
 * create levels and groups restore or delete what they add, because the site and its database are
 * shared with the other tests. Administrators with limited rights are inserted straight into the
 * admin table, with passwords hashed by Md5.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// xUnit does not run classes in the same collection at the same time, so these tests and
    /// FileManagerTests take turns with the one site and database.
    /// </summary>
    [Collection("site")]
    public class AdminTests
    {
        /// <summary>
        /// The site under test, given to the constructor. Every test here reaches the server and
        /// its database through this field.
        /// </summary>
        readonly Site site;
        public AdminTests(Site site) { this.site = site; }

        /// <summary>Opens a page, changes some of its form's fields and posts it with the button.</summary>
        static void Save(Browser b, string page, string button, Dictionary<string, string> changes)
        {
            // The page is loaded before Fields is read, so the post carries that page's own form.
            // Only the keys in changes are overwritten and every other field goes back as the page
            // sent it. SettingsAreSavedAndUsedBySite relies on this when it restores the old title
            // without touching the other settings.
            b.Get(page);
            var f = b.Fields();
            foreach (var c in changes) f[c.Key] = c.Value;
            b.Post(f, button);
        }

        /// <summary>Clicks the delete link of the grid row that shows the text.</summary>
        static void DeleteRow(Browser b, string text)
        {
            // Finds the first __doPostBack call after the cell text, across line breaks because of
            // Singleline, and captures its HTML-encoded first argument. For example,
            // ">adm_T1</td>…__doPostBack(&#39;X$ctl02&#39;" yields X$ctl02, which is then posted
            // as __EVENTTARGET with an empty __EVENTARGUMENT. Text that also appears earlier on
            // the page would match the wrong row.
            Match m = Regex.Match(b.Html, ">" + Regex.Escape(text) + "<.*?__doPostBack\\(&#39;([^&]*)&#39;", RegexOptions.Singleline);
            // If the row is not found, the assertion message is the whole page, which shows what
            // the grid held.
            Assert.True(m.Success, b.Html);
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", m.Groups[1].Value }, { "__EVENTARGUMENT", "" } });
        }

        /// <summary>
        /// The login answer only redirects the top window. The frameset and the top menu are
        /// fetched separately, and each admin page must be linked into the "main" frame.
        /// </summary>
        [Fact]
        public void AdministratorLogsInAndSeesTheFrames()
        {
            Browser b = site.Admin();
            Assert.Contains("window.parent.location='admin_index.aspx'", b.Html);
            string frames = b.Get("admin/admin_index.aspx");
            Assert.Contains("src=\"front_Top.aspx\"", frames);
            Assert.Contains("src=\"admin_main.aspx\"", frames);
            string top = b.Get("admin/front_Top.aspx");
            foreach (string page in new[] { "admin_config.aspx", "admin_level.aspx", "admin_team.aspx", "admin_log.aspx", "admin_exesql.aspx", "admin_info/info.aspx", "admin_editpass.aspx" })
                Assert.Contains("href=\"" + page + "\" target=\"main\"", top);
        }

        /// <summary>
        /// Both the main page and the info page must report the site's folder and a memory figure.
        /// The pattern [1-9][0-9]* rejects 0 MB and numbers with a leading zero.
        /// </summary>
        [Fact]
        public void ServerInformation()
        {
            Browser b = site.Admin();
            string main = b.Get("admin/admin_main.aspx");
            Assert.Contains(site.Dir, main);
            Assert.Contains(".NET CLR", main);
            string info = b.Get("admin/admin_info/info.aspx");
            Assert.Contains("<span id=\"port\">" + site.Port + "</span>", info);
            // COM components cannot be created under Mono: reported as not installed
            Assert.Contains("<span id=\"jmail\"><font color=red><b>×</b></font></span>", info);
            // The info page must show this timing label as part of its output.
            Assert.Contains("毫秒", info);
            foreach (string page in new[] { main, info })
            {
                Assert.Contains("<span id=\"path\">" + site.Dir, page);
                Assert.Matches("<span id=\"mem\">[1-9][0-9]* MB</span>", page);
            }
        }

        /// <summary>
        /// The title is changed, checked on the public index, then put back. The config row saved
        /// with the new title, with adm_Site replaced by the old title, must equal the row after
        /// the restore. This proves the second save wrote every other column back unchanged.
        /// </summary>
        [Fact]
        public void SettingsAreSavedAndUsedBySite()
        {
            Browser b = site.Admin();
            string old = site.Sql("select Title from config");
            Save(b, "admin/admin_config.aspx", "Button1", new Dictionary<string, string> { { "title", "adm_Site" } });
            Assert.Contains("alert('保存成功')", b.Html);
            Assert.Contains("<title>adm_Site</title>", site.Browser().Get("index.aspx"));
            string saved = site.Sql("select * from config");
            Save(b, "admin/admin_config.aspx", "Button1", new Dictionary<string, string> { { "title", old } });
            // the form brings every other setting back as it was
            Assert.Equal(saved.Replace("adm_Site", old), site.Sql("select * from config"));
            Assert.Contains("<title>" + old + "</title>", site.Browser().Get("index.aspx"));
        }

        /// <summary>
        /// The user has isadmin '0' and the flag 'b5', which opens the level pages (see
        /// AdministratorWithFlagsOpensOnlyTheirPages) but not the settings page. The post sends an
        /// empty __VIEWSTATE and a title straight to Button1 without loading the form first. The
        /// config row must still be identical afterwards.
        /// </summary>
        [Fact]
        public void AdministratorWithoutSettingsRightsCannotSaveSettings()
        {
            site.Sql("insert into admin (adminname, adminpass, isadmin, flag) values ('adm_nocfg', '" + Md5("nocfg1") + "', '0', 'b5')");
            string before = site.Sql("select * from config");
            Browser b = site.Admin("adm_nocfg", "nocfg1");
            Assert.Contains("您没有此项管理权限", b.Get("admin/admin_config.aspx"));
            b.Post(new Dictionary<string, string> { { "__VIEWSTATE", "" }, { "title", "adm_Other" } }, "Button1");
            Assert.Contains("您没有此项管理权限", b.Html);
            Assert.Equal(before, site.Sql("select * from config"));
        }

        /// <summary>
        /// Ticked checkboxes read back as 1 and the unposted limit1 reads back empty; site.Sql
        /// joins the columns with "|". After the level is renamed, the user row must follow the new
        /// name. The level is deleted at the end so that reruns start clean.
        /// </summary>
        [Fact]
        public void LevelIsAddedGivenToNewUserEditedAndDeleted()
        {
            Browser b = site.Admin();
            Save(b, "admin/admin_level_add.aspx", "Submit1", new Dictionary<string, string> {
                { "level", "adm_Gold" }, { "spacesize", "5000" }, { "uploadsize", "300" }, { "enddate", "30" }, { "money", "20" },
                { "limit4", "on" }, { "limit13", "on" }, { "outlink", "0" }, { "fromurl1", "adm.example.com" } });
            Assert.Contains("window.location='admin_level.aspx'", b.Html);
            Assert.Equal("5000|300|30|20|1|1||0|adm.example.com", site.Sql("select spacesize, uploadsize, enddate, money, limit4, limit13, limit1, outlink, fromurl1 from Level where level='adm_Gold'"));

            // new users get the default level the settings name
            Save(b, "admin/admin_config.aspx", "Button1", new Dictionary<string, string> { { "level", "adm_Gold" } });
            // The finally block resets the default level to Free even if registering fails.
            // Without it, later users would be created with adm_Gold and the Free level assertions
            // in FileManagerTests would fail.
            try { site.NewUser("adm_gold"); }
            finally { Save(b, "admin/admin_config.aspx", "Button1", new Dictionary<string, string> { { "level", "Free" } }); }
            Assert.Equal("adm_Gold", site.Sql("select level from reg where uusername='adm_gold'"));

            string id = site.Sql("select id from Level where level='adm_Gold'");
            Save(b, "admin/admin_level_add.aspx?id=" + id, "Submit1", new Dictionary<string, string> { { "level", "adm_Gold2" }, { "spacesize", "6000" } });
            Assert.Equal("adm_Gold2|6000|1|adm.example.com", site.Sql("select level, spacesize, limit13, fromurl1 from Level where id=" + id));
            Assert.Equal("adm_Gold2", site.Sql("select level from reg where uusername='adm_gold'"));

            b.Get("admin/admin_level.aspx");
            DeleteRow(b, "adm_Gold2");
            Assert.Equal("0", site.Sql("select count(*) from Level where id=" + id));
            Assert.DoesNotContain("adm_Gold2", b.Html);
        }

        /// <summary>
        /// The UserAccounts row starts at 1000 MB, which is 1000 × 1048576 = 1048576000 bytes.
        /// Raising the level to 3000 MB must give 3000 × 1048576 = 3145728000. That is above
        /// Int32.MaxValue (2147483647), and it reads back with ".0".
        /// </summary>
        [Fact]
        public void LevelOfSomeGigabytesGivesItsFtpAccountsTheWholeQuota()
        {
            Browser b = site.Admin();
            Save(b, "admin/admin_level_add.aspx", "Submit1", new Dictionary<string, string> {
                { "level", "adm_Big" }, { "spacesize", "1000" }, { "uploadsize", "300" }, { "enddate", "30" }, { "money", "20" }, { "ftp", "on" } });
            site.Sql("insert into UserAccounts (UserName, Groups, QuotaEnable, QuotaMax) values ('adm_big', 'adm_Big', 1, 1048576000)");
            string id = site.Sql("select id from Level where level='adm_Big'");
            // the level's FTP box is offered on edit where the ActiveX folder of the FTP client is
            Directory.CreateDirectory(site.Dir + "/ActiveX");
            // The FTP box is only offered while the ActiveX folder exists, so the folder is
            // created just for this post. The finally block removes it, and the non-recursive
            // Delete works because the folder is still empty.
            try { Save(b, "admin/admin_level_add.aspx?id=" + id, "Submit1", new Dictionary<string, string> { { "spacesize", "3000" }, { "ftp", "on" } }); }
            finally { Directory.Delete(site.Dir + "/ActiveX"); }
            Assert.Contains("window.location='admin_level.aspx'", b.Html);
            Assert.Equal("3145728000.0", site.Sql("select QuotaMax from UserAccounts where UserName='adm_big'"));
        }

        /// <summary>
        /// The group's folder is created on add and moved on edit, and TeamPath is stored with a
        /// trailing slash. The two failing edits check that the stored path stays at ".../two/"
        /// when the move cannot happen.
        /// </summary>
        [Fact]
        public void StorageGroupIsAddedMovedAndDeleted()
        {
            Browser b = site.Admin();
            string dir = site.Dir + "/adm_groups";
            Save(b, "admin/admin_team_add.aspx", "Submit1", new Dictionary<string, string> { { "Team", "adm_T1" }, { "TeamMemo", "adm" }, { "TeamPath", dir + "/one" } });
            Assert.Contains("window.location='admin_team.aspx'", b.Html);
            Assert.True(Directory.Exists(dir + "/one"));

            string id = site.Sql("select id from team where Team='adm_T1'");
            Save(b, "admin/admin_team_add.aspx?id=" + id, "Submit1", new Dictionary<string, string> { { "TeamPath", dir + "/two" } });
            Assert.Equal(dir + "/two/", site.Sql("select TeamPath from team where id=" + id));
            Assert.False(Directory.Exists(dir + "/one"));
            Assert.True(Directory.Exists(dir + "/two"));

            // a folder that cannot be moved (the new path's parent is missing) keeps the group's path where its files are
            Save(b, "admin/admin_team_add.aspx?id=" + id, "Submit1", new Dictionary<string, string> { { "TeamPath", dir + "/none/three" } });
            Assert.Contains("alert('创建分组目录失败，请检查路径')", b.Html);
            Assert.Equal(dir + "/two/", site.Sql("select TeamPath from team where id=" + id));
            Assert.True(Directory.Exists(dir + "/two"));
            // nor when the group's folder is gone: the new path would name no folder
            Directory.Delete(dir + "/two");
            Save(b, "admin/admin_team_add.aspx?id=" + id, "Submit1", new Dictionary<string, string> { { "TeamPath", dir + "/four" } });
            Assert.Contains("alert('创建分组目录失败，请检查路径')", b.Html);
            Assert.Equal(dir + "/two/", site.Sql("select TeamPath from team where id=" + id));

            b.Get("admin/admin_team.aspx");
            DeleteRow(b, "adm_T1");
            Assert.Equal("0", site.Sql("select count(*) from team where id=" + id));
        }

        /// <summary>
        /// The search redirects to a URL that carries type and key. The listed checkbox ids must
        /// match the matching log rows newest first. The delete posts the same ids as a comma-led
        /// list in HdnSelectedValues.
        /// </summary>
        [Fact]
        public void AuditLogListsSearchesAndDeletes()
        {
            Browser b = site.Admin();
            Save(b, "admin/admin_team_add.aspx", "Submit1", new Dictionary<string, string> { { "Team", "adm_Logged" }, { "TeamPath", site.Dir + "/adm_logged" } });
            b.Get("admin/admin_log.aspx");
            Assert.Contains("添加分组adm_Logged", b.Html);
            b.Post(new Dictionary<string, string> { { "key", "adm_Logged" }, { "type", "2" } }, "Submit1");
            Assert.Contains("admin_log.aspx?type=2&key=adm_Logged", b.Url);
            // Collects the ids of the listed checkboxes in page order.
            string[] ids = Regex.Matches(b.Html, "name=\"chk\" value='(\\d+)'").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(site.Sql("select group_concat(id) from (select id from Admin_Log where action like '%adm_Logged%' order by id desc)"), string.Join(",", ids));
            // The newest matching entry is the group add made by the default administrator, so it
            // must name admin as the acting user.
            Assert.Equal("admin", site.Sql("select actionuser from Admin_Log where id=" + ids[0]));

            b.Post(new Dictionary<string, string> { { "HdnSelectedValues", "," + string.Join(",", ids) } }, "btndel");
            Assert.Equal("0", site.Sql("select count(*) from Admin_Log where action like '%adm_Logged%'"));
            Assert.DoesNotContain("添加分组adm_Logged", b.Html);
        }

        /// <summary>
        /// Three kinds of statement are tried. A select must show its rows as table cells, and an
        /// update that touches the two rows Free and VIP must report 2 affected rows. A bad column
        /// must give the error prefix rather than fail the page.
        /// </summary>
        [Fact]
        public void SqlConsoleShowsRowsAndCountsChanges()
        {
            Browser b = site.Admin();
            b.Get("admin/admin_exesql.aspx");
            b.Post(new Dictionary<string, string> { { "sqlstr", "select level, spacesize from Level where level in ('Free','VIP') order by id" } }, "Submit1");
            Assert.Matches("<td>Free</td><td>1000</td>\\s*</tr><tr>\\s*<td>VIP</td><td>2000</td>", b.Html);
            b.Post(new Dictionary<string, string> { { "sqlstr", "update Level set sm=sm where level in ('Free','VIP')" } }, "Submit1");
            Assert.Contains("执行成功，影响记录数：2", b.Html);
            b.Post(new Dictionary<string, string> { { "sqlstr", "select nosuch from Level" } }, "Submit1");
            Assert.Contains("执行出错：", b.Html);
        }

        /// <summary>
        /// The administrator is created with a known hash, changes the password through the form,
        /// and must then be refused with the old password and let in with the new one.
        /// </summary>
        [Fact]
        public void AdministratorChangesOwnPassword()
        {
            site.Sql("insert into admin (adminname, adminpass, isadmin, flag) values ('adm_chief', '" + Md5("first1") + "', '1', '')");
            Browser b = site.Admin("adm_chief", "first1");
            Assert.Contains("admin_index.aspx", b.Html);
            b.Get("admin/admin_editpass.aspx");
            b.Post(new Dictionary<string, string> { { "adminpass1", "second2" }, { "adminpass2", "second2" } }, "Submit1");
            Assert.Contains("alert('密码修改成功')", b.Html);
            Assert.Contains("管理员用户名或密码错误", site.Admin("adm_chief", "first1").Html);
            Assert.Contains("admin_index.aspx", site.Admin("adm_chief", "second2").Html);
        }

        /// <summary>
        /// Both the name and the password contain the letters "or", and the login must treat them
        /// as plain text. The password with those letters removed ("fward1") must still be refused,
        /// and this full administrator must reach the settings page.
        /// </summary>
        [Fact]
        public void AdministratorWhoseNameAndPasswordHoldOrLogsIn()
        {
            site.Sql("insert into admin (adminname, adminpass, isadmin, flag) values ('adm_norma', '" + Md5("forward1") + "', '1', '')");
            Browser b = site.Admin("adm_norma", "forward1");
            Assert.Contains("admin_index.aspx", b.Html);
            Assert.Contains("网站设置", b.Get("admin/admin_config.aspx"));
            Assert.Contains("管理员用户名或密码错误", site.Admin("adm_norma", "fward1").Html);
        }

        /// <summary>
        /// A failed login leaves no session, so the settings page redirects to the login page.
        /// </summary>
        [Fact]
        public void LoginRefusalsAndPagesBehindLogin()
        {
            Browser b = site.Admin("admin", "wrong88");
            Assert.Contains("alert('管理员用户名或密码错误')", b.Html);
            b.Get("admin/admin_config.aspx");
            Assert.EndsWith("/admin/index.aspx", b.Url);

            // the right password with a wrong captcha, and without the captcha cookie
            b = site.Browser();
            b.Get("admin/index.aspx");
            // Fetching the picture sets the CheckCode cookie. With the cookie present, a wrong
            // code gives the code error, while the fresh browser below, which never fetched the
            // picture, gets the expired message instead.
            b.GetBytes("ValidateCode.aspx");
            b.Post(new Dictionary<string, string> { { "username", "admin" }, { "Password", "admin888" }, { "ValidateCode", "00000" } }, "Button");
            Assert.Contains("alert('验证码错误')", b.Html);
            b = site.Browser();
            b.Get("admin/index.aspx");
            b.Post(new Dictionary<string, string> { { "username", "admin" }, { "Password", "admin888" }, { "ValidateCode", "00000" } }, "Button");
            Assert.Contains("验证码已失效", b.Html);

            // leaving through the login page ends the session
            b = site.Admin();
            Assert.Contains("网站设置", b.Get("admin/admin_config.aspx"));
            // Opening the login page while logged in ends the session, so the next admin page
            // redirects to the login page.
            b.Get("admin/index.aspx");
            b.Get("admin/admin_main.aspx");
            Assert.EndsWith("/admin/index.aspx", b.Url);
            // the picture's code lets in once: the same code again is refused
            b.Post(new Dictionary<string, string> { { "username", "admin" }, { "Password", "admin888" }, { "ValidateCode", Site.Des(b.Cookie("CheckCode"), false) } }, "Button");
            Assert.Contains("alert('验证码错误')", b.Html);
        }

        /// <summary>
        /// The flag 'b5' opens the level list only. Forms taken from a full administrator and
        /// posted by the limited one must also be refused: the team must not be created and the row
        /// in the ly table must remain.
        /// </summary>
        [Fact]
        public void AdministratorWithFlagsOpensOnlyTheirPages()
        {
            site.Sql("insert into admin (adminname, adminpass, isadmin, flag) values ('adm_levels', '" + Md5("levels1") + "', '0', 'b5')");
            Browser b = site.Admin("adm_levels", "levels1");
            Assert.Contains("Free", b.Get("admin/admin_level.aspx"));
            Assert.Contains("您没有此项管理权限", b.Get("admin/admin_team.aspx"));
            Assert.Contains("您没有此项管理权限", b.Get("admin/admin_config.aspx"));
            Assert.Contains("您没有此项管理权限", b.Get("admin/admin_exesql.aspx"));

            // a form posted straight back to a page outside the rights changes nothing
            Browser full = site.Admin();
            full.Get("admin/admin_team_add.aspx");
            var team = full.Fields();
            team["Team"] = "adm_NoRight";
            team["TeamPath"] = site.Dir + "/adm_noright";
            b.Get("admin/admin_team_add.aspx");
            b.Post(team, "Submit1");
            Assert.Contains("您没有此项管理权限", b.Html);
            Assert.Equal("0", site.Sql("select count(*) from team where Team='adm_NoRight'"));

            site.Sql("insert into ly (username, ly_user, ly_content) values ('adm_ly', 'visitor', 'adm note')");
            string ly = site.Sql("select id from ly where username='adm_ly'");
            full.Get("admin/admin_ly.aspx");
            b.Get("admin/admin_ly.aspx?id=" + ly);
            // Posts the full administrator's admin_ly form into the limited user's session. The id
            // in the query string points at the inserted row.
            b.Post(full.Fields());
            Assert.Contains("您没有此项管理权限", b.Html);
            Assert.Equal("1", site.Sql("select count(*) from ly where id=" + ly));
        }

        /// <summary>
        /// Returns the uppercase hexadecimal MD5 of the UTF-8 bytes, 32 characters long. This is
        /// the form the inserted admin rows use for adminpass, so the site's login accepts these
        /// passwords.
        /// </summary>
        static string Md5(string s)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s)).Select(x => x.ToString("X2")));
        }
    }
}

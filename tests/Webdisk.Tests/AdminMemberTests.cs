/*
 * Drives the web disk's admin pages through a Browser the way an administrator would, then checks
 * the outcome in the database with site.Sql, on disk under site.Dir, and by logging in as the
 * affected users. Each test makes its own users with am_-prefixed names on the shared Site fixture
 * and signs in through Admin. Most tests then list users with Users and act on rows with Tick,
 * which fills HdnSelectedValues the way the page script does. Post takes no address, so each post
 * follows a Get or an earlier post of the same page. The tests cover search, locking, levels and
 * storage groups, mail, deletion, editing, import, sub-accounts, shares, pick codes, orders and
 * the download log. They also check that admins without a right are refused and that names holding
 * markup are shown as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// The "site" collection makes xUnit hand one Site instance to every test in the collection, so
    /// the tests share one site and database and keep apart only through distinct user names.
    /// </summary>
    [Collection("site")]
    public class AdminMemberTests
    {
        /// <summary>
        /// This is the shared fixture; users, rows and files made by one test stay visible to the
        /// others.
        /// </summary>
        readonly Site site;
        public AdminMemberTests(Site site) { this.site = site; }

        /// <summary>
        /// Logs in at admin/index.aspx. The captcha image's code travels in the CheckCode cookie, DES-encrypted with the
        /// key ValidateCode.aspx uses; the test reads it from there as a person reads it from the picture.
        /// </summary>
        public static Browser Admin(Site site)
        {
            Browser b = site.Admin();
            // The admin index address in the page confirms the login got past the captcha. A
            // failed login stops the test here, before any admin page is tried.
            Assert.Contains("admin_index.aspx", b.Html);
            return b;
        }

        /// <summary>admin_user.aspx listing the users the advanced search's WHERE fragment picks.</summary>
        /// <summary>The user list of an advanced search for a name (a part of a name when fuzzy).</summary>
        static Browser Users(Browser admin, string name, bool fuzzy = false)
        {
            admin.Get("admin/Admin_search.aspx");
            // Only username varies between calls. The other filter fields always carry the same
            // values, so the list that comes back is narrowed by the name alone.
            var f = new Dictionary<string, string> { { "username", name }, { "umark", "2" }, { "ulock", "0" }, { "cxnum", "全部" }, { "cxnum1", "全部" }, { "Submit1", "搜索" } };
            // The mo field is sent only for a fuzzy search. For example, fuzzy "am_lvl" lists both
            // am_lvl and am_lvl_not, which lets a test tick one of them and check that the other
            // is left alone.
            if (fuzzy) f["mo"] = "on";
            admin.Post(f);
            return admin;
        }

        /// <summary>Ticks rows (their values into HdnSelectedValues, as the page's script does) and presses a button.</summary>
        static string Tick(Browser b, string button, params string[] values)
        {
            // An empty dictionary stands in for the extra fields when the button needs no input
            // besides the ticked rows.
            return Tick(b, button, new Dictionary<string, string>(), values);
        }

        /// <summary>
        /// Writes HdnSelectedValues into the caller's own dictionary. A dictionary that is reused
        /// later therefore still holds this test's selection.
        /// </summary>
        static string Tick(Browser b, string button, Dictionary<string, string> fields, params string[] values)
        {
            // The list starts with a comma, as the page script builds it. Values "a" and "b" give
            // ",a,b", and a single "am_lock" gives ",am_lock".
            fields["HdnSelectedValues"] = "," + string.Join(",", values);
            return b.Post(fields, button);
        }

        /// <summary>
        /// The folder a user is given by default. Tests look in it to place files and to check that
        /// it is created, moved or removed.
        /// </summary>
        string UserFolder(string name) { return site.Dir + "/userfiles/" + name; }

        [Fact]
        public void AdvancedSearchHandsItsFilterToTheUserList()
        {
            site.NewUser("am_cafnd1");
            site.NewUser("am_cafnd2");
            site.NewUser("am_other");
            Browser b = Admin(site);
            b.Get("admin/Admin_search.aspx");
            // Fuzzy search for the fragment "cafnd", so both am_cafnd users should match and
            // am_other should not.
            b.Post(new Dictionary<string, string> { { "username", "cafnd" }, { "mo", "on" }, { "umark", "2" }, { "ulock", "0" }, { "cxnum", "全部" }, { "cxnum1", "全部" }, { "Submit1", "搜索" } });
            // The search redirects to the user list and puts its filter in the sql query parameter
            // of the address.
            Assert.Contains("admin_user.aspx?sql=", b.Url);
            Assert.Contains(">am_cafnd1<", b.Html);
            Assert.Contains(">am_cafnd2<", b.Html);
            Assert.DoesNotContain(">am_other<", b.Html);
            // the list takes its filter from the search, not from the address
            b.Get("admin/admin_user.aspx?sql=" + HttpUtility.UrlEncode(" and uusername='am_other'"));
            Assert.Contains(">am_cafnd1<", b.Html);
            Assert.DoesNotContain(">am_other<", b.Html);
        }

        [Fact]
        public void LockedUserCannotLogInUntilUnlocked()
        {
            site.NewUser("am_lock");
            Browser b = Users(Admin(site), "am_lock");
            Tick(b, "btnlock", "am_lock");
            // The ulock column reads 1 after btnlock. The login that follows is then expected to
            // fail.
            Assert.Equal("1", site.Sql("select ulock from reg where uusername='am_lock'"));
            Browser user = site.Browser();
            // secret1 is the password NewUser gives every new user, as the other login checks
            // show.
            Assert.False(user.Login("am_lock", "secret1"));
            // A refused login lands on the error message page.
            Assert.Contains("message_err.aspx", user.Url);
            Tick(b, "btnunlock", "am_lock");
            // A new Browser is used so the refused session above cannot affect this login.
            Assert.True(site.Browser().Login("am_lock", "secret1"));
        }

        [Fact]
        public void LevelAndStorageGroupOfTickedUserChange()
        {
            site.NewUser("am_lvl");
            site.NewUser("am_lvl_not");
            Browser b = Users(Admin(site), "am_lvl", true);
            Tick(b, "Button3", new Dictionary<string, string> { { "level", "VIP" } }, "am_lvl");
            // The team value 不指定 clears the storage group, so the row below reads VIP followed by
            // an empty team.
            Tick(b, "Button11", new Dictionary<string, string> { { "team", "不指定" } }, "am_lvl");
            Assert.Equal("VIP|", site.Sql("select level, team from reg where uusername='am_lvl'"));
            // am_lvl_not was listed by the fuzzy search but not ticked, so it keeps the Free
            // level.
            Assert.Equal("Free|", site.Sql("select level, team from reg where uusername='am_lvl_not'"));
        }

        [Fact]
        public void LevelWhoseNameHasAnApostropheIsGivenToTickedUser()
        {
            site.NewUser("am_kid");
            Browser b = Admin(site);
            b.Get("admin/admin_level_add.aspx");
            // The level name holds an apostrophe. The page must keep it in the stored name rather
            // than break its SQL.
            b.Post(new Dictionary<string, string> { { "level", "am_Kid's" }, { "spacesize", "100" }, { "uploadsize", "10" }, { "enddate", "0" }, { "money", "0" } }, "Submit1");
            // In the query the apostrophe is doubled, which is how an SQL string literal holds
            // one; the stored name is am_Kid's.
            Assert.Equal("1", site.Sql("select count(*) from Level where level='am_Kid''s'"));
            Tick(Users(b, "am_kid"), "Button3", new Dictionary<string, string> { { "level", "am_Kid's" } }, "am_kid");
            Assert.Equal("am_Kid's", site.Sql("select level from reg where uusername='am_kid'"));
        }

        [Fact]
        public void FtpQuotaOfALevelOf3000MBIsWrittenWhole()
        {
            site.NewUser("am_quota1");
            site.NewUser("am_quota2");
            // Gives both users an FTP account row so that a level change has quota fields to
            // update.
            site.Sql("insert into UserAccounts (UserName) values ('am_quota1')");
            site.Sql("insert into UserAccounts (UserName) values ('am_quota2')");
            Browser b = Admin(site);
            b.Get("admin/admin_level_add.aspx");
            b.Post(new Dictionary<string, string> { { "level", "am_Big" }, { "sm", "FTP" }, { "spacesize", "3000" }, { "uploadsize", "50" }, { "enddate", "0" }, { "money", "0" },
                { "FriendCount", "0" }, { "LyCount", "0" }, { "SmsCount", "0" }, { "rate", "0" }, { "maxdown", "0" }, { "order", "5" }, { "outlink", "1" }, { "ftp", "on" }, { "tools", "on" } }, "Submit1");
            Assert.Equal("3000|1", site.Sql("select spacesize, ftp from Level where level='am_Big'"));

            // the user list's level change
            Tick(Users(b, "am_quota1"), "Button3", new Dictionary<string, string> { { "level", "am_Big" } }, "am_quota1");
            // The quota is written in bytes: 3000 MB × 1024 × 1024 = 3,145,728,000. The expected
            // text is the whole number with no rounding.
            Assert.Equal("am_Big|1|3145728000.0", site.Sql("select Groups, QuotaEnable, QuotaMax from UserAccounts where UserName='am_quota1'"));

            // the user's own page
            b.Get("admin/admin_edituser.aspx?username=am_quota2");
            // Starts from the form as the page filled it, so the post keeps every other field of
            // am_quota2 and changes only the level.
            Dictionary<string, string> fields = b.Fields();
            fields["level"] = "am_Big";
            b.Post(fields, "Button1");
            // A successful save answers with a script that sends the browser back to the user
            // list.
            Assert.Contains("window.location='admin_user.aspx'", b.Html);
            // Saving from the user's own edit page must write the same quota as the level change
            // on the list.
            Assert.Equal("am_Big|1|3145728000.0", site.Sql("select Groups, QuotaEnable, QuotaMax from UserAccounts where UserName='am_quota2'"));
        }

        [Fact]
        public void MassMailReachesTheTickedUser()
        {
            site.NewUser("am_mail");
            Browser b = Users(Admin(site), "am_mail");
            // btnsend opens the mail form for the ticked users. The sendmail post below then
            // supplies the title and body.
            Tick(b, "btnsend", "am_mail");
            // The Smtp receiver is set up before the sending post, so the message produced by that
            // post can be read from it afterwards.
            Smtp smtp = new Smtp();
            Tick(b, "sendmail", new Dictionary<string, string> { { "Title", "Maintenance" }, { "Content", "Down on Sunday" } }, "am_mail");
            string mail = smtp.Message;
            Assert.Contains("am_mail@example.com", mail);
            Assert.Contains("Down on Sunday", mail);
        }

        [Fact]
        public void DeletedUserIsGoneWithFolder()
        {
            site.NewUser("am_del");
            // Confirms the folder exists before deletion, so the later check shows the delete
            // removed it.
            Assert.True(Directory.Exists(UserFolder("am_del")));
            Browser b = Users(Admin(site), "am_del");
            Tick(b, "btndelete", "am_del");
            Assert.Equal("0", site.Sql("select count(*) from reg where uusername='am_del'"));
            Assert.False(Directory.Exists(UserFolder("am_del")));
            // Deleting the reg row must also end the user's ability to log in with the default
            // password.
            Assert.False(site.Browser().Login("am_del", "secret1"));
        }

        [Fact]
        public void EditUserDetailsAndPassword()
        {
            site.NewUser("am_edit");
            Browser b = Admin(site);
            b.Get("admin/admin_edituser.aspx?username=am_edit");
            // The edit page shows the email the user was created with.
            Assert.Contains("value=\"am_edit@example.com\"", b.Html);
            b.Post(new Dictionary<string, string> {
                { "email", "am_edit2@example.com" }, { "realname", "Wang Fang" }, { "phone", "5550100" }, { "money", "7" }, { "jf", "3" },
                { "enddate", "2031-05-01" }, { "level", "Free" }, { "team", "不指定" }, { "cxnum", "4" }, { "umark", "1" }, { "ulock", "0" },
                { "sex", "女" }, { "allowadd", "1" }, { "allowly", "1" }, { "Password1", "newpass1" }, { "Password2", "newpass1" } }, "Button1");
            Assert.Contains("window.location='admin_user.aspx'", b.Html);
            // date(enddate) reduces the stored end date to its date part, so it can be compared
            // with the posted 2031-05-01.
            Assert.Equal("am_edit2@example.com|Wang Fang|5550100|7|3|2031-05-01|4|女",
                site.Sql("select uemail, realname, phone, money, jf, date(enddate), cxnum, sex from reg where uusername='am_edit'"));
            // After the save the old password must fail and the new one must work.
            Assert.False(site.Browser().Login("am_edit", "secret1"));
            Assert.True(site.Browser().Login("am_edit", "newpass1"));
        }

        [Fact]
        public void GroupChangeWhoseFolderCannotMoveIsNotSaved()
        {
            // NewUser returns the user's logged-in browser. It is kept to list the user's files
            // after the failed move.
            Browser u = site.NewUser("am_nomove");
            // A file in the old folder, used to show the folder was left where it was.
            File.WriteAllText(UserFolder("am_nomove") + "/kept.txt", "kept");
            // the group's folder is taken by a file, so the user's folder cannot be made there
            File.WriteAllText(site.Dir + "/am_blocked", "a file");
            // The group row is written straight into the team table. Its TeamPath ends with a
            // slash and points at the blocked file.
            site.Sql("insert into team (Team, TeamMemo, TeamPath, TeamFolder, TeamURL, TeamHide) values ('am_G3', '', '" + site.Dir + "/am_blocked/', '', '', '')");

            Browser b = Admin(site);
            b.Get("admin/admin_edituser.aspx?username=am_nomove");
            Dictionary<string, string> fields = b.Fields();
            fields["team"] = "am_G3";
            b.Post(fields, "Button1");
            // The page reports that the user folder cannot be moved to the new storage group.
            Assert.Contains("用户文件夹无法移到新的存储分组", b.Html);
            // The team column stays empty, so the failed move leaves the group change unsaved.
            Assert.Equal("", site.Sql("select team from reg where uusername='am_nomove'"));
            // The user's own listing still shows kept.txt, so the files stayed reachable.
            Assert.Contains("kept.txt", u.Get("ContentPane.aspx?Path=/"));
        }

        [Fact]
        public void AdministratorWithoutUserRightsCannotSaveAUser()
        {
            site.NewUser("am_guard");
            // Adds a non-super admin (isadmin '0') whose flag value c1 the test expects to lack
            // user-management rights. The password is stored as the MD5 hex built by Md5.
            site.Sql("insert into admin (adminname, adminpass, isadmin, flag) values ('am_shares', '" + Md5("shares1") + "', '0', 'c1')");
            Browser b = site.Admin("am_shares", "shares1");
            // Opening the edit page already returns the no-rights message.
            Assert.Contains("您没有此项管理权限", b.Get("admin/admin_edituser.aspx?username=am_guard"));
            // Posts straight to the save button with an empty __VIEWSTATE and no form loaded from
            // the page. The server must still refuse.
            b.Post(new Dictionary<string, string> { { "__VIEWSTATE", "" }, { "email", "am_other@example.com" }, { "level", "Free" }, { "team", "不指定" } }, "Button1");
            Assert.Contains("您没有此项管理权限", b.Html);
            // The email stays unchanged, so the refused post wrote nothing.
            Assert.Equal("am_guard@example.com", site.Sql("select uemail from reg where uusername='am_guard'"));
        }

        [Fact]
        public void ImportedUsersCanLogIn()
        {
            // Two import rows in the form name,password,email, each ending in a newline.
            File.WriteAllText(site.Dir + "/am_import.txt", "am_imp1,pass111,am_imp1@example.com\nam_imp2,pass222,am_imp2@example.com\n");
            Browser b = Admin(site);
            b.Get("admin/admin_import_user.aspx");
            // o1, o2 and o3 give the file columns for name, password and email. Here they are 1, 2
            // and 3 to match the row layout; the CRLF test swaps o2 and o3 for a file with email
            // before password.
            var fields = new Dictionary<string, string> { { "txtpath", "am_import.txt" }, { "sign", "3" }, { "o1", "1" }, { "o2", "2" }, { "type1", "0" }, { "o3", "3" }, { "type2", "0" } };
            // Each of the fifteen remaining mappings, o4 to o18, is posted as 0, so the form
            // carries every mapping field.
            for (int i = 4; i <= 18; i++) fields["o" + i] = "0";
            b.Post(fields, "Submit1");
            // The page reports that 2 users were imported successfully.
            Assert.Contains("成功导入2个用户", b.Html);
            Assert.True(site.Browser().Login("am_imp1", "pass111"));
            Assert.True(site.Browser().Login("am_imp2", "pass222"));
            // Imported users get the Free level, since the import maps no level column.
            Assert.Equal("am_imp2@example.com|Free", site.Sql("select uemail, level from reg where uusername='am_imp2'"));
        }

        [Fact]
        public void ImportFileWithWindowsLineEndsAndNoLastNewline()
        {
            // Rows end in CRLF and the last row has no newline at all. Both rows must still
            // import, and the password must not keep a stray carriage return or else the logins
            // below fail.
            File.WriteAllText(site.Dir + "/am_import_crlf.txt", "am_imp3,am_imp3@example.com,pass333\r\nam_imp4,am_imp4@example.com,pass444");
            Browser b = Admin(site);
            b.Get("admin/admin_import_user.aspx");
            // The file has email in column 2 and password in column 3, so o2 = 3 picks the
            // password and o3 = 2 picks the email.
            var fields = new Dictionary<string, string> { { "txtpath", "am_import_crlf.txt" }, { "sign", "3" }, { "o1", "1" }, { "o2", "3" }, { "type1", "0" }, { "o3", "2" }, { "type2", "0" } };
            for (int i = 4; i <= 18; i++) fields["o" + i] = "0";
            b.Post(fields, "Submit1");
            Assert.Contains("成功导入2个用户", b.Html);
            Assert.True(site.Browser().Login("am_imp3", "pass333"));
            Assert.True(site.Browser().Login("am_imp4", "pass444"));
            Assert.Equal("am_imp3@example.com", site.Sql("select uemail from reg where uusername='am_imp3'"));
        }

        [Fact]
        public void DeletedSubAccountCanNoLongerLogIn()
        {
            Browser user = site.NewUser("am_sub");
            user.Get("mylogindetail.aspx");
            // The user adds a second login under the same name with its own password subpass1;
            // limit6 is one of its permission boxes.
            user.Post(new Dictionary<string, string> { { "password", "subpass1" }, { "limit6", "on" } }, "Button1");
            // The sub-account password works before any admin action.
            Assert.True(site.Browser().Login("am_sub", "subpass1"));

            Browser b = Admin(site);
            b.Get("admin/admin_otherlogin.aspx");
            b.Post(new Dictionary<string, string> { { "key", "am_sub" } }, "Button2");
            Assert.Contains(">am_sub<", b.Html);
            // Sub-accounts are ticked by their id in the login table, not by user name.
            string id = site.Sql("select id from login where username='am_sub'");
            // key is sent again so the list shown after the delete keeps the same search.
            Tick(b, "btndel", new Dictionary<string, string> { { "key", "am_sub" } }, id);
            Assert.DoesNotContain(">am_sub<", b.Html);
            Assert.False(site.Browser().Login("am_sub", "subpass1"));
            // Only the sub-account row is removed; the main account still logs in with its default
            // password.
            Assert.True(site.Browser().Login("am_sub", "secret1"));
        }

        [Fact]
        public void SharedFolderIsPinnedShowsItsFilesAndIsUnshared()
        {
            Browser user = site.NewUser("am_share");
            Directory.CreateDirectory(UserFolder("am_share") + "/am_pub");
            File.WriteAllText(UserFolder("am_share") + "/am_pub/notes.txt", "shared");
            user.Get("ContentPane.aspx?path=/");
            // share.x and share.y stand for a click on the share image button, with the folder
            // ticked as ",/am_pub/".
            user.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/am_pub/" }, { "share.x", "1" }, { "share.y", "1" } });
            user.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "TextBox3", "" }, { "uploadcode", "" } }, "Button3");
            // The share is a row in allpath, and its id is what the admin pages tick.
            string id = site.Sql("select id from allpath where username='am_share' and dirname='am_pub'");

            Browser b = Admin(site);
            b.Get("admin/Admin_sharemanage.aspx");
            b.Post(new Dictionary<string, string> { { "key", "am_pub" } }, "Button2");
            // The admin list links to the share's files with the path URL-encoded, so "/am_pub/"
            // becomes %2fam_pub%2f.
            Assert.Contains("admin_share_file.aspx?username=am_share&path=%2fam_pub%2f", b.Html);
            Tick(b, "btnlock", new Dictionary<string, string> { { "key", "am_pub" } }, id);
            // top is bracketed because it is an SQL keyword. It reads 1 once btnlock has pinned
            // the share.
            Assert.Equal("1", site.Sql("select [top] from allpath where id=" + id));

            Assert.Contains("notes.txt", b.Get("admin/admin_share_file.aspx?username=am_share&path=%2fam_pub%2f"));

            b.Get("admin/Admin_sharemanage.aspx");
            // The list is loaded again without a key, so the share is found in the full list and
            // ticked by id.
            Tick(b, "btncancel", id);
            Assert.DoesNotContain("am_pub", b.Html);
            // Cancelling removes the allpath row, not just a flag.
            Assert.Equal("0", site.Sql("select count(*) from allpath where id=" + id));
        }

        [Fact]
        public void AdministratorWithoutShareRightsCannotCancelAShare()
        {
            Browser user = site.NewUser("am_keep");
            Directory.CreateDirectory(UserFolder("am_keep") + "/am_kept");
            user.Get("ContentPane.aspx?path=/");
            user.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/am_kept/" }, { "share.x", "1" }, { "share.y", "1" } });
            user.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "TextBox3", "" }, { "uploadcode", "" } }, "Button3");
            string id = site.Sql("select id from allpath where username='am_keep' and dirname='am_kept'");
            // An empty id would mean the share was never made, and the refusal check below would
            // then prove nothing.
            Assert.NotEqual("", id);

            // A non-super admin with flag b5, which the test expects to lack share rights.
            site.Sql("insert into admin (adminname, adminpass, isadmin, flag) values ('am_levels', '" + Md5("levels1") + "', '0', 'b5')");
            Browser b = site.Admin("am_levels", "levels1");
            Assert.Contains("您没有此项管理权限", b.Get("admin/Admin_sharemanage.aspx"));
            // Posts the cancel straight away with an empty __VIEWSTATE. The server must refuse it
            // even though the page itself was refused.
            Tick(b, "btncancel", new Dictionary<string, string> { { "__VIEWSTATE", "" } }, id);
            Assert.Contains("您没有此项管理权限", b.Html);
            // The share row is still there after the refused cancel.
            Assert.Equal("1", site.Sql("select count(*) from allpath where id=" + id));
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and returns uppercase hex without dashes. BitConverter
        /// gives "AB-CD-…", and removing the dashes leaves 32 characters. Admin rows are inserted
        /// with passwords in this form.
        /// </summary>
        static string Md5(string s)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
        }

        [Fact]
        public void SharedNamesShowAsTextAndTheirFilesDownload()
        {
            Browser user = site.NewUser("am_names");
            // The folder name holds &, < and >, which must be HTML-encoded wherever the admin
            // pages show it.
            string dir = UserFolder("am_names") + "/R&D <x>";
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "/a&b <c>.txt", "ab");
            // The + in 1+1.txt must survive URL encoding as %2b in the download link, or else it
            // would be read back as a space.
            File.WriteAllText(dir + "/1+1.txt", "two");
            // The shortcut's URL holds double quotes. In an href they must become &quot; so they
            // cannot end the attribute.
            File.WriteAllText(dir + "/site.url", "[InternetShortcut]\r\nURL=http://example.com/say\"hi\"");
            user.Get("ContentPane.aspx?path=/");
            user.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/R&D <x>/" }, { "share.x", "1" }, { "share.y", "1" } });
            user.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "TextBox3", "" }, { "uploadcode", "" } }, "Button3");
            // The subfolder is created after the first share. It is then shared on its own, so the
            // search by "R&D" must list both shares.
            Directory.CreateDirectory(dir + "/R&D sub");
            user.Get("ContentPane.aspx?path=" + HttpUtility.UrlEncode("/R&D <x>/"));
            user.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/R&D <x>/R&D sub/" }, { "share.x", "1" }, { "share.y", "1" } });
            user.Post(new Dictionary<string, string> { { "RadioButtonList1", "2" }, { "TextBox3", "" }, { "uploadcode", "" } }, "Button3");
            // The note is written straight into the table with markup in it, so the file page must
            // encode a stored note too, not only names.
            site.Sql("update allpath set note='R&D <notes>' where username='am_names' and filename='a&b <c>.txt'");

            Browser b = Admin(site);
            b.Get("admin/Admin_sharemanage.aspx");
            b.Post(new Dictionary<string, string> { { "key", "R&D" } }, "Button2");
            // The name shows encoded inside the link text. The check that follows confirms that no
            // raw "<x>" appears anywhere in the page.
            Assert.Contains(">R&amp;D &lt;x&gt;</a>", b.Html);
            Assert.Contains(">R&amp;D sub</a>", b.Html);
            Assert.DoesNotContain("<x>", b.Html);

            string files = b.Get("admin/admin_share_file.aspx?username=am_names&path=" + HttpUtility.UrlEncode("/R&D <x>/"));
            Assert.Contains(">a&amp;b &lt;c&gt;.txt</a>", files);
            Assert.Contains("R&amp;D &lt;notes&gt;", files);
            Assert.Contains("href=\"http://example.com/say&quot;hi&quot;\"", files);
            Assert.DoesNotContain("<c>", files);
            Assert.DoesNotContain("<notes>", files);
            Assert.DoesNotContain("<x>", files);
            // Pulls the download link for 1+1.txt from the single-quoted href, then HTML-decodes
            // it so any &amp; in the query string becomes & before the link is fetched.
            string link = HttpUtility.HtmlDecode(Regex.Match(files, "href='(admin_share_file.aspx\\?down=ok[^']*1%2b1.txt)'").Groups[1].Value);
            // The link is relative to the admin folder, hence the admin/ prefix. The body must be
            // the file's text "two".
            Assert.Equal("two", b.Get("admin/" + link));
        }

        [Fact]
        public void CancelledPickCodeFetchesNothing()
        {
            Browser user = site.NewUser("am_pick");
            File.WriteAllText(UserFolder("am_pick") + "/report.txt", "picked");
            user.Get("ContentPane.aspx?path=/");
            // code.x and code.y stand for a click on the pick-code image button for the ticked
            // file.
            user.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/report.txt" }, { "code.x", "1" }, { "code.y", "1" } });
            user.Post(new Dictionary<string, string> { { "pickcode", "48151623" } }, "Submit2");
            Browser visitor = site.Browser();
            visitor.Get("pick.aspx");
            visitor.Post(new Dictionary<string, string> { { "code", "48151623" } }, "Button1");
            // Before cancelling, a visitor who enters the code sees the file.
            Assert.Contains("report.txt", visitor.Html);
            // a file in a folder whose name holds markup: the list shows the name as text
            Directory.CreateDirectory(UserFolder("am_pick") + "/d <z>");
            File.WriteAllText(UserFolder("am_pick") + "/d <z>/memo <z>.txt", "memo");
            user.Get("ContentPane.aspx?path=" + HttpUtility.UrlEncode("/d <z>/"));
            user.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",/d <z>/memo <z>.txt" }, { "code.x", "1" }, { "code.y", "1" } });
            user.Post(new Dictionary<string, string> { { "pickcode", "27182818" } }, "Submit2");

            Browser b = Admin(site);
            b.Get("admin/admin_pick.aspx");
            b.Post(new Dictionary<string, string> { { "key", "am_pick" } }, "Button2");
            Assert.Contains("48151623", b.Html);
            Assert.Contains("/d &lt;z&gt;/", b.Html);
            Assert.DoesNotContain("<z>", b.Html);
            // The pick code is ticked by the allpath id found through its code, with key resent so
            // the list keeps its search.
            Tick(b, "btncancel", new Dictionary<string, string> { { "key", "am_pick" } }, site.Sql("select id from allpath where pickcode='48151623'"));
            Assert.DoesNotContain("48151623", b.Html);

            visitor.Get("pick.aspx");
            visitor.Post(new Dictionary<string, string> { { "code", "48151623" } }, "Button1");
            Assert.DoesNotContain("report.txt", visitor.Html);
            // Even a hand-built download address carrying the cancelled code must not return the
            // file's text.
            Assert.DoesNotContain("picked", visitor.Get("pick.aspx?down=ok&filename=report.txt&filepath=am_pick%2freport.txt&code=48151623"));
        }

        [Fact]
        public void OrderMarkedDoneCountsInThePaidTotal()
        {
            Browser user = site.NewUser("am_buyer");
            user.Get("pay.aspx");
            // Buys the VIP level by its Level id with a paid count of 2.
            user.Post(new Dictionary<string, string> { { "rad", site.Sql("select id from Level where level='VIP'") }, { "paycount", "2" }, { "payuser", "am_buyer" } }, "Submit1");
            string id = site.Sql("select id from ord where username='am_buyer'");

            Browser b = Admin(site);
            b.Get("admin/admin_ord.aspx");
            // paid is copied for each post because Tick writes HdnSelectedValues into the
            // dictionary it gets; the copies keep that from leaking into paid.
            var paid = new Dictionary<string, string> { { "key", "am_buyer" }, { "state", "1" } };
            b.Post(new Dictionary<string, string>(paid), "Button2");
            // Before the order is marked done, the paid total for this search is 0.
            Assert.Contains("<span id=\"sum\">0</span>", b.Html);
            Tick(b, "btnunlock", new Dictionary<string, string>(paid), id);
            Assert.Equal("1", site.Sql("select done from ord where id=" + id));
            Assert.Contains(">am_buyer<", b.Html);
            // Once done, the order counts in the paid total: 20 for two units of VIP.
            Assert.Contains("<span id=\"sum\">20</span>", b.Html);
        }

        [Fact]
        public void DownloadLogIsReadAndPurgedAfterTheConfiguredDays()
        {
            Browser user = site.NewUser("am_down");
            File.WriteAllText(UserFolder("am_down") + "/song.txt", "la la la");
            user.Get("ContentPane.aspx?path=/");
            // The user's listing carries a download link for song.txt. It is HTML-decoded before
            // use, and fetching it writes the download log row.
            string link = HttpUtility.HtmlDecode(Regex.Match(user.Html, "href='(ContentPane.aspx\\?down=ok[^']*song.txt[^']*)'").Groups[1].Value);
            Assert.Equal("la la la", user.Get(link));

            Browser b = Admin(site);
            b.Get("admin/admin_downcount.aspx");
            b.Post(new Dictionary<string, string> { { "username", "am_down" }, { "typesel", "0" } }, "Button2");
            Assert.Contains("am_down/song.txt", b.Html);
            // "la la la" is 8 characters, so the logged total for the user is 8 bytes.
            Assert.Contains("<span id=\"sum\">8 Byte</span>", b.Html);

            // Downcount in config is the number of days the log keeps entries.
            int days = int.Parse(site.Sql("select Downcount from config"));
            // Moves the entries one day past that limit using SQLite's datetime modifiers. For
            // example, a Downcount of 7 gives '-8 days'.
            site.Sql("update DownShow set DownTime=datetime('now','localtime','-" + (days + 1) + " days') where UserName='am_down'");
            // Loading the log page again is what purges the old entries, with no search posted.
            b.Get("admin/admin_downcount.aspx");
            Assert.DoesNotContain("am_down/song.txt", b.Html);
            // The rows are deleted from DownShow, not just hidden from the page.
            Assert.Equal("0", site.Sql("select count(*) from DownShow where UserName='am_down'"));
        }

        [Fact]
        public void UserMovedIntoAStorageGroupAndBackKeepsTheFiles()
        {
            Browser u = site.NewUser("am_move");
            u.Get("upload.aspx?Path=/");
            // Uploads kept.txt through the upload page, so the file gets there through the site as
            // a user's would.
            u.PostFiles(new Dictionary<string, string> { { "__EVENTTARGET", "btn_upload" } }, "m_file", new Dictionary<string, byte[]> { { "kept.txt", System.Text.Encoding.ASCII.GetBytes("kept") } });
            string group = site.Dir + "/am_group/";
            site.Sql("insert into team (Team, TeamMemo, TeamPath, TeamFolder, TeamURL, TeamHide) values ('am_G2', '', '" + group + "', '', '', '')");

            Browser b = Admin(site);
            // Moves the user into am_G2 and then back to no group, checking the file after each
            // save.
            foreach (string team in new[] { "am_G2", "不指定" })
            {
                b.Get("admin/admin_edituser.aspx?username=am_move");
                // The form is posted with every field filled in, and only team changes between the
                // two rounds.
                b.Post(new Dictionary<string, string> { { "email", "am_move@example.com" }, { "enddate", "" }, { "money", "0" }, { "jf", "0" }, { "level", "Free" },
                    { "team", team }, { "cxnum", "0" }, { "umark", "1" }, { "ulock", "0" }, { "sex", "男" }, { "allowadd", "1" }, { "allowly", "1" } }, "Button1");
                // In am_G2 the user's folder is the group path plus the user name; back without a
                // group it is the default user folder.
                Assert.Equal("kept", File.ReadAllText((team == "am_G2" ? group + "am_move" : UserFolder("am_move")) + "/kept.txt"));
                // The user's own listing must find the file wherever the folder now is.
                Assert.Contains("kept.txt", u.Get("ContentPane.aspx?Path=/"));
            }
            // Moving back must not leave a stray userfiles folder under the admin folder.
            Assert.False(Directory.Exists(site.Dir + "/admin/userfiles"));
        }
    }
}

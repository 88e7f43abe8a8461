/*
 * Drives the site's FTP features through the pages and then checks the database. Users moved to an
 * FTP-enabled level open an account, which becomes a row in UserAccounts. The administrator lists,
 * searches, locks, deletes and edits those rows, and the upload plug-in's settings are saved, read
 * back, handed encrypted to the uploader and used by the pro Ajax method to record files. Each
 * check goes through site.Sql, whose answer joins a row's columns with "|" and rows with newlines.
 * The helpers keep the order the pages need: FtpUser makes the level once before moving a user,
 * and SaveSettings runs the plug-in's setup page before posting its form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// In the "site" collection, xUnit runs these tests one at a time with the other classes of
    /// that collection, all sharing the Site given to the constructor. The database is kept between
    /// tests, so each test uses its own user names.
    /// </summary>
    [Collection("site")]
    public class FtpTests
    {
        readonly Site site;
        public FtpTests(Site site) { this.site = site; }

        [Fact]
        public void UserMakesAnFtpAccountForHisSpace()
        {
            Browser b = FtpUser("ftp_own");
            b.Get("mysetup.aspx");
            // Opening the account is a link postback, so it is sent as an __EVENTTARGET of setftp
            // with an empty argument rather than as a button.
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", "setftp" }, { "__EVENTARGUMENT", "" } });
            string home = site.Sql("select HomeDir from UserAccounts where UserName='ftp_own'");
            // The home folder is a Windows path ending in userfiles and the user's name, with
            // backslashes.
            Assert.EndsWith("\\userfiles\\ftp_own", home);
            // Access holds the home folder and the rights letters, joined by "|".
            Assert.Equal(home + "|RWAMLCDP", site.Sql("select Access from UserAccounts where UserName='ftp_own'"));
            // QuotaMax is the level's 500 M in bytes: 500 × 1024 × 1024 = 524288000. Quota is on
            // and the account is not disabled.
            Assert.Equal("ftp_lv|1|524288000.0|0|1980-01-01 00:00:00", site.Sql("select Groups, QuotaEnable, QuotaMax, Disable, Expiration from UserAccounts where UserName='ftp_own'"));
            // The FTP password is checked against the password the user registered with.
            Assert.True(ServU("ftp_own", "secret1"));
            Assert.Contains("FTP地址：127.0.0.1", b.Get("mysetup.aspx"));
            // Once the account exists, the page shows the FTP address and no longer offers the
            // link that opens an account.
            Assert.DoesNotContain("开通FTP帐号", b.Html);
        }

        [Fact]
        public void FtpPasswordFollowsTheSitePassword()
        {
            Browser b = FtpUser("ftp_pass");
            b.Get("mysetup.aspx");
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", "setftp" }, { "__EVENTARGUMENT", "" } });
            b.Get("regedit.aspx");
            // Changing the site password on regedit.aspx must also change the password stored in
            // the FTP row.
            b.Post(new Dictionary<string, string> { { "Password1", "other22" }, { "Password2", "other22" }, { "email", "ftp_pass@example.com" } }, "Submit1");
            Assert.True(ServU("ftp_pass", "other22"));
        }

        [Fact]
        public void AdminListsSearchesLocksAndDeletesFtpAccounts()
        {
            // Two accounts are made so the search can be shown to leave one of them out.
            foreach (string name in new[] { "ftp_del1", "ftp_del2" })
            {
                Browser u = FtpUser(name);
                u.Get("mysetup.aspx");
                u.Post(new Dictionary<string, string> { { "__EVENTTARGET", "setftp" }, { "__EVENTARGUMENT", "" } });
            }
            Browser a = Admin();
            a.Get("admin/admin_ftpuser.aspx");
            Assert.Contains("ftp_del1", a.Html);
            Assert.Contains("ftp_del2", a.Html);
            // Button2 searches by the key, and only the matching row should stay listed with its
            // edit link.
            a.Post(new Dictionary<string, string> { { "key", "ftp_del2" } }, "Button2");
            Assert.Contains("admin_editftp.aspx?username=ftp_del2", a.Html);
            Assert.DoesNotContain("ftp_del1", a.Html);
            // HdnSelectedValues holds the checked names, each preceded by a comma. Locking sets
            // Disable to 1.
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",ftp_del2" } }, "btnlock");
            Assert.Equal("1", site.Sql("select Disable from UserAccounts where UserName='ftp_del2'"));
            // Deleting removes only the selected row, and the other account is kept.
            a.Post(new Dictionary<string, string> { { "HdnSelectedValues", ",ftp_del2" } }, "btndelete");
            Assert.Equal("0", site.Sql("select count(*) from UserAccounts where UserName='ftp_del2'"));
            Assert.Equal("1", site.Sql("select count(*) from UserAccounts where UserName='ftp_del1'"));
        }

        [Fact]
        public void AdminEditsAnFtpAccount()
        {
            Browser u = FtpUser("ftp_edit");
            u.Get("mysetup.aspx");
            u.Post(new Dictionary<string, string> { { "__EVENTTARGET", "setftp" }, { "__EVENTARGUMENT", "" } });
            Browser a = Admin();
            a.Get("admin/admin_editftp.aspx?username=ftp_edit");
            // Fields reads the form's current values, so the post sends every field back with only
            // the changed ones overwritten.
            Dictionary<string, string> f = a.Fields();
            Assert.Equal("ftp_lv", f["Groups"]);
            f["HomeDir"] = "/srv/ftp/ftp_edit";
            f["MaxUsers"] = "3";
            f["Expiration"] = "2030-06-01";
            f["QuotaEnable"] = "0";
            f["MaxUp"] = "2048";
            a.Post(f, "Button1");
            // After saving, the page leads back to the account list.
            Assert.Contains("admin_ftpuser.aspx", a.Html);
            // The date is stored with a midnight time. Quota is now off, and Disable stays 0.
            Assert.Equal("/srv/ftp/ftp_edit|3|2030-06-01 00:00:00|0|2048|0",
                site.Sql("select HomeDir, MaxUsers, Expiration, QuotaEnable, MaxUp, Disable from UserAccounts where UserName='ftp_edit'"));
        }

        [Fact]
        public void PluginInstallsAndItsSettingsAreSavedAndReadBack()
        {
            // The first visit installs the plug-in. The second visit must still report success
            // while leaving a single PlugIn row.
            site.Browser().Get("plugin_ftpupload_setup.aspx");
            Assert.Contains("安装成功", site.Browser().Get("plugin_ftpupload_setup.aspx"));
            Assert.Equal("1", site.Sql("select count(*) from PlugIn where Page='admin_plugin_ftpupload.aspx'"));

            Browser a = Admin();
            a.Get("admin/admin_plugin_ftpupload.aspx");
            // With no id in the query, the form saves the site-wide settings.
            a.Post(new Dictionary<string, string> { { "ip", "192.0.2.1" }, { "port", "21" }, { "username", "up" }, { "password", "pw1" } }, "Submit1");
            // A storage group row is inserted directly so that its own settings can be saved
            // through "?id=ftp_G".
            site.Sql("insert into team (Team, TeamPath) values ('ftp_G', '')");
            SaveSettings(a, "?id=ftp_G");
            a.Get("admin/admin_plugin_ftpupload.aspx");
            Dictionary<string, string> f = a.Fields();
            // Saving the group's settings must leave the site-wide values as they were.
            Assert.Equal("192.0.2.1|21|up|pw1", f["ip"] + "|" + f["port"] + "|" + f["username"] + "|" + f["password"]);
            a.Get("admin/admin_plugin_ftpupload.aspx?id=ftp_G");
            f = a.Fields();
            Assert.Equal("192.0.2.2|2121|tu|tp", f["ip"] + "|" + f["port"] + "|" + f["username"] + "|" + f["password"]);
            // A group's settings are kept in team.ftpconfig as four values joined by backticks.
            Assert.Equal("192.0.2.2`2121`tu`tp", site.Sql("select ftpconfig from team where Team='ftp_G'"));
            // installed again after its row was lost, the plug-in's row comes back
            site.Sql("delete from PlugIn");
            site.Browser().Get("plugin_ftpupload_setup.aspx");
            Assert.Equal("1", site.Sql("select count(*) from PlugIn where Page='admin_plugin_ftpupload.aspx'"));
        }

        [Fact]
        public void FtpUploadHandsTheUploaderItsSettingsEncrypted()
        {
            // Site-wide settings are saved first. This user is in no group, so the uploader should
            // receive those values.
            SaveSettings(Admin());
            Browser b = site.NewUser("ftp_up");
            // upload.aspx comes first because ftpupload.aspx takes the folder and the allowed size
            // from it (see FtpPagesKeepTheirRightsAndSteps).
            b.Get("upload.aspx?Path=/");
            b.Get("ftpupload.aspx");
            // The page carries its settings as upper-case hex in the hidden "para" field.
            // Decrypted, they are "|"-separated: server, port, login, password, the user's folder,
            // the file size limit in K, and further fields.
            string para = Regex.Match(b.Html, "name=\"para\" value=\"([0-9A-F]+)\"").Groups[1].Value;
            // Free level: 100 M a file, within 1000 M of space: 102400 K
            Assert.StartsWith("192.0.2.2|2121|tu|tp|/ftp_up/|102400|0|asp|", AesDecrypt(para));
        }

        [Fact]
        public void ProRecordsWhatArrivedInTheUsersFolder()
        {
            SaveSettings(Admin());
            Browser b = site.NewUser("ftp_pro");
            b.Get("upload.aspx?Path=/");
            b.Get("ftpupload.aspx");
            // Files are written straight into the user's folder, as if they had arrived by FTP,
            // and pro is then asked to record them.
            string home = site.Dir + "/userfiles/ftp_pro/";
            // 1536 K is 1536 × 1024 = 1572864 bytes, the size expected in the record.
            File.WriteAllBytes(home + "big.bin", new byte[1536 * 1024]);
            Directory.CreateDirectory(home + "docs");
            File.WriteAllText(home + "docs/a.txt", "hello");
            Assert.Equal("{\"value\":null}", Pro(b, "C:\\upload\\big.bin", "/"));
            // A name ending in "/" is taken as a folder. Its contents are recorded too, as the row
            // for docs/a.txt (5 bytes) shows.
            Assert.Equal("{\"value\":null}", Pro(b, "docs/", "/"));
            // Rows are the folder position, the name (file or folder, whichever is set) and the
            // size, sorted by position then name.
            Assert.Equal("/|big.bin|1572864\n/|docs|0\n/docs/|a.txt|5",
                site.Sql("select Postion, coalesce(FileName,'') || coalesce(DirName,''), FileSize from AllPath where UserName='ftp_pro' order by 1, 2"));
            // Recording the files also updates the user's used space in reg.
            Assert.Equal("1", site.Sql("select spacetotal from reg where uusername='ftp_pro'"));
            // Recorded files appear in the user's own listing.
            b.Get("ContentPane.aspx?Path=/");
            Assert.Contains("big.bin", b.Html);
            Assert.Contains("docs", b.Html);
            // a folder named without a closing slash, and a file of 3 G (sparse), are recorded with their name and size
            Directory.CreateDirectory(home + "pics");
            // SetLength makes a 3 << 30 = 3221225472 byte file without writing data. That is above
            // Int32.MaxValue, so the size must be kept as a long.
            using (FileStream huge = File.Create(home + "huge.iso")) huge.SetLength(3L << 30);
            Pro(b, "C:\\upload\\pics", "/");
            Pro(b, "C:\\upload\\huge.iso", "/");
            // The query shows DirName when it is set, and otherwise FileName|FileSize. Ordering by
            // id puts the folder, recorded first, before the file.
            Assert.Equal("pics\nhuge.iso|3221225472", site.Sql("select coalesce(nullif(DirName,''), FileName || '|' || FileSize) from AllPath where UserName='ftp_pro' and (DirName='pics' or FileName='huge.iso') order by id"));
        }

        [Fact]
        public void ProRecordsNothingInAnotherUsersFolderThatTakesNoUploads()
        {
            SaveSettings(Admin());
            Browser b = site.NewUser("ftp_pro2");
            site.NewUser("ftp_else");
            File.WriteAllText(site.Dir + "/userfiles/ftp_else/mine.txt", "not shared");
            // by the path of the other's folder, and as an outside uploader naming the other as the space's owner
            Pro(b, "mine.txt", "ftp_else/");
            // The extra cookies are sent alongside the browser's own login cookies.
            Pro(b, "mine.txt", "/", "outcook=1", "myusername=ftp_else");
            // or through a parent folder written with a backslash
            Pro(b, "mine.txt", "/..\\ftp_else/");
            // None of the three ways may record the file, under either user.
            Assert.Equal("0", site.Sql("select count(*) from AllPath where UserName in ('ftp_else','ftp_pro2') and FileName='mine.txt'"));
        }

        [Fact]
        public void FtpPagesKeepTheirRightsAndSteps()
        {
            Browser free = site.NewUser("ftp_free");
            // A user at the Free level is not offered an FTP account.
            Assert.DoesNotContain("开通FTP帐号", free.Get("mysetup.aspx"));
            // the uploader's settings come only after upload.aspx has worked out the folder and the size allowed
            free.Get("ftpupload.aspx");
            // Without the earlier upload.aspx visit, the page reports an upload parameter error
            // instead of settings.
            Assert.Contains("上传参数错误", free.Html);
            // the plug-in's settings are for the administrator
            Browser guest = site.Browser();
            guest.Get("admin/admin_plugin_ftpupload.aspx");
            // A visitor who is not logged in is sent to the admin login page, and the settings
            // form is not shown.
            Assert.Contains("admin/index.aspx", guest.Url);
            Assert.DoesNotContain("name=\"ip\"", guest.Html);
        }

        // ---- helpers

        /// <summary>A new user moved by the administrator to the level ftp_lv (500 M, FTP allowed), made through the admin pages once.</summary>
        Browser FtpUser(string name)
        {
            Browser u = site.NewUser(name);
            Browser a = Admin();
            // The level is added only when missing. The first caller makes it, and later callers
            // reuse it, since the database outlives each test.
            if (site.Sql("select count(*) from Level where level='ftp_lv'") == "0")
            {
                a.Get("admin/admin_level_add.aspx");
                var f = new Dictionary<string, string> { { "level", "ftp_lv" }, { "sm", "FTP" }, { "spacesize", "500" }, { "uploadsize", "50" }, { "enddate", "0" }, { "money", "0" },
                    { "FriendCount", "0" }, { "LyCount", "0" }, { "SmsCount", "0" }, { "rate", "0" }, { "maxdown", "0" }, { "order", "5" }, { "outlink", "1" }, { "ftp", "on" }, { "tools", "on" } };
                // All thirteen limit checkboxes are ticked.
                for (int i = 1; i <= 13; i++) f["limit" + i] = "on";
                a.Post(f, "Submit1");
            }
            // The user's edit form is read whole and posted back with only the level changed.
            a.Get("admin/admin_edituser.aspx?username=" + name);
            Dictionary<string, string> fields = a.Fields();
            fields["level"] = "ftp_lv";
            a.Post(fields, "Button1");
            Assert.Equal("ftp_lv", site.Sql("select level from reg where uusername='" + name + "'"));
            return u;
        }

        /// <summary>Installs the plug-in and saves its settings: the site's (query "") or a storage group's ("?id=group").</summary>
        void SaveSettings(Browser admin, string query = "")
        {
            // The setup page is visited before each save, so the plug-in row exists even when this
            // is the first test to run.
            site.Browser().Get("plugin_ftpupload_setup.aspx");
            admin.Get("admin/admin_plugin_ftpupload.aspx" + query);
            admin.Post(new Dictionary<string, string> { { "ip", "192.0.2.2" }, { "port", "2121" }, { "username", "tu" }, { "password", "tp" } }, "Submit1");
        }

        /// <summary>Logs in at admin/index.aspx as admin/admin888, reading the captcha from its cookie.</summary>
        Browser Admin()
        {
            Browser a = site.Admin();
            // site.Admin does the login. Landing on admin_index.aspx shows that it worked.
            Assert.Contains("admin_index.aspx", a.Html);
            return a;
        }

        /// <summary>The Serv-U password in the account row: two letters, then upper-case MD5 of those letters and the password.</summary>
        bool ServU(string name, string password)
        {
            string stored = site.Sql("select Password from UserAccounts where UserName='" + name + "'");
            using (MD5 md5 = MD5.Create())
                return stored.Length == 34 && stored.Substring(2) == BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(stored.Substring(0, 2) + password))).Replace("-", "");
        }

        /// <summary>Calls ftpupload's Ajax method pro as the page's script does (JSON POST to the AjaxPro handler), with the browser's cookies.</summary>
        string Pro(Browser b, string str, string path, params string[] more)
        {
            Uri site1 = new Uri("http://127.0.0.1:" + site.Port + "/");
            CookieContainer jar = new CookieContainer();
            // Only the session and login cookies the browser holds are copied, so the Ajax call
            // runs as that user.
            foreach (string n in new[] { "ASP.NET_SessionId", "username", "password" })
                if (b.Cookie(n) != null) jar.Add(site1, new Cookie(n, b.Cookie(n)));
            // Extra cookies are given as "name=value" strings.
            foreach (string c in more) jar.Add(site1, new Cookie(c.Split('=')[0], c.Split('=')[1]));
            using (HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = jar }))
            {
                string json = "{\"str\":\"" + HttpUtility.JavaScriptStringEncode(str) + "\",\"path\":\"" + HttpUtility.JavaScriptStringEncode(path) + "\"}";
                HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, new Uri(site1, "ajaxpro/Webdisk.ftpupload,Webdisk.ashx?method=pro"));
                m.Content = new StringContent(json, Encoding.UTF8, "application/json");
                // The method is named in the X-AjaxPro-Method header, as well as in the query, the
                // way the page's script sends it.
                m.Headers.Add("X-AjaxPro-Method", "pro");
                return http.SendAsync(m).Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>The CACECS stand-in's AES: 128 bits, key 'YOUR_AES_KEY' zero-padded, CBC with a zero IV (the text here is ASCII).</summary>
        static string AesDecrypt(string hex)
        {
            using (Aes aes = Aes.Create())
            {
                // The key text is copied into a 16-byte array, so a shorter text is filled out to
                // AES-128 length with zero bytes.
                byte[] key = new byte[16];
                Encoding.ASCII.GetBytes("YOUR_AES_KEY").CopyTo(key, 0);
                aes.Key = key;
                aes.IV = new byte[16];
                // Aes.Create defaults to CBC with PKCS7 padding, which TransformFinalBlock
                // removes. hex.Length / 2 is the number of cipher bytes.
                return Encoding.ASCII.GetString(aes.CreateDecryptor().TransformFinalBlock(Hex(hex), 0, hex.Length / 2));
            }
        }

        /// <summary>
        /// Reads two hex digits per byte, so "0A1F" gives 0x0A and 0x1F. A trailing odd digit is
        /// dropped by the halving.
        /// </summary>
        static byte[] Hex(string hex)
        {
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return b;
        }
    }
}

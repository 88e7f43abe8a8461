/*
 * Tests account pages by driving the running site through Browser objects and checking the reg
 * table with site.Sql. They cover registration, mail validation, login with remembered cookies and
 * the captcha, profile edits, password recovery, and the reg1.aspx and EditPass.aspx calls made
 * from other programs. Tests that turn on admin settings do so through SetConfig and switch them
 * back in a finally block, because the settings are shared by every test that uses the same site.
 * Mail is read from an Smtp object created before the post that sends it. Location uses its own
 * HttpClient so that a redirect is reported instead of followed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>
    /// Tests of one xUnit collection do not run in parallel with each other. That matters here
    /// because several tests change site-wide admin settings for a while.
    /// </summary>
    [Collection("site")]
    public class AccountTests
    {
        readonly Site site;
        public AccountTests(Site site) { this.site = site; }

        [Fact]
        public void RegisterThenRegisteringTheSameNameAgainIsRefused()
        {
            site.NewUser("acc_reg");
            // A fresh user is expected to have three columns: level Free, an empty team, and umark
            // 1.
            Assert.Equal("Free||1", site.Sql("select level, team, umark from reg where uusername='acc_reg'"));
            Browser b = site.Browser();
            b.Get("reg.aspx");
            // This repeats the name that NewUser just registered. The page must answer with an
            // alert and leave exactly one row.
            b.Post(new Dictionary<string, string> { { "username", "acc_reg" }, { "Password1", "other12" }, { "Password2", "other12" }, { "email", "x@example.com" }, { "sex", "男" } }, "Submit1");
            Assert.Contains("alert(", b.Html);
            Assert.Equal("1", site.Sql("select count(*) from reg where uusername='acc_reg'"));
        }

        [Fact]
        public void WithMailValidationAMailAddressAlreadyUsedIsRefusedAlsoWhenTheBrowserRegisteredBefore()
        {
            site.NewUser("acc_dup1");
            Browser admin = site.Admin();
            // dupregtime is set to 1 together with mailval, so the cookie below must show an older
            // registration. With that, only the reused mail address remains as a reason to refuse.
            SetConfig(admin, new Dictionary<string, string> { { "mailval", "1" }, { "dupregtime", "1" } });
            try
            {
                Browser b = site.Browser();
                b.Get("reg.aspx");
                // this browser registered an hour ago: the time between two registrations has passed
                AddCookie(b, "reg", Site.Des(System.DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), true));
                b.Post(new Dictionary<string, string> { { "username", "acc_dup2" }, { "Password1", "secret1" }, { "Password2", "secret1" }, { "email", "acc_dup1@example.com" }, { "sex", "男" } }, "Submit1");
            }
            finally { SetConfig(admin, new Dictionary<string, string> { { "mailval", "0" }, { "dupregtime", "0" } }); }
            Assert.Equal("0", site.Sql("select count(*) from reg where uusername='acc_dup2'"));
        }

        [Fact]
        public void MailValidationLinkFromAPageWithAQueryValidatesTheAccountAndCreditsTheReferrer()
        {
            site.NewUser("acc_ref");
            Browser admin = site.Admin();
            // The last assertion expects acc_ref's jf to be exactly 5. So a fresh user must start
            // at 0 and be credited once, when acc+val validates.
            SetConfig(admin, new Dictionary<string, string> { { "mailval", "1" }, { "jf_tj", "5" } });
            string mail, validated;
            Match link;
            try
            {
                // The Smtp is created before the registering post so that its Message holds the
                // mail that this post sends.
                Smtp smtp = new Smtp();
                Browser b = site.Browser();
                // The page address carries a query, and the name acc+val contains a plus. The link
                // in the mail has to survive both for validation to find the account.
                b.Get("reg.aspx?step=3");
                b.Post(new Dictionary<string, string> { { "username", "acc+val" }, { "Password1", "secret1" }, { "Password2", "secret1" }, { "email", "acc_val@example.com" }, { "sex", "男" }, { "tjuser", "acc_ref" } }, "Submit1");
                mail = smtp.Message;
                // The lazy \S+? stops at the first passcode= followed by digits. mail ?? "" covers
                // the case where no mail came. A failed match leaves validated empty, and the next
                // assertion then prints the mail.
                link = Regex.Match(mail ?? "", @"http://\S+?passcode=\d+");
                validated = link.Success ? site.Browser().Get(link.Value) : "";
            }
            finally { SetConfig(admin, new Dictionary<string, string> { { "mailval", "0" }, { "jf_tj", "0" } }); }
            Assert.True(link.Success, mail);
            Assert.Contains("帐号激活成功", validated);
            Assert.Equal("1", site.Sql("select umark from reg where uusername='acc+val'"));
            Assert.Equal("5", site.Sql("select jf from reg where uusername='acc_ref'"));
        }

        [Fact]
        public void WrongPasswordIsRefusedAndRememberedLoginComesBack()
        {
            Browser b = site.NewUser("acc_login");
            Browser wrong = site.Browser();
            wrong.Login("acc_login", "wrong99");
            Assert.Contains("message_err.aspx", wrong.Url);

            // back holds b's username and password cookies. index.aspx is expected to send the
            // frame to webfile.aspx, and right.aspx is expected to show the user's name.
            Browser back = b.WithCookies("username", "password");
            back.Get("index.aspx");
            Assert.Contains("window.parent.location='webfile.aspx'", back.Html);
            Assert.Contains("acc_login", back.Get("right.aspx"));
            Assert.Contains("index.aspx", site.Browser().Get("right.aspx") + site.Browser().Url);
        }

        [Fact]
        public void WithTheLoginCaptchaOnAWrongCodeIsRefusedTheSameWayWhateverThePassword()
        {
            site.NewUser("acc_code", "right11");
            Browser admin = site.Admin();
            // ValidateCode set to on adds the captcha to the login box. Each LoginWithCode call
            // below uses a new browser, so each one gets its own captcha cookie.
            SetConfig(admin, new Dictionary<string, string> { { "ValidateCode", "on" } });
            string rightPassword, wrongPassword, rightCode;
            try
            {
                rightPassword = LoginWithCode(site.Browser(), "acc_code", "right11", false);
                wrongPassword = LoginWithCode(site.Browser(), "acc_code", "wrong99", false);
                rightCode = LoginWithCode(site.Browser(), "acc_code", "right11", true);
            }
            finally { SetConfig(admin, new Dictionary<string, string> { { "ValidateCode", null } }); }
            // the same captcha message, whether the password is right or not
            Assert.Contains("message_err.aspx", rightPassword);
            // With a wrong code, the address and page are identical whether or not the password is
            // right. So the reply does not tell which part was wrong.
            Assert.Equal(rightPassword, wrongPassword);
            Assert.Contains("window.parent.location='webfile.aspx'", rightCode);
        }

        [Fact]
        public void ACaptchaPictureServesOneLoginOrRegistration()
        {
            site.NewUser("acc_once", "right11");
            Browser admin = site.Admin();
            // ValidateCode1 set to on puts the captcha on the registration form as well, which is
            // why the reg form below posts a ValidateCode field.
            SetConfig(admin, new Dictionary<string, string> { { "ValidateCode", "on" }, { "ValidateCode1", "on" } });
            string again, registered;
            try
            {
                Browser b = site.Browser();
                b.Get("index.aspx");
                b.Get("ValidateCode.aspx");
                // The code shown in the picture is read back by decoding the CheckCode cookie.
                string shown = Site.Des(b.Cookie("CheckCode"), false);
                // The login1$ prefix comes from the login user control. The .x and .y fields are
                // what a browser posts for an image submit button.
                var login = new Dictionary<string, string> { { "login1$username", "acc_once" }, { "login1$Password", "wrong99" }, { "login1$save", "0" }, { "login1$ValidateCode", shown }, { "login1$ImageButton1.x", "1" }, { "login1$ImageButton1.y", "1" } };
                // Post submits the form of the page loaded last. So index.aspx is loaded again
                // before each post, after the picture replaced it.
                b.Get("index.aspx");
                b.Post(login);
                // the same picture's code again, now with the right password
                b.Get("index.aspx");
                login["login1$Password"] = "right11";
                // The same code is posted again, now with the right password. It must not log in,
                // because the first post used up the code.
                again = b.Post(login);

                Browser r = site.Browser();
                r.Get("reg.aspx");
                r.Get("ValidateCode.aspx");
                shown = Site.Des(r.Cookie("CheckCode"), false);
                var form = new Dictionary<string, string> { { "username", "acc_once1" }, { "Password1", "secret1" }, { "Password2", "secret1" }, { "email", "acc_once1@example.com" }, { "sex", "男" }, { "ValidateCode", shown } };
                r.Get("reg.aspx");
                registered = r.Post(form, "Submit1");
                r.Get("reg.aspx");
                form["username"] = "acc_once2";
                form["email"] = "acc_once2@example.com";
                // The same code is used for a second registration. The assertions expect acc_once1
                // to succeed and acc_once2 to be refused.
                r.Post(form, "Submit1");
            }
            finally { SetConfig(admin, new Dictionary<string, string> { { "ValidateCode", null }, { "ValidateCode1", null } }); }
            Assert.DoesNotContain("window.parent.location='webfile.aspx'", again);
            Assert.Contains("注册成功", registered);
            Assert.Equal("0", site.Sql("select count(*) from reg where uusername='acc_once2'"));
        }

        [Fact]
        public void ProfileEditAndPasswordChange()
        {
            Browser b = site.NewUser("acc_edit", "first11");
            b.Get("regedit.aspx");
            // The profile and the password change in one save. realname is then read from the
            // table, and the old and new passwords are tried in new browsers.
            b.Post(new Dictionary<string, string> { { "realname", "Alice Chen" }, { "Password1", "second22" }, { "Password2", "second22" }, { "email", "acc_edit@example.com" } }, "Submit1");
            Assert.Equal("Alice Chen", site.Sql("select realname from reg where uusername='acc_edit'"));
            Assert.False(site.Browser().Login("acc_edit", "first11"));
            Assert.True(site.Browser().Login("acc_edit", "second22"));
            // the same browser saves the profile again after the change
            b.Get("regedit.aspx");
            // No password fields are posted this time. Because the final assertion only checks
            // phone, the save must go through for b, whose password changed earlier in its own
            // session.
            b.Post(new Dictionary<string, string> { { "realname", "Alice Chen" }, { "phone", "555-0101" }, { "email", "acc_edit@example.com" } }, "Submit1");
            Assert.Equal("555-0101", site.Sql("select phone from reg where uusername='acc_edit'"));
        }

        [Fact]
        public void ANewMailAddressIsValidatedByTheLinkAlsoForANameWithAPlus()
        {
            Browser b = site.NewUser("acc+mail");
            Browser admin = site.Admin();
            SetConfig(admin, new Dictionary<string, string> { { "mailval", "1" } });
            string mail, validated;
            try
            {
                Smtp smtp = new Smtp();
                b.Get("regedit.aspx");
                // Only the mail address is posted. With mailval on, a new address is expected to
                // send a validation mail whose link sets umark back to 1.
                b.Post(new Dictionary<string, string> { { "email", "acc_new@example.com" } }, "Submit1");
                mail = smtp.Message;
                Match link = Regex.Match(mail ?? "", @"http://\S+?passcode=\d+");
                // When no link is found, validated holds the mail, so a failing Contains shows
                // what was sent.
                validated = link.Success ? site.Browser().Get(link.Value) : mail;
            }
            finally { SetConfig(admin, new Dictionary<string, string> { { "mailval", "0" } }); }
            Assert.Contains("帐号激活成功", validated);
            Assert.Equal("1", site.Sql("select umark from reg where uusername='acc+mail'"));
        }

        [Fact]
        public void PasswordRecoveryByMail()
        {
            site.NewUser("acc_mail");
            Smtp smtp = new Smtp();
            Browser b = site.Browser();
            b.Get("forgetpass.aspx");
            b.Post(new Dictionary<string, string> { { "username", "acc_mail" }, { "type", "2" } }, "Submit1");
            string mail = smtp.Message;
            Assert.Contains("acc_mail@example.com", mail);
            // (amp;)? accepts the & written as &amp; in an HTML mail. Group 2 is the digit
            // passcode.
            Match link = Regex.Match(mail, @"username=acc_mail&(amp;)?passcode=(\d+)");
            Assert.True(link.Success, mail);
            b.Get("forgetpass.aspx?username=acc_mail&passcode=" + link.Groups[2].Value);
            // The new password is taken as the first run of four or more digits on the page. This
            // works only while no other such number appears before it.
            string newPassword = Regex.Match(b.Html, @"(\d{4,})").Groups[1].Value;
            Assert.True(site.Browser().Login("acc_mail", newPassword), b.Html);
        }

        [Fact]
        public void PasswordRecoveryLinkFromAPageWithAQueryForANameWithAPlus()
        {
            site.NewUser("acc+rec");
            Smtp smtp = new Smtp();
            Browser b = site.Browser();
            // The recovery page is opened with a query, and the name contains a plus. The link in
            // the mail has to lead back to this account despite both.
            b.Get("forgetpass.aspx?from=login");
            b.Post(new Dictionary<string, string> { { "username", "acc+rec" }, { "type", "2" } }, "Submit1");
            string mail = smtp.Message;
            Match link = Regex.Match(mail ?? "", @"http://\S+?passcode=\d+");
            Assert.True(link.Success, mail);
            b.Get(link.Value);
            string newPassword = Regex.Match(b.Html, @"(\d{4,})").Groups[1].Value;
            Assert.True(site.Browser().Login("acc+rec", newPassword), b.Html);
        }

        [Fact]
        public void CallsFromOtherProgramsReturnOnlyToThisSite()
        {
            // reg1.aspx also creates acc_ret with password ret1111, which the next call needs. The
            // return address points to another host, so the site must not redirect there.
            Assert.Null(Location("reg1.aspx?username=acc_ret&password=ret1111&mail=r@example.com&return=" + Uri.EscapeDataString("http://example.com/back")));
            // The relative return target is followed, and the password moves from ret1111 to
            // ret2222.
            Assert.EndsWith("/webfile.aspx", Location("EditPass.aspx?username=acc_ret&password1=ret1111&password2=ret2222&return=webfile.aspx"));
            // The external return target gives no redirect. The password change must still happen,
            // since the next line logs in with ret3333.
            Assert.Null(Location("EditPass.aspx?username=acc_ret&password1=ret2222&password2=ret3333&return=" + Uri.EscapeDataString("http://example.com/back")));
            Assert.True(site.Browser().Login("acc_ret", "ret3333"));
        }

        [Fact]
        public void ARegistrationCallForATakenNameAddsNoSecondAccount()
        {
            site.Browser().Get("reg1.aspx?username=acc_twice&password=twice11&mail=t@example.com");
            // The second call reuses the taken name with another password. The two assertions
            // expect neither a new row nor a changed password.
            site.Browser().Get("reg1.aspx?username=acc_twice&password=twice22&mail=t@example.com");
            Assert.Equal("1", site.Sql("select count(*) from reg where uusername='acc_twice'"));
            Assert.False(site.Browser().Login("acc_twice", "twice22"));
        }

        [Fact]
        public void RegistrationAndPasswordChangeCallsFromOtherPrograms()
        {
            site.Browser().Get("reg1.aspx?username=acc_call&password=call111&mail=c@example.com");
            Assert.True(site.Browser().Login("acc_call", "call111"));
            site.Browser().Get("EditPass.aspx?username=acc_call&password1=call111&password2=call222");
            Assert.True(site.Browser().Login("acc_call", "call222"));
            // A wrong old password must leave call222 in place, so call333 fails to log in.
            site.Browser().Get("EditPass.aspx?username=acc_call&password1=wrong&password2=call333");
            Assert.False(site.Browser().Login("acc_call", "call333"));
        }

        /// <summary>Saves the admin settings page with the given fields changed (null unticks a check box).</summary>
        static void SetConfig(Browser admin, Dictionary<string, string> changes)
        {
            // The form is rebuilt from the page's current fields, so every setting that is not
            // named in changes is posted back unchanged. Removing a key leaves a check box out of
            // the post, which is how a browser submits an unticked box.
            admin.Get("admin/admin_config.aspx");
            Dictionary<string, string> f = admin.Fields();
            foreach (var c in changes)
            {
                if (c.Value == null) f.Remove(c.Key); else f[c.Key] = c.Value;
            }
            admin.Post(f, "Button1");
        }

        /// <summary>A cookie the browser kept from an earlier visit.</summary>
        static void AddCookie(Browser b, string name, string value)
        {
            // This reads Browser's private cookies field by reflection and breaks if that field is
            // renamed. The cookie is bound to b.Url, so b must already have loaded a page.
            var jar = (System.Net.CookieContainer)typeof(Browser).GetField("cookies", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(b);
            jar.Add(new Uri(b.Url), new System.Net.Cookie(name, value));
        }

        /// <summary>Logs in through the login box, typing the code the captcha picture shows or a wrong one; the address and page it ends on.</summary>
        static string LoginWithCode(Browser b, string name, string password, bool rightCode)
        {
            b.Get("index.aspx");
            // Fetching ValidateCode.aspx replaces Html and Url with the picture. Restoring them
            // makes Post submit the login form of index.aspx.
            string html = b.Html, url = b.Url;
            b.Get("ValidateCode.aspx");
            b.Html = html; b.Url = url;
            string shown = Site.Des(b.Cookie("CheckCode"), false);
            // A wrong code is AAAAA, or BBBBB when the picture itself shows AAAAA, so it always
            // differs from the shown code.
            b.Post(new Dictionary<string, string> { { "login1$username", name }, { "login1$Password", password }, { "login1$save", "0" }, { "login1$ValidateCode", rightCode ? shown : (shown == "AAAAA" ? "BBBBB" : "AAAAA") }, { "login1$ImageButton1.x", "1" }, { "login1$ImageButton1.y", "1" } });
            // The address and page are joined so that callers can look for message_err.aspx or the
            // webfile.aspx script in one string.
            return Uri.UnescapeDataString(b.Url) + b.Html;
        }

        /// <summary>Where the site sends a browser that GETs url (the Location header), null when it does not redirect.</summary>
        string Location(string url)
        {
            // Automatic redirects are turned off, so a redirect response stays as it is and its
            // Location header can be read. .Result blocks until the response arrives.
            using (var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false }))
            {
                var r = http.GetAsync("http://127.0.0.1:" + site.Port + "/" + url).Result;
                return r.Headers.Location == null ? null : r.Headers.Location.ToString();
            }
        }
    }
}

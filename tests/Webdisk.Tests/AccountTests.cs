using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Webdisk.Tests
{
    [Collection("site")]
    public class AccountTests
    {
        readonly Site site;
        public AccountTests(Site site) { this.site = site; }

        [Fact]
        public void RegisterThenRegisteringTheSameNameAgainIsRefused()
        {
            site.NewUser("acc_reg");
            Assert.Equal("Free||1", site.Sql("select level, team, umark from reg where uusername='acc_reg'"));
            Browser b = site.Browser();
            b.Get("reg.aspx");
            b.Post(new Dictionary<string, string> { { "username", "acc_reg" }, { "Password1", "other12" }, { "Password2", "other12" }, { "email", "x@example.com" }, { "sex", "男" } }, "Submit1");
            Assert.Contains("alert(", b.Html);
            Assert.Equal("1", site.Sql("select count(*) from reg where uusername='acc_reg'"));
        }

        [Fact]
        public void WrongPasswordIsRefusedAndRememberedLoginComesBack()
        {
            Browser b = site.NewUser("acc_login");
            Browser wrong = site.Browser();
            wrong.Login("acc_login", "wrong99");
            Assert.Contains("message_err.aspx", wrong.Url);

            Browser back = b.WithCookies("username", "password");
            back.Get("index.aspx");
            Assert.Contains("window.parent.location='webfile.aspx'", back.Html);
            Assert.Contains("acc_login", back.Get("right.aspx"));
            Assert.Contains("index.aspx", site.Browser().Get("right.aspx") + site.Browser().Url);
        }

        [Fact]
        public void ProfileEditAndPasswordChange()
        {
            Browser b = site.NewUser("acc_edit", "first11");
            b.Get("regedit.aspx");
            b.Post(new Dictionary<string, string> { { "realname", "Alice Chen" }, { "Password1", "second22" }, { "Password2", "second22" }, { "email", "acc_edit@example.com" } }, "Submit1");
            Assert.Equal("Alice Chen", site.Sql("select realname from reg where uusername='acc_edit'"));
            Assert.False(site.Browser().Login("acc_edit", "first11"));
            Assert.True(site.Browser().Login("acc_edit", "second22"));
            // the same browser saves the profile again after the change
            b.Get("regedit.aspx");
            b.Post(new Dictionary<string, string> { { "realname", "Alice Chen" }, { "phone", "555-0101" }, { "email", "acc_edit@example.com" } }, "Submit1");
            Assert.Equal("555-0101", site.Sql("select phone from reg where uusername='acc_edit'"));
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
            Match link = Regex.Match(mail, @"username=acc_mail&(amp;)?passcode=(\d+)");
            Assert.True(link.Success, mail);
            b.Get("forgetpass.aspx?username=acc_mail&passcode=" + link.Groups[2].Value);
            string newPassword = Regex.Match(b.Html, @"(\d{4,})").Groups[1].Value;
            Assert.True(site.Browser().Login("acc_mail", newPassword), b.Html);
        }

        [Fact]
        public void RegistrationAndPasswordChangeCallsFromOtherPrograms()
        {
            site.Browser().Get("reg1.aspx?username=acc_call&password=call111&mail=c@example.com");
            Assert.True(site.Browser().Login("acc_call", "call111"));
            site.Browser().Get("EditPass.aspx?username=acc_call&password1=call111&password2=call222");
            Assert.True(site.Browser().Login("acc_call", "call222"));
            site.Browser().Get("EditPass.aspx?username=acc_call&password1=wrong&password2=call333");
            Assert.False(site.Browser().Login("acc_call", "call333"));
        }
    }
}

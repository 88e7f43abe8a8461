/*
 * Loads the home page as a new visitor and checks it against the config row and the
 * allowed-address list. SetAllowedAddresses edits the list on the admin config page.
 */
using System.Collections.Generic;
using Xunit;

namespace Webdisk.Tests
{
    [Collection("site")]
    public class HomeTests
    {
        readonly Site site;
        public HomeTests(Site site) { this.site = site; }

        [Fact]
        public void HomePageShowsConfiguredTitleAndLoginBox()
        {
            // The title is read from the config row so the page can be compared with it.
            string title = site.Sql("select Title from config");
            string html = site.Browser().Get("index.aspx");
            Assert.Contains("<title>" + title + "</title>", html);
            Assert.Contains("login1$ImageButton1", html);
        }

        [Fact]
        public void NewVisitorsFromAddressesOutsideTheAllowedListAreTurnedAway()
        {
            Browser admin = site.Admin();
            SetAllowedAddresses(admin, "127.0.0.2");
            string refused = site.Browser().Get("index.aspx");
            // The list is emptied again before the asserts, so a failure cannot leave later
            // visitors refused. An empty list lets everyone in.
            SetAllowedAddresses(admin, "");
            Assert.DoesNotContain("login1$ImageButton1", refused);
            // A refused visitor gets the "IP not allowed" message instead of the login box.
            Assert.Contains("您的IP地址不允许访问本站", refused);
            Assert.Contains("login1$ImageButton1", site.Browser().Get("index.aspx"));
        }

        [Fact]
        public void NewVisitorsFromAWildcardOrCrLfListedAddressAreLetIn()
        {
            Browser admin = site.Admin();
            // "*" stands for any last part of the address.
            SetAllowedAddresses(admin, "127.0.0.*");
            string wildcard = site.Browser().Get("index.aspx");
            // Entries may be separated by CR LF, as a multi-line text box posts them.
            SetAllowedAddresses(admin, "127.0.0.1\r\n127.0.0.2");
            string crlf = site.Browser().Get("index.aspx");
            SetAllowedAddresses(admin, "");
            Assert.Contains("login1$ImageButton1", wildcard);
            Assert.Contains("login1$ImageButton1", crlf);
        }

        static void SetAllowedAddresses(Browser admin, string addresses)
        {
            admin.Get("admin/admin_config.aspx");
            // Every field is read and posted back so that only allowip changes.
            Dictionary<string, string> f = admin.Fields();
            f["allowip"] = addresses;
            admin.Post(f, "Button1");
        }
    }
}

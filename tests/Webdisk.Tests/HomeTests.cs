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
            string title = site.Sql("select Title from config");
            string html = site.Browser().Get("index.aspx");
            Assert.Contains("<title>" + title + "</title>", html);
            Assert.Contains("login1$ImageButton1", html);
        }
    }
}

/*
 * Exercises the site's money side: recharge cards credit money and points, points turn into money,
 * and levels are bought from the balance or through payment gateways. When the balance is short or
 * the buyer is not logged in, an order is made for a gateway, and only a correctly signed gateway
 * return marks it paid and raises the level. Each test registers its own user and checks the reg,
 * card and ord tables through site.Sql. End dates are compared as yyyy-MM-dd days counted from
 * today.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Webdisk.Tests
{
    [Collection("site")]
    public class PaymentTests
    {
        readonly Site site;
        public PaymentTests(Site site) { this.site = site; }

        /// <summary>
        /// Day(30) is today plus 30 days in the form SQLite's date() gives, so it can be compared
        /// with date(enddate).
        /// </summary>
        static string Day(int days) { return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd"); }

        /// <summary>
        /// Gives upper-case hex without dashes. It is lower-cased where a gateway's sign is lower
        /// case.
        /// </summary>
        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }

        /// <summary>
        /// field may be several columns or a subquery. Their values come back joined by "|", as in
        /// "100|100|pay_card".
        /// </summary>
        string User(string name, string field) { return site.Sql("select " + field + " from reg where uusername='" + name + "'"); }

        /// <summary>Charges a card through the wallet; the charge ends the session, index.aspx logs back in from the cookies.</summary>
        static void Charge(Browser b, string code, string pass)
        {
            b.Get("mymoney.aspx");
            b.Post(new Dictionary<string, string> { { "cardcode", code }, { "cardpass", pass } }, "Button1");
            // The charge ends the session. Visiting index.aspx logs back in from the cookies so
            // later pages act as the user.
            b.Get("index.aspx");
        }

        /// <summary>A card made for the test (no page makes cards), charged to the user's account.</summary>
        void ChargeNewCard(Browser b, string code, int money)
        {
            // An empty username marks the card as unused. Its password is "p" followed by the
            // code.
            site.Sql("insert into card (cardcode, cardpass, money, username) values ('" + code + "', 'p" + code + "', " + money + ", '')");
            Charge(b, code, "p" + code);
        }

        /// <summary>Orders months of VIP for a user on pay.aspx, which goes on to pay2.aspx.</summary>
        string Order(Browser b, string payuser, int months, string level = "VIP")
        {
            b.Get("index.aspx");
            b.Get("pay.aspx");
            // The level's id is the value of its radio button on pay.aspx.
            string vip = site.Sql("select id from Level where level='" + level + "'");
            return b.Post(new Dictionary<string, string> { { "rad", vip }, { "paycount", months.ToString() }, { "payuser", payuser } }, "Submit1");
        }

        /// <summary>Orders through the gateway (too little money); returns the order number and amount pay2.aspx shows.</summary>
        string[] GatewayOrder(Browser b, string payuser, int months, string level = "VIP")
        {
            Thread.Sleep(1000); // order numbers go by the second: let the last test's order's second pass
            string html = Order(b, payuser, months, level);
            // The gateway form's hidden order number and amount. An empty string means the page
            // held no gateway form.
            return new[] { Regex.Match(html, "name=\"v_oid\" value=\"(\\d+)\"").Groups[1].Value, Regex.Match(html, "name=\"v_amount\" value=\"(\\d+)\"").Groups[1].Value };
        }

        [Fact]
        public void CardChargesTheAccountOnceAndIsRefusedTheSecondTime()
        {
            Browser b = site.NewUser("pay_card");
            // This card is not inserted here, so it must already be present in the site's data.
            Charge(b, "TEST0001", "11112222");
            Assert.Contains("<span id=\"ye\">100</span>", b.Get("mymoney.aspx"));
            // Charging credits money and the same number of points, and writes the user's name
            // into the card row, which marks it used.
            Assert.Equal("100|100|pay_card", User("pay_card", "money, jf, (select username from card where cardcode='TEST0001')"));
            // The same card a second time is refused as an invalid number or password, and the
            // balance stays 100.
            b.Post(new Dictionary<string, string> { { "cardcode", "TEST0001" }, { "cardpass", "11112222" } }, "Button1");
            Assert.Contains("充值卡号或密码无效", b.Html);
            Assert.Equal("100", User("pay_card", "money"));
        }

        [Fact]
        public void CardSentFromSeveralPagesAtOnceChargesOnce()
        {
            // One card worth 30 is posted by four users at once. Sums of 30 show that exactly one
            // of them was credited.
            site.Sql("insert into card (cardcode, cardpass, money, username) values ('PAYC0001', 'pPAYC0001', 30, '')");
            Browser[] pages = { site.NewUser("pay_once1"), site.NewUser("pay_once2"), site.NewUser("pay_once3"), site.NewUser("pay_once4") };
            foreach (Browser b in pages) b.Get("mymoney.aspx");
            Parallel.ForEach(pages, b => b.Post(new Dictionary<string, string> { { "cardcode", "PAYC0001" }, { "cardpass", "pPAYC0001" } }, "Button1"));
            Assert.Equal("30|30", site.Sql("select sum(money), sum(jf) from reg where uusername like 'pay_once%'"));
        }

        [Fact]
        public void PointsTurnIntoMoneyAtTheConfiguredRate()
        {
            Browser b = site.NewUser("pay_points");
            Charge(b, "TEST0002", "33334444");
            b.Get("mymoney.aspx");
            Assert.Contains("value=\"5\"", b.Html); // 50 points at 10 points a unit
            // Three units cost 30 of the 50 points, so money goes from 50 to 53 and points drop to
            // 20.
            b.Post(new Dictionary<string, string> { { "dh", "3" } }, "Button2");
            Assert.Contains("积分兑换成功", b.Html);
            Assert.Equal("53|20", User("pay_points", "money, jf"));
            b.Get("mymoney.aspx");
            // Three more units need 30 points but only 20 are left, so the amount is refused and
            // nothing changes.
            b.Post(new Dictionary<string, string> { { "dh", "3" } }, "Button2");
            Assert.Contains("兑换数量无效", b.Html);
            Assert.Equal("53|20", User("pay_points", "money, jf"));
        }

        [Fact]
        public void PointsExchangedFromTwoOpenPagesAreTakenOnce()
        {
            Browser b = site.NewUser("pay_points2");
            ChargeNewCard(b, "PAYP0001", 50);
            b.Get("mymoney.aspx");
            // The page is kept so the second post replays the form as it was before the first
            // exchange.
            string page = b.Html, url = b.Url; // a second tab, opened before the first exchange
            b.Post(new Dictionary<string, string> { { "dh", "5" } }, "Button2");
            Assert.Contains("积分兑换成功", b.Html);
            b.Html = page; b.Url = url;
            b.Post(new Dictionary<string, string> { { "dh", "5" } }, "Button2");
            Assert.Contains("兑换数量无效", b.Html);
            // Only one exchange of 5 units went through: money 50 + 5 = 55, and all 50 points are
            // spent.
            Assert.Equal("55|0", User("pay_points2", "money, jf"));
        }

        [Fact]
        public void PayForALevelFromTheAccountThenRenew()
        {
            Browser b = site.NewUser("pay_bal");
            ChargeNewCard(b, "PAYB0001", 25);
            // VIP costs 10 a month here (the ord rows show money 10). The balance goes 25 → 15,
            // and the end date is 30 days from today.
            Assert.Contains("升级成功", Order(b, "pay_bal", 1));
            Assert.Equal("VIP|" + Day(30) + "|15", User("pay_bal", "level, date(enddate), money"));
            // A renewal adds 30 days to the current end date, giving 60, and leaves 5.
            Assert.Contains("升级成功", Order(b, "pay_bal", 1));
            Assert.Equal("VIP|" + Day(60) + "|5", User("pay_bal", "level, date(enddate), money"));
            Assert.Equal("2", site.Sql("select count(*) from ord where username='pay_bal' and done='1' and money=10"));
        }

        [Fact]
        public void VisitorNotLoggedInGetsAGatewayOrderAndNeverSpendsTheAccount()
        {
            Browser b = site.NewUser("pay_anon");
            ChargeNewCard(b, "PAYA0001", 25);
            // A browser that is not logged in orders for pay_anon. It must get an unpaid gateway
            // order (done empty) while the account's money stays untouched.
            Order(site.Browser(), "pay_anon", 1);
            Assert.Equal("Free|25", User("pay_anon", "level, money"));
            Assert.Equal("|10", site.Sql("select done, money from ord where username='pay_anon'"));
        }

        [Fact]
        public void NegativeQuantityIsRefused()
        {
            Browser b = site.NewUser("pay_neg");
            ChargeNewCard(b, "PAYN0001", 25);
            // A quantity of -1 is refused and asks for a quantity.
            Assert.Contains("请输入购买数量", Order(b, "pay_neg", -1));
            Assert.Equal("Free|25", User("pay_neg", "level, money"));
        }

        [Fact]
        public void LeavingAPaidLevelWithoutDayCountForAnother()
        {
            // A level priced 5 a month with an end-date count of 0.
            site.Sql("insert into Level (level, money, enddate, jd) values ('pay_forever', 5, 0, '月')");
            Browser b = site.NewUser("pay_fr");
            ChargeNewCard(b, "PAYF0001", 25);
            // With 10 days left on that level, buying one month of VIP yields an end date 40 days
            // ahead, and 25 - 10 leaves 15.
            site.Sql("update reg set level='pay_forever', enddate='" + Day(10) + " 00:00:00' where uusername='pay_fr'");
            Assert.Contains("升级成功", Order(b, "pay_fr", 1));
            Assert.Equal("VIP|" + Day(40) + "|15", User("pay_fr", "level, date(enddate), money"));
        }

        [Fact]
        public void GatewayOrderStaysUnpaidUntilACorrectlySignedChinaBankReturn()
        {
            Browser b = site.NewUser("pay_bank");
            string[] order = GatewayOrder(b, "pay_bank", 2);
            Assert.Contains("action=\"https://pay.chinabank.com.cn/select_bank\"", b.Html);
            // Two months of VIP come to 20.
            Assert.Equal("20", order[1]);
            Assert.Equal("pay_bank||20", site.Sql("select username, done, money from ord where ord='" + order[0] + "'"));
            Assert.Equal("Free", User("pay_bank", "level"));

            // A return signed with another key fails the check, and neither the level nor the
            // order changes.
            Assert.Contains("支付信息校验失败", BankReturn(order, "wrongkey"));
            Assert.Equal("Free|", User("pay_bank", "level, (select done from ord where ord='" + order[0] + "')"));

            string key = site.Sql("select bankmd5 from config");
            // The correct signature marks the order done and adds the two months, 60 days.
            Assert.Contains("系统已自动为您升级", BankReturn(order, key));
            Assert.Equal("VIP|" + Day(60) + "|1", User("pay_bank", "level, date(enddate), (select done from ord where ord='" + order[0] + "')"));

            BankReturn(GatewayOrder(b, "pay_bank", 1), key); // a renewal adds to the end date
            Assert.Equal("VIP|" + Day(90), User("pay_bank", "level, date(enddate)"));
        }

        [Fact]
        public void GatewayOrderForAnotherLevelKeepsTheDaysLeftUntilPaid()
        {
            // A level costing 20 a month, used to price a move away from a VIP level that still
            // has days left.
            site.Sql("insert into Level (level, money, enddate, jd) values ('pay_gold', 20, 30, '月')");
            Browser b = site.NewUser("pay_days");
            site.Sql("update reg set level='VIP', enddate='" + Day(20) + " 00:00:00' where uusername='pay_days'");
            string[] order = GatewayOrder(b, "pay_days", 1, "pay_gold");
            Assert.Equal("13", order[1]); // 20, less 10 a month for the 20 days left
            // Until the gateway confirms payment, the level and end date stay as they were.
            Assert.Equal("VIP|" + Day(20), User("pay_days", "level, date(enddate)"));
        }

        /// <summary>ChinaBank's return for a paid order, signed with the given key.</summary>
        string BankReturn(string[] order, string key)
        {
            // The signature is MD5 over order number, status 20, amount, currency 0 and the key,
            // with no separators. For order 123 of amount 20, the hashed text is "123", "20",
            // "20", "0" and then the key.
            return site.Browser().Get("paydone.aspx?v_oid=" + order[0] + "&v_pstatus=20&v_amount=" + order[1] + "&v_moneytype=0&v_md5str="
                + Md5(order[0] + "20" + order[1] + "0" + key));
        }

        [Fact]
        public async Task SecondGatewayReturnIsCheckedByItsMacAndAlipayByTheGatewayItself()
        {
            Browser b = site.NewUser("pay_k");
            string[] order = GatewayOrder(b, "pay_k", 1);
            string key = site.Sql("select bankmd5 from config");
            // This gateway's mac is MD5 of these fields followed by "&merchant_key=" and the key.
            // The coupon and param fields are in the query but not in the signed text.
            string fields = "merchant_id=1001&orderid=" + order[0] + "&amount=10&date=20260101&succeed=Y";
            string query = "paydonek.aspx?" + fields + "&couponid=&couponvalue=&merchant_param=&mac=";
            // A mac made with the wrong key is answered with a failure message, and the level
            // stays Free.
            Assert.Contains("失败", site.Browser().Get(query + Md5(fields + "&merchant_key=wrongkey")));
            Assert.Equal("Free", User("pay_k", "level"));

            // signed with the right key, but the Alipay gateway (not rebuilt here) does not confirm the notify_id
            string sign = Md5(("notify_id=1&out_trade_no=" + order[0] + "&total_fee=10" + site.Sql("select alipaykey from config"))).ToLower();
            site.Browser().Get("Alipay_Return.aspx?notify_id=1&out_trade_no=" + order[0] + "&total_fee=10&sign=" + sign + "&sign_type=MD5");
            var form = new Dictionary<string, string> { { "notify_id", "1" }, { "out_trade_no", order[0] }, { "total_fee", "10" }, { "sign", sign }, { "sign_type", "MD5" } };
            await new HttpClient().PostAsync("http://127.0.0.1:" + site.Port + "/Alipay_Notify.aspx?out_trade_no=" + order[0], new FormUrlEncodedContent(form));
            Assert.Equal("Free|", User("pay_k", "level, (select done from ord where ord='" + order[0] + "')"));

            // The correct mac marks the order done and gives a month of VIP.
            Assert.Contains("成功", site.Browser().Get(query + Md5(fields + "&merchant_key=" + key)));
            Assert.Equal("VIP|" + Day(30) + "|1", User("pay_k", "level, date(enddate), (select done from ord where ord='" + order[0] + "')"));
        }

        [Fact]
        public void PayHistoryListsMyOrders()
        {
            Browser b = site.NewUser("pay_hist");
            ChargeNewCard(b, "PAYH0001", 10);
            // One order is paid from the 10 on the account, and then a gateway order for 3 months
            // stays unpaid.
            Order(b, "pay_hist", 1);
            string[] unpaid = GatewayOrder(b, "pay_hist", 3);
            b.Get("index.aspx");
            string html = b.Get("payhistory.aspx");
            Assert.Contains(unpaid[0], html);
            string paid = site.Sql("select ord from ord where username='pay_hist' and done='1'");
            Assert.NotEqual("", paid);
            Assert.Contains(paid, html);
            // The history lists both orders, and exactly one of them bears the paid mark.
            Assert.Single(Regex.Matches(html, "√"));
            Assert.Contains("VIP", html);
        }
    }
}

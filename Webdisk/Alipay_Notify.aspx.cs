/*
 * Handles the payment notification that Alipay posts to this page. It recomputes an MD5 signature
 * over the posted form fields plus the merchant key, and it asks the Alipay gateway whether the
 * notify_id is genuine. Only when the signature matches and the gateway answers exactly "true"
 * does it load the order's user and purchased level, rewrite that user's level and expiry in the
 * reg table, mark the order done, clear the user's cache entries and write "success". Page_Load
 * drives everything with the static helpers and runs because OnInit attaches it to Load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace Webdisk
{
    public class Alipay_Notify : System.Web.UI.Page
    {
        /// <summary>
        /// Hashes the GB2312 bytes of the input and returns 32 lowercase hex characters; each byte
        /// is padded to two digits, so 0x0a becomes "0a" and not "a".
        /// </summary>
        public static string GetMD5(string s)
        {
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] t = md5.ComputeHash(System.Text.Encoding.GetEncoding("gb2312").GetBytes(s));
            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < t.Length; i++)
            {
                sb.Append(t[i].ToString("x").PadLeft(2, '0'));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Sorts the given array in place by ordinal (code-unit) comparison, not culture rules, and
        /// returns the same array. Each pass moves the smallest remaining key down to index i.
        /// </summary>
        public static string[] BubbleSort(string[] r)
        {
            string temp;

            for (int i = 0; i < r.Length; i++)         //外层循环控制排序趟数
            {
                for (int j = r.Length - 2; j >= i; j--)            //内层循环控制每一趟排序多少次
                {
                    if (string.CompareOrdinal(r[j + 1], r[j]) < 0)
                    {
                        temp = r[j + 1];
                        r[j + 1] = r[j];
                        r[j] = temp;
                    }

                }
            }
            return r;
        }
        /// <summary>
        /// Returns the response body read with Encoding.Default. ReadLine strips line breaks, so a
        /// multi-line body comes back joined; a body of "true\n" yields "true". Any failure,
        /// including the timeout in milliseconds, returns "Error:" plus the exception message
        /// instead of throwing.
        /// </summary>
        public string Get_Http(string a_strUrl, int timeout)
        {
            string strResult;
            try
            {
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(a_strUrl);
                myReq.Timeout = timeout;
                HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                Stream myStream = HttpWResp.GetResponseStream();
                StreamReader sr = new StreamReader(myStream, Encoding.Default);
                StringBuilder strBuilder = new StringBuilder();
                while (-1 != sr.Peek())
                {
                    strBuilder.Append(sr.ReadLine());
                }

                strResult = strBuilder.ToString();
            }
            catch (Exception exp)
            {
                strResult = "Error:" + exp.Message;
            }
            return strResult;
        }
        /// <summary>
        /// Data-access helpers created per page instance and used by Page_Load for order, user and
        /// level lookups and SQL updates.
        /// </summary>
        Webdisk.DAL.User user = new Webdisk.DAL.User();
        Webdisk.DAL.Other other = new Webdisk.DAL.Other();

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL string literal in the
        /// statements built below.
        /// </summary>
        private static string SqlText(string value)
        {
            return value.Replace("'", "''");
        }

        private void Page_Load(object sender, EventArgs e)
        {
            string verifyUrl = "https://www.alipay.com/cooperate/gateway.do?";   //支付宝网关  https://www.alipay.com/cooperate/gateway.do?
            string sPartner = Webdisk.DAL.Config.alipaypartner; string sKey = Webdisk.DAL.Config.alipaykey;
            string veryfy_result;
            // The gateway answers whether this notify_id was really issued for this partner; the
            // result is only checked after the signature matches.
            verifyUrl = verifyUrl + "service=notify_verify&partner=" + sPartner + "&notify_id=" + Request.Form["notify_id"];
            veryfy_result = Get_Http(verifyUrl, 120000);
            string signString = "";
            System.Collections.Specialized.NameValueCollection coll = Request.Form;
            string[] requestKeys = coll.AllKeys;
            // Keys must be in ordinal order because the signature is computed over the fields
            // sorted that way.
            string[] sortedMessages = BubbleSort(requestKeys);
            for (int i = 0; i < sortedMessages.Length; i++)
            {
                // Empty-valued fields are left out of the signed string, as are sign and sign_type
                // themselves.
                if (Request.Form[sortedMessages[i]] != "")
                {
                    if (sortedMessages[i] != "sign" && sortedMessages[i] != "sign_type")
                    {
                        // The "&" is omitted only for the key at the last index of the whole
                        // sorted array, whatever keys were skipped before it.
                        if (i == sortedMessages.Length - 1)
                        {
                            signString = signString + sortedMessages[i] + "=" + Request.Form[sortedMessages[i]];
                        }
                        else
                        {
                            signString = signString + sortedMessages[i] + "=" + Request.Form[sortedMessages[i]] + "&";
                        }
                    }
                }
            }
            // The merchant key is appended directly with no separator, e.g. "a=1&b=2" plus the
            // key, before hashing.
            signString = signString + sKey;
            string mySign = GetMD5(signString);
            string response = Request.Form["sign"];
            if (mySign == response)
            {
                if (veryfy_result == "true")
                {
                    // The order number comes from the query string, while the signed fields come
                    // from the posted form.
                    string ruser = other.GetOrdUserName(Request.QueryString["out_trade_no"].ToString());
                    DataRow drUserShow = user.GetUserShow(ruser);
                    string levelexpire = drUserShow["enddate"].ToString();
                    string userLevel = drUserShow["level"].ToString();
                    double money = Convert.ToInt16(user.GetUserLevelItem(ruser, "money"));
                    double enddate = Convert.ToInt16(user.GetUserLevelItem(ruser, "enddate"));
                    DataRow drLevelShow = user.GetLevelShow(other.GetOrdLevelID(Request.QueryString["out_trade_no"].ToString()));
                    string res = drLevelShow["level"].ToString();
                    Convert.ToInt16(drLevelShow["money"].ToString());
                    // Days bought equals the level's day count times the order's pay count, e.g.
                    // 30 × 2 gives "60". Convert.ToInt16 throws for non-numeric values or ones
                    // outside -32768 to 32767.
                    string days = Convert.ToString(Convert.ToInt16(drLevelShow["enddate"].ToString()) * Convert.ToInt16(other.GetOrdPayCount(Request.QueryString["out_trade_no"].ToString())));
                    // When the user already holds a different paid level, the remaining time of
                    // that level is cancelled before the new one is applied.
                    if (money != 0 && enddate != 0 && userLevel != res)
                    {
                        //之前的会员还剩多久
                        TimeSpan balance;
                        DateTime oldD = DateTime.Parse(levelexpire);
                        // Round-trips today's date through its culture string, giving midnight
                        // today for the subtraction.
                        DateTime newD = DateTime.Parse(System.DateTime.Today.ToString());

                        balance = oldD.Subtract(newD);

                        // Whole days left, negative if already expired. Moving the stored expiry
                        // back by this amount brings it to today: an expiry 10 days ahead moves
                        // back 10, and one 5 days past moves forward 5. The levelexpire string
                        // used below still holds the value read before this update.
                        double day = balance.Days;

                        double result = Convert.ToInt32(money / enddate * day);
                        user.ExeSql("update reg set enddate='" + Convert.ToDateTime(levelexpire).AddDays(-day) + "' where uusername='" + SqlText(ruser) + "'");
                    }
                    string jd = drLevelShow["jd"].ToString();
                    // The level's period text is matched against the configured pay/month,
                    // pay/halfyear and pay/year values and mapped to "1", "2" or "3". Any other
                    // value leaves jd unmatched, so the switch updates nothing but the order is
                    // still marked done.
                    if (jd == xml.GetStr("pay/month"))
                    {
                        jd = "1";
                    }
                    else if (jd == xml.GetStr("pay/halfyear"))
                    {
                        jd = "2";
                    }
                    else if (jd == xml.GetStr("pay/year"))
                    {
                        jd = "3";
                    }
                    switch (jd)
                    {
                        case "1":
                            // A real prior expiry, one that is neither 1900-01-01 nor 0001-01-01,
                            // combined with a non-zero price extends the stored enddate in SQL. A
                            // "0" day count falls back to 30 days per payment. Otherwise only the
                            // level changes when days is "0", or the expiry is set to today plus
                            // days.
                            if (Convert.ToDateTime(levelexpire).ToString("yyyy-MM-dd") != "1900-01-01" && Convert.ToDateTime(levelexpire).ToString("yyyy-MM-dd") != "0001-01-01" && money != 0)
                            {
                                if (days == "0")
                                {
                                    this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate=DATEADD(day,30*" + Convert.ToInt16(other.GetOrdPayCount(Request.QueryString["out_trade_no"].ToString())) + ",enddate) where uusername='" + SqlText(ruser) + "'");
                                }
                                else
                                {
                                    this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate=DATEADD(day," + days + ",enddate) where uusername='" + SqlText(ruser) + "'");
                                }
                            }
                            else if (days == "0")
                            {
                                this.user.ExeSql("update reg set [level]='" + SqlText(res) + "' where uusername='" + SqlText(ruser) + "'");
                            }
                            else
                            {
                                this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate='" + System.DateTime.Today.AddDays((double)Convert.ToInt16(days)) + "' where uusername='" + SqlText(ruser) + "'");
                            }
                            break;
                        case "2":
                            // Same rules as case "1", with 183 days per payment as the fallback.
                            if (Convert.ToDateTime(levelexpire).ToString("yyyy-MM-dd") != "1900-01-01" && Convert.ToDateTime(levelexpire).ToString("yyyy-MM-dd") != "0001-01-01" && money != 0)
                            {
                                if (days == "0")
                                {
                                    this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate=DATEADD(day,183*" + Convert.ToInt16(other.GetOrdPayCount(Request.QueryString["out_trade_no"].ToString())) + ",enddate) where uusername='" + SqlText(ruser) + "'");
                                }
                                else
                                {
                                    this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate=DATEADD(day," + days + ",enddate) where uusername='" + SqlText(ruser) + "'");
                                }
                            }
                            else if (days == "0")
                            {
                                this.user.ExeSql("update reg set [level]='" + SqlText(res) + "' where uusername='" + SqlText(ruser) + "'");
                            }
                            else
                            {
                                this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate='" + System.DateTime.Today.AddDays((double)Convert.ToInt16(days)) + "' where uusername='" + SqlText(ruser) + "'");
                            }
                            break;
                        case "3":
                            // Same rules as case "1", with 365 days per payment as the fallback.
                            if (Convert.ToDateTime(levelexpire).ToString("yyyy-MM-dd") != "1900-01-01" && Convert.ToDateTime(levelexpire).ToString("yyyy-MM-dd") != "0001-01-01" && money != 0)
                            {
                                if (days == "0")
                                {
                                    this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate=DATEADD(day,365*" + Convert.ToInt16(other.GetOrdPayCount(Request.QueryString["out_trade_no"].ToString())) + ",enddate) where uusername='" + SqlText(ruser) + "'");
                                }
                                else
                                {
                                    this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate=DATEADD(day," + days + ",enddate) where uusername='" + SqlText(ruser) + "'");
                                }
                            }
                            else if (days == "0")
                            {
                                this.user.ExeSql("update reg set [level]='" + SqlText(res) + "' where uusername='" + SqlText(ruser) + "'");
                            }
                            else
                            {
                                this.user.ExeSql("update reg set [level]='" + SqlText(res) + "',enddate='" + System.DateTime.Today.AddDays((double)Convert.ToInt16(days)) + "' where uusername='" + SqlText(ruser) + "'");
                            }
                            break;
                    }
                    // The order is flagged done after the level update, so a repeated notification
                    // for the same order reapplies the update above.
                    this.user.ExeSql("update ord set done='1' where ord='" + Request.QueryString["out_trade_no"].ToString().Replace("'", "''") + "'");
                    // Removes every cached entry keyed by this user, so later requests reload the
                    // new level and expiry from the database.
                    if (base.Cache[ruser] != null)
                    {
                        base.Cache.Remove(ruser);
                    }
                    if (base.Cache["UserLevel" + ruser] != null)
                    {
                        base.Cache.Remove("UserLevel" + ruser);
                    }
                    if (base.Cache["UserShow" + ruser] != null)
                    {
                        base.Cache.Remove("UserShow" + ruser);
                    }
                    if (base.Cache["levelinfo1" + ruser] != null)
                    {
                        base.Cache.Remove("levelinfo1" + ruser);
                    }
                    if (base.Cache["levelinfo2" + ruser] != null)
                    {
                        base.Cache.Remove("levelinfo2" + ruser);
                    }
                    // Alipay receives "success" only on this path; a bad signature or a non-"true"
                    // verification writes nothing.
                    Response.Write("success");
                }
            }
        }

        /// <summary>
        /// InitializeComponent must run before base.OnInit so that Page_Load is attached to Load
        /// before the page lifecycle raises it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }
    }
}

/*
 * Handles the return request from the Alipay gateway. It first asks the gateway to confirm the
 * notify_id, then rebuilds an MD5 signature from the sorted query parameters plus the partner key.
 * Only when that signature equals the one sent and the gateway answered "true" is the paid order
 * applied: the user's level and end date change, the order is marked done, the user's cache
 * entries are evicted and "success" is written. Page_Load is attached in OnInit, and it calls
 * Get_Http, BubbleSort and GetMD5 in that order.
 */
using System;
using System.Data;
using Webdisk.DAL;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.IO;
using System.Web;

namespace Webdisk
{
    public class Alipay_Return : System.Web.UI.Page
    {
        User user = new User();
        /// <summary>
        /// Supplies the order lookups (user name, level id, pay count), each keyed by the
        /// out_trade_no query value.
        /// </summary>
        Other other = new Other();
        /// <summary>
        /// 计算32位md5
        /// </summary>
        /// <param name="s">要计算的字符串</param>
        /// <returns>md5字符串</returns>
        public static string GetMD5(string s)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // The text is encoded as GB2312 before hashing, so non-ASCII characters hash by that
            // code page's bytes.
            byte[] t = md5.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(s));
            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < t.Length; i++)
            {
                // The "x" format gives "a" for byte 10, and PadLeft turns it into "0a", so the 16
                // hash bytes always yield 32 lowercase hex characters.
                sb.Append(t[i].ToString("x").PadLeft(2, '0'));
            }
            return sb.ToString();

        }
        /// <summary>
        /// 冒泡排序
        /// </summary>
        /// <param name="r">要排序的数组</param>
        /// <returns>排序后的数组</returns>
        public static string[] BubbleSort(string[] r)
        {
            //临时变量
            string temp;
            //bool型变量，交换标志 
            bool exchange;
            // Sorts in place and returns the same array; each pass scans from the end and carries
            // the smallest remaining string down to index i.
            for (int i = 0; i < r.Length; i++) //最多做R.Length-1趟排序 
            {
                exchange = false; //本趟排序开始前，交换标志应为假 

                for (int j = r.Length - 2; j >= i; j--)
                {
                    //交换条件 
                    if (string.CompareOrdinal(r[j + 1], r[j]) < 0)
                    {
                        temp = r[j + 1];
                        r[j + 1] = r[j];
                        r[j] = temp;

                        exchange = true; //发生了交换，故将交换标志置为真 
                    }
                }

                // A pass with no swaps means the array is ordered, so already-sorted input stops
                // after one pass.
                if (!exchange) //本趟排序未发生交换，提前终止算法 
                {
                    break;
                }
            }
            return r;
        }

        private static string SqlEscape(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal: O'Neil
            // becomes O''Neil; null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        private void Page_Load(object sender, EventArgs e)
        {
            string http_verify_url = "https://www.alipay.com/cooperate/gateway.do?";
            string partner = Config.alipaypartner;
            string key = Config.alipaykey;
            string mySign, responseTxt;

            http_verify_url = http_verify_url + "service=notify_verify&partner=" + partner + "&notify_id=" + Request.QueryString["notify_id"];
            // The timeout is in milliseconds, so 120000 is two minutes. A failed request returns
            // "Error:..." and can never equal "true" below.
            responseTxt = Get_Http(http_verify_url, 120000);

            //获取除去xml的头的节点内容（必要）、去掉sign需要签名的对象
            NameValueCollection coll;
            coll = Request.QueryString;
            // The keys are sorted so that the signing string lists parameters in ordinal key
            // order.
            string[] requestarr = coll.AllKeys;

            //验证签名结果
            //字母排序
            requestarr = BubbleSort(requestarr);
            //用于签名的对象
            StringBuilder signStr = new StringBuilder();
            for (int i = 0; i < requestarr.Length; i++)
            {
                // The signature and its type are not part of the signed content.
                if (requestarr[i] == "sign" || requestarr[i] == "sign_type")
                {
                    continue;
                }//过滤

                // The last array element gets no trailing "&": keys a and b with values 1 and 2
                // give "a=1&b=2".
                if (i == requestarr.Length - 1)
                {
                    signStr.Append(requestarr[i] + "=" + Request.QueryString[requestarr[i]]);
                }//最后一个对象，结尾不加&
                else
                {
                    signStr.Append(requestarr[i] + "=" + Request.QueryString[requestarr[i]] + "&");
                }
            }
            //生成签名结果
            mySign = GetMD5(signStr.ToString() + key);
            string responseSTR = Request.QueryString["sign"];
            if (responseSTR == mySign)//验证成功OK
            {
                if (responseTxt == "true")
                {
                    string userName = other.GetOrdUserName(Request.QueryString["out_trade_no"].ToString());
                    string userNameSql = SqlEscape(userName);
                    User s = new User();
                    DataRow userRow = s.GetUserShow(userName);
                    string endDate = userRow["enddate"].ToString();
                    string userLevel = userRow["level"].ToString();
                    // Both level items are converted with ToInt16, so values outside −32768..32767
                    // throw an OverflowException.
                    double money = Convert.ToInt16(s.GetUserLevelItem(userName, "money"));
                    double settleDate = Convert.ToInt16(s.GetUserLevelItem(userName, "enddate"));
                    DataRow levelShow = s.GetLevelShow(other.GetOrdLevelID(Request.QueryString["out_trade_no"].ToString()));
                    string newLevel = levelShow["level"].ToString();
                    int levelMoney = Convert.ToInt16(levelShow["money"].ToString());
                    // This is the level's day count times the order's pay count, as text: 30 × 3
                    // gives "90", and a level day count of 0 gives "0".
                    string payDays = Convert.ToString(Convert.ToInt16(levelShow["enddate"].ToString()) * Convert.ToInt16(other.GetOrdPayCount(Request.QueryString["out_trade_no"].ToString())));

                    // Runs when the current level has nonzero money and day count and differs from
                    // the bought one. The whole days left until the end date are subtracted, so an
                    // end date 10 days ahead moves back to today.
                    if (money != 0 && settleDate != 0 && userLevel != newLevel)
                    {
                        DateTime settleDate1 = DateTime.Parse(endDate);
                        DateTime now = DateTime.Parse(DateTime.Today.ToString());
                        TimeSpan day = settleDate1.Subtract(now);
                        double days = day.Days;
                        int days2 = Convert.ToInt32(money / settleDate * days);
                        s.ExeSql("update reg set enddate='" + Convert.ToDateTime(endDate).AddDays(-days) + "' where uusername='" + userNameSql + "'");
                    }

                    string JD = levelShow["jd"].ToString();
                    // Maps the level's jd text to a code by comparing it with three configured
                    // strings. Other values are left as they are and may themselves already be
                    // "1", "2" or "3".
                    if (JD == xml.GetStr("pay/month"))
                    {
                        JD = "1";
                    }
                    else if (JD == xml.GetStr("pay/halfyear"))
                    {
                        JD = "2";
                    }
                    else if (JD == xml.GetStr("pay/year"))
                    {
                        JD = "3";
                    }

                    int periodDays = 0;
                    // Codes 1, 2 and 3 mean 30, 183 and 365 days. Any other value leaves 0, and
                    // the level and end date are then not updated.
                    switch (JD)
                    {
                        case "1":
                            periodDays = 30;
                            break;
                        case "2":
                            periodDays = 183;
                            break;
                        case "3":
                            periodDays = 365;
                            break;
                        default:
                            break;
                    }

                    if (periodDays > 0)
                    {
                        DateTime settleDate2 = Convert.ToDateTime(endDate);
                        string endDay = settleDate2.ToString("yyyy-MM-dd");
                        // An unset end date (1900-01-01 or 0001-01-01) or a free current level
                        // means the new period counts from today rather than from the stored end
                        // date.
                        if (endDay == "1900-01-01" || endDay == "0001-01-01" || money == 0)
                        {
                            // With a zero day count, only the level changes and the end date is
                            // kept.
                            if (payDays == "0")
                            {
                                s.ExeSql("update reg set [level]='" + newLevel + "' where uusername='" + userNameSql + "'");
                            }
                            else
                            {
                                s.ExeSql("update reg set [level]='" + newLevel + "',enddate='" + DateTime.Today.AddDays(Convert.ToInt16(payDays)) + "' where uusername='" + userNameSql + "'");
                            }
                        }
                        else if (payDays == "0")
                        {
                            // The period days times the pay count are added to the stored end date
                            // by SQL DATEADD: a yearly level bought twice adds 365*2 days.
                            s.ExeSql("update reg set [level]='" + newLevel + "',enddate=DATEADD(day," + periodDays + "*" + other.GetOrdPayCount(Request.QueryString["out_trade_no"].ToString()) + ",enddate) where uusername='" + userNameSql + "'");
                        }
                        else
                        {
                            // Otherwise payDays is added to the existing end date.
                            s.ExeSql("update reg set [level]='" + newLevel + "',enddate=DATEADD(day," + payDays + ",enddate) where uusername='" + userNameSql + "'");
                        }
                    }

                    // The order is marked done only after the user row has been updated.
                    s.ExeSql("update ord set done='1' where ord='" + SqlEscape(Request.QueryString["out_trade_no"].ToString()) + "'");

                    // Removing these entries forces the next reads of user and level data to
                    // reload the new values.
                    if (Cache[userName] != null)
                    {
                        Cache.Remove(userName);
                    }
                    if (Cache["UserLevel" + userName] != null)
                    {
                        Cache.Remove("UserLevel" + userName);
                    }
                    if (Cache["UserShow" + userName] != null)
                    {
                        Cache.Remove("UserShow" + userName);
                    }
                    if (Cache["levelinfo1" + userName] != null)
                    {
                        Cache.Remove("levelinfo1" + userName);
                    }
                    if (Cache["levelinfo2" + userName] != null)
                    {
                        Cache.Remove("levelinfo2" + userName);
                    }
                    // "success" is written only on the fully verified path; every other path
                    // returns an empty body.
                    Response.Write("success");
                }
            }
        }

        override protected void OnInit(EventArgs e)
        {
            // Load is wired before base.OnInit runs, so Page_Load fires during this request.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// 返回从指定URL获取的结果字符串
        /// </summary>
        /// <param name="a_strUrl">页面URL</param>
        /// <param name="timeout">请求的超时时间</param>
        /// <returns>返回取得的页面代码，如果失败，返回错误信息</returns>
        public string Get_Http(string a_strUrl, int timeout)
        {
            try
            {
                string strResult;
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(a_strUrl);

                // The response is read line by line with the system default encoding.
                myReq.Timeout = timeout;
                HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                Stream myStream = HttpWResp.GetResponseStream();

                //需要加载System.Text
                StreamReader sr = new StreamReader(myStream, Encoding.Default);

                StringBuilder strBuilder = new StringBuilder();
                while (-1 != sr.Peek())
                {
                    // ReadLine drops line breaks, so a multi-line body is joined into one string.
                    strBuilder.Append(sr.ReadLine());
                }

                return strResult = strBuilder.ToString();
            }
            catch (Exception exp)
            {
                // Any exception becomes "Error:" plus its message, so the caller gets text and not
                // a throw.
                return "Error:" + exp.Message;
            }
        }
    }
}

/*
 * Handles the payment gateway's return request and, when the order is confirmed, upgrades the
 * ordering user's membership. The page reads the order fields from the request and checks their
 * MD5 signature against the configured key. It then branches on the status code: -1 shows an
 * error, 30 shows the gateway's message, and 20 applies the upgrade. Any other code returns with
 * no message. On 20 it converts any remaining paid time, sets the new level and end date, marks
 * the order done, and clears cached data for that user. All of this runs only on the first,
 * non-postback load.
 */
using System;
using System.Web.UI;
using System.Data;
using cn.com.chinabank.CBSecurity;
using Webdisk.DAL;
using Webdisk.DBUtility;
namespace Webdisk {
    public class paydone : Page {
        Webdisk.DAL.User user = new Webdisk.DAL.User();
        Other other = new Other();
        protected string v_oid;
        protected string v_pstatus;
        protected string v_pstring;
        protected string v_pmode;
        protected string v_md5str;
        protected string v_amount;
        protected string v_moneytype;
        /// <summary>
        /// status_msg and info hold the text the page shows; both stay null when the status code is
        /// neither -1, 30 nor 20.
        /// </summary>
        protected string status_msg;
        protected string info;

        protected void Page_Load(object sender, EventArgs e) {
            if (!Page.IsPostBack) {
                v_oid = Tools.SqlFilter(Request["v_oid"]);
                v_pstatus = Tools.SqlFilter(Request["v_pstatus"]);
                v_pstring = Tools.SqlFilter(Request["v_pstring"]);
                v_pmode = Tools.SqlFilter(Request["v_pmode"]);
                v_md5str = Tools.SqlFilter(Request["v_md5str"]);
                v_amount = Tools.SqlFilter(Request["v_amount"]);
                v_moneytype = Tools.SqlFilter(Request["v_moneytype"]);

                // The signed string is order id, status, amount, currency and the configured key
                // joined with no separators, in exactly this order.
                string[] str = new string[5];
                str[0] = v_oid;
                str[1] = v_pstatus;
                str[2] = v_amount;
                str[3] = v_moneytype;
                str[4] = Config.bankmd5;
                //拼接组成串str
                String md5String = String.Concat(str);

                bool success = MD5Util.verifyMD5(md5String, v_md5str);

                // i stays -1 if v_pstatus is not an integer, because the empty catch swallows the
                // parse error. It is also forced back to -1 when the signature check fails.
                int i = -1;
                try {
                    i = int.Parse(v_pstatus);
                    if (!success) {
                        i = -1;
                    }
                }
                catch { }

                if (i == -1) {
                    status_msg = xml.GetStr("paydone/Incorrect");
                    info = status_msg;
                    return;
                }
                if (i == 30) {
                    status_msg = v_pstring;
                    info = status_msg;
                    return;
                }
                if (i != 20) {
                    return;
                }

                string v_name = other.GetOrdUserName(v_oid);//用户名
                status_msg = v_pstring;
                DataRow dr = user.GetUserShow(v_name);
                string uenddate = dr["enddate"].ToString();
                string ulevid = dr["level"].ToString();
                // Convert.ToInt16 throws if the stored value falls outside the Int16 range.
                double umoney = Convert.ToInt16(user.GetUserLevelItem(v_name, "money"));//原账户拥有钱数
                double uend = Convert.ToInt16(user.GetUserLevelItem(v_name, "enddate"));//会员剩余天数

                DataRow drl = user.GetLevelShow(other.GetOrdLevelID(v_oid));
                string upleveid = drl["level"].ToString();
                Convert.ToInt16(drl["money"].ToString());
                // upenddate is the level's day count times the order's pay count, for example 30 *
                // 2 gives "60". A value of "0" means the level sets no fixed duration.
                string upenddate = Convert.ToString(Convert.ToInt16(drl["enddate"].ToString()) * Convert.ToInt16(other.GetOrdPayCount(v_oid)));
                string uplevel = drl["level"].ToString();

                //账户有余额且等级变更时，折算剩余时间
                if (umoney != 0 && uend != 0 && ulevid != upleveid) {
                    DateTime DT1, DT2;
                    TimeSpan TS;
                    // day is the whole days left until the current end date. jday = umoney / uend
                    // * day; for example 100 over 365 days with 73 days left gives 20. That credit
                    // is taken off the amount shown in info, and the end date is moved back by
                    // day.
                    DT1 = System.DateTime.Parse(uenddate);
                    DT2 = System.DateTime.Parse(System.DateTime.Today.ToString());
                    TS = DT1.Subtract(DT2);
                    double day = TS.Days;
                    int jday = Convert.ToInt32(umoney / uend * day);
                    info = xml.GetStr("pay2/Origina") + v_amount + xml.GetStr("pay2/Yuanno") + jday + xml.GetStr("pay2/Yuan");
                    v_amount = Convert.ToString(Convert.ToInt16(v_amount) - jday);
                    info = info + xml.GetStr("pay2/Current") + v_amount + xml.GetStr("pay2/Yuan");

                    user.ExeSql("update reg set enddate='" + Convert.ToDateTime(uenddate).AddDays(-day) + "' where uusername='" + v_name + "'");
                }

                //计费方式
                string jd = drl["jd"].ToString();
                // The localized billing labels map to codes 1, 2 and 3, and values already "1",
                // "2" or "3" pass through unchanged. Anything else leaves days at 0, so the level
                // update below is skipped.
                if (jd == xml.GetStr("pay/month")) {
                    jd = "1";
                } else if (jd == xml.GetStr("pay/halfyear")) {
                    jd = "2";
                } else if (jd == xml.GetStr("pay/year")) {
                    jd = "3";
                }

                int days = 0;
                switch (jd) {
                    case "1":
                        days = 30;
                        break;
                    case "2":
                        days = 183;
                        break;
                    case "3":
                        days = 365;
                        break;
                }

                if (days > 0) {
                    string oldEnd = Convert.ToDateTime(uenddate).ToString("yyyy-MM-dd");
                    // A placeholder end date or a zero balance means no current term. The new term
                    // counts from today, or only the level changes when upenddate is "0".
                    if (oldEnd == "1900-01-01" || oldEnd == "0001-01-01" || umoney == 0) {
                        if (upenddate == "0") {
                            user.ExeSql("update reg set [level]='" + uplevel + "' where uusername='" + v_name + "'");
                        } else {
                            user.ExeSql("update reg set [level]='" + uplevel + "',enddate='" + System.DateTime.Today.AddDays(Convert.ToInt16(upenddate)) + "' where uusername='" + v_name + "'");
                        }
                    } else if (upenddate == "0") {
                        user.ExeSql("update reg set [level]='" + uplevel + "',enddate=DATEADD(day," + days + "*" + other.GetOrdPayCount(v_oid) + ",enddate) where uusername='" + v_name + "'");
                    } else {
                        user.ExeSql("update reg set [level]='" + uplevel + "',enddate=DATEADD(day," + upenddate + ",enddate) where uusername='" + v_name + "'");
                    }
                }

                // The order is marked done even when days was 0 and no level update ran.
                user.ExeSql("update ord set done='1' where ord='" + v_oid + "'");

                // These cache entries are keyed by user name, and removing them makes later reads
                // fetch the updated level and dates.
                if (Cache[v_name] != null) {
                    Cache.Remove(v_name);
                }
                if (Cache["UserLevel" + v_name] != null) {
                    Cache.Remove("UserLevel" + v_name);
                }
                if (Cache["UserShow" + v_name] != null) {
                    Cache.Remove("UserShow" + v_name);
                }
                if (Cache["levelinfo1" + v_name] != null) {
                    Cache.Remove("levelinfo1" + v_name);
                }
                if (Cache["levelinfo2" + v_name] != null) {
                    Cache.Remove("levelinfo2" + v_name);
                }
                Session["username"] = null;
                info = xml.GetStr("paydone/automaticallyrecharged") + info;
            }

        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches Page_Load to Load before base.OnInit runs.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}

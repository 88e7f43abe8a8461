/*
 * Handles the payment gateway's return request. It rebuilds an MD5 MAC from the posted
 * merchant_id, orderid, amount, date and succeed values plus the merchant key, and applies the
 * order only when succeed is "Y" and the MAC matches. Applying the order reads the buyer's current
 * level and expiry, turns unused time of an old priced level into a credit when the level changes,
 * then sets the new level and extends the expiry by the level's billing period and the order's pay
 * count. The order is then marked done and the buyer's cached user and level entries are dropped
 * so later pages reload them. On any other request only the order id and the failure text are
 * shown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.Model;
namespace Webdisk{
	/// <summary>
	/// paydonek 的摘要说明。
	/// </summary>
	public class paydonek : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.Label Lab_orderid;
        protected System.Web.UI.WebControls.Label Lab_result;
        protected System.Web.UI.WebControls.Label Lab_amount;
        /// <summary>
        /// Message text built from the xml resource strings; the credit note is written first and
        /// the recharge prefix is put in front of it at the end.
        /// </summary>
        protected string info;
        protected string v_amount;
		private User ogg=new User();
        Other other = new Other();
		private void Page_Load(object sender, System.EventArgs e)
		{
            // Merchant key that is appended as merchant_key when the MAC is rebuilt; it is only
            // hashed, never echoed back.
            string merchant_id = Config.bankmd5;
            // Each indexer read throws a NullReferenceException if that parameter is missing, so a
            // request lacking any of these fields fails before any check.
            string merchant_id2 = Request["merchant_id"].ToString();
            string orderid = Request["orderid"].ToString();
            string amount = Request["amount"].ToString();
            string date = Request["date"].ToString();
            string succeed = Request["succeed"].ToString();
            string mac = Request["mac"].ToString();
            string couponid = Request["couponid"].ToString();
            string couponvalue = Request["couponvalue"].ToString();
            string merchant_param = Request["merchant_param"].ToString();
            string plusmd5;
            // Field order and names must match the string the gateway hashed; couponid,
            // couponvalue and merchant_param are read but are not part of the signed string.
            string macNoUpcase = "merchant_id=" + merchant_id2 + "&orderid=" + orderid + "&amount=" + amount + "&date=" + date
       + "&succeed=" + succeed + "&merchant_key=" +merchant_id;
            // Produces the MD5 digest as uppercase hex, and the comparison below is
            // case-sensitive, so a lowercase mac would not match.
            plusmd5 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(macNoUpcase, "MD5");
            if (succeed == "Y" && mac == plusmd5)
            {
                Lab_orderid.Text = orderid;
                Lab_result.Text = "成功";
                // The account to update is looked up from the order, not from the session.
                string uname = other.GetOrdUserName(orderid);
                User user = new User();
                DataRow dr = user.GetUserShow(uname);
                string enddate = dr["enddate"].ToString();
                string orgLevelId = dr["level"].ToString();
                // levelMoney and levelDays are the price and period of the buyer's current level;
                // Convert.ToInt16 limits them to 32767, and larger values raise an
                // OverflowException.
                Double levelMoney = Convert.ToInt16(user.GetUserLevelItem(uname,"money"));
                double levelDays = Convert.ToInt16(user.GetUserLevelItem(uname, "enddate"));

                DataRow dr2 = user.GetLevelShow(other.GetOrdLevelID(orderid));
                string levelId = dr2["level"].ToString();
                double levelPrice = Convert.ToInt16(dr2["money"].ToString());
                // Days to add: the new level's period times the order's pay count, e.g. a 30-day
                // level bought 3 times gives "90". A level period of 0 gives "0", which the switch
                // handles separately.
                string endDate = Convert.ToString(Convert.ToInt16(dr2["enddate"].ToString()) * Convert.ToInt16(other.GetOrdPayCount(orderid)));

                // Single quotes are doubled because these values are concatenated into SQL
                // literals.
                string sqlName = (uname ?? "").Replace("'", "''");
                string sqlOrderId = orderid.Replace("'", "''");

                DateTime dtdate= new DateTime();
                //变更级别时，原级别剩余时间折算为余额
                if (levelMoney != 0 && levelDays != 0 && levelId != orgLevelId)
                {
                    // Reached only when the old level has both a price and a period and the level
                    // actually changes.
                    DateTime enddate1 = System.DateTime.Parse(enddate);
                    dtdate = DateTime.Today;
                    TimeSpan left = (enddate1.Subtract(System.DateTime.Parse(dtdate.ToString())));
                    double remainDays = left.Days;
                    // Credit is the old level's daily rate times the days left, e.g. 300 over 30
                    // days with 10 days left gives 300 / 30 * 10 = 100. TimeSpan.Days drops
                    // partial days, and an expiry already past gives a negative credit.
                    int credit = Convert.ToInt32(levelMoney / levelDays * remainDays);
                    this.info = xml.GetStr("pay2/Origina") + v_amount + xml.GetStr("pay2/Yuanno") + credit + xml.GetStr("pay2/Yuan");
                    // The credit is subtracted from v_amount before it is shown as the current
                    // amount; Convert.ToInt16 also bounds v_amount.
                    v_amount = Convert.ToString((Convert.ToInt16(v_amount) - credit));
                    info += xml.GetStr("pay2/Current") + v_amount + xml.GetStr("pay2/Yuan");
                    // Pulls the stored expiry back by the credited days so the extension below
                    // does not also count the refunded time; the local enddate string still holds
                    // the old value.
                    user.ExeSql("update reg set enddate='" + Convert.ToDateTime(enddate).AddDays(-remainDays) + "' where uusername='" + sqlName + "'");
                }

                //按级别的计时方式延长到期时间
                switch (dr2["jd"].ToString())
                {
                    // The three periods follow one pattern and differ only in the days per unit
                    // used when the level's own period is 0: 30, 183 or 365 times the pay count.
                    case "月":
                        // 1900-01-01 and 0001-01-01 count as no expiry set; only a real date on a
                        // priced current level is extended with DATEADD, which adds to the enddate
                        // now stored.
                        dtdate = Convert.ToDateTime(enddate);
                        if (dtdate.ToString("yyyy-MM-dd") != "1900-01-01")
                        {
                            dtdate = Convert.ToDateTime(enddate);
                            if (dtdate.ToString("yyyy-MM-dd") != "0001-01-01" && levelMoney != 0)
                            {
                                if (endDate == "0")
                                {
                                    user.ExeSql("update reg set [level]='" + levelId + "',enddate=DATEADD(day,30*" + other.GetOrdPayCount(orderid) + ",enddate) where uusername='" + sqlName + "'");
                                }
                                else
                                {
                                    user.ExeSql("update reg set [level]='" + levelId + "',enddate=DATEADD(day," + endDate + ",enddate) where uusername='" + sqlName + "'");
                                }
                                // This break leaves the whole switch and skips the fallback below.
                                break;
                            }
                        }
                        // Fallback for no stored expiry or a free current level: with endDate "0"
                        // only the level changes and enddate is kept; otherwise the expiry
                        // restarts at today plus endDate days.
                        if (endDate == "0")
                        {
                            user.ExeSql("update reg set [level]='" + levelId + "' where uusername='" + sqlName + "'");
                        }
                        else
                        {
                            user.ExeSql("update reg set [level]='" + levelId + "',enddate='" + DateTime.Today.AddDays(Convert.ToInt16(endDate)) + "' where uusername='" + sqlName + "'");
                        }
                        break;
                    case "半年":
                        dtdate = Convert.ToDateTime(enddate);
                        if (dtdate.ToString("yyyy-MM-dd") != "1900-01-01")
                        {
                            dtdate = Convert.ToDateTime(enddate);
                            if (dtdate.ToString("yyyy-MM-dd") != "0001-01-01" && levelMoney != 0)
                            {
                                if (endDate == "0")
                                {
                                    user.ExeSql("update reg set [level]='" + levelId + "',enddate=DATEADD(day,183*" + other.GetOrdPayCount(orderid) + ",enddate) where uusername='" + sqlName + "'");
                                }
                                else
                                {
                                    user.ExeSql("update reg set [level]='" + levelId + "',enddate=DATEADD(day," + endDate + ",enddate) where uusername='" + sqlName + "'");
                                }
                                break;
                            }
                        }
                        if (endDate == "0")
                        {
                            user.ExeSql("update reg set [level]='" + levelId + "' where uusername='" + sqlName + "'");
                        }
                        else
                        {
                            user.ExeSql("update reg set [level]='" + levelId + "',enddate='" + DateTime.Today.AddDays(Convert.ToInt16(endDate)) + "' where uusername='" + sqlName + "'");
                        }
                        break;
                    case "年":
                        dtdate = Convert.ToDateTime(enddate);
                        if (dtdate.ToString("yyyy-MM-dd") != "1900-01-01")
                        {
                            dtdate = Convert.ToDateTime(enddate);
                            if (dtdate.ToString("yyyy-MM-dd") != "0001-01-01" && levelMoney != 0)
                            {
                                if (endDate == "0")
                                {
                                    user.ExeSql("update reg set [level]='" + levelId + "',enddate=DATEADD(day,365*" + other.GetOrdPayCount(orderid) + ",enddate) where uusername='" + sqlName + "'");
                                }
                                else
                                {
                                    user.ExeSql("update reg set [level]='" + levelId + "',enddate=DATEADD(day," + endDate + ",enddate) where uusername='" + sqlName + "'");
                                }
                                break;
                            }
                        }
                        if (endDate == "0")
                        {
                            user.ExeSql("update reg set [level]='" + levelId + "' where uusername='" + sqlName + "'");
                        }
                        else
                        {
                            user.ExeSql("update reg set [level]='" + levelId + "',enddate='" + DateTime.Today.AddDays(Convert.ToInt16(endDate)) + "' where uusername='" + sqlName + "'");
                        }
                        break;
                }

                // Runs for every verified return, including a jd value outside the three cases,
                // where neither level nor expiry was changed.
                user.ExeSql("update ord set done='1' where ord='" + sqlOrderId + "'");

                //清除用户缓存
                if (Cache[uname] != null)
                {
                    // Cache keys are the user name alone and with the UserLevel, UserShow,
                    // levelinfo1 and levelinfo2 prefixes; each is removed so the next read loads
                    // the updated row.
                    Cache.Remove(uname);
                }
                if (Cache["UserLevel" + uname] != null)
                {
                    Cache.Remove("UserLevel" + uname);
                }
                if (Cache["UserShow" + uname] != null)
                {
                    Cache.Remove("UserShow" + uname);
                }
                if (Cache["levelinfo1" + uname] != null)
                {
                    Cache.Remove("levelinfo1" + uname);
                }
                if (Cache["levelinfo2" + uname] != null)
                {
                    Cache.Remove("levelinfo2" + uname);
                }
                // Clears the username held in the current request's session.
                Session["username"] = null;
                // The recharge prefix goes in front of any credit note built above.
                info = xml.GetStr("paydone/automaticallyrecharged") + info;
            }
            else
            {
                // A failed or unverified return changes no data and only shows the order id with
                // the failure text.
                Lab_orderid.Text = orderid;
                Lab_result.Text = "失败";
            }
		}
		#region Web窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

/*
 * Handles an account level purchase: on first load it validates the request, prices the chosen
 * level, and either charges the payer's stored balance and applies the upgrade at once, or records
 * a pending order and fills the fields for an external payment form. The price is the level's
 * money times paycount. Switching from another paid level credits the unused days, and any stored
 * balance is subtracted before a gateway charge. The first load stores the order id, level name,
 * description and amount in ViewState, and the Submit1 postback reads them back to build a
 * redirect to the Alipay gateway, so it depends on that load having run first.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DBUtility;
	using Webdisk.DAL;
	using Login = Webdisk.DAL.Login;

	/// <summary>
	/// Page class; the protected string fields hold the order and signature values computed in
	/// Page_Load.
	/// </summary>
	public class pay2 : System.Web.UI.Page
	{
		protected string pmode_id;    
		protected string v_rcvname ;	    // 订货人姓名 
		protected string v_rcvaddr ;        // 订货人地址
		protected string v_rcvtel;			// 订货人电话
		protected string v_rcvpost;			// 订货人邮编
		protected string v_ordername; 
		protected string v_orderstatus;
		protected string v_amount;			// 订购金额
		protected string v_moneytype;			// 币种，0为人民币
		protected string v_md5info;
		protected string v_mid;		        // 商户编号是一组数字
		protected string v_url;				// 商户的url
		protected string v_oid;             // 订单号
		protected string v_ymd;				// 订单产生的时间
		protected string v_orderemail;		// 订货人的email地址 	
		protected string v_info;            // 交易说明
		protected string lx;                //级别

		protected string submiturl;			// 提交的地址

		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.Panel Panel2;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Panel Panel3;
		protected string paycount;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				// banksubmit "0" selects the bank-selection address; any other value selects the
				// direct gateway address.
				if(Webdisk.DAL.Config.banksubmit=="0")
				{
                    submiturl = "https://pay.chinabank.com.cn/select_bank";
				}
				else
				{
                    submiturl = "https://pay3.chinabank.com.cn/PayGate";
				}
				// usepay "1" shows Panel1, "2" shows Panel2, and any other value shows Panel3; the
				// same setting later picks the return page and the signature format.
				if(Webdisk.DAL.Config.usepay=="1")
				{
				    Panel1.Visible=true;
					Panel2.Visible=false;
					Panel3.Visible=false;
				}
				else if(Webdisk.DAL.Config.usepay=="2")
				{
					Panel1.Visible=false;
					Panel2.Visible=true;
					Panel3.Visible=false;
				}
				else
				{
					Panel1.Visible=false;
					Panel2.Visible=false;
					Panel3.Visible=true;
				}

				// paycount must parse as an integer above zero, so "0", "-1", "abc" or a missing
				// value all end on the error page.
				if(Request["paycount"]==null || !(int.TryParse(Request["paycount"].ToString(), out int count) && count>0))
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("pay2/quantity"),true);
					return;
				}
				else
				{
					paycount=Webdisk.DBUtility.Tools.SqlFilter(Request["paycount"].ToString());
				}

				User user=new User();
				string username;
				string session_username;

				// payuser is the account being upgraded; without it the response ends with no
				// output.
				if(Request.QueryString["payuser"]!=null)
				{
					username=Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["payuser"].ToString());
				}
				else
				{
					Response.End();
					return;
				}

				if(Session["username"]!=null)
				{
					session_username=Session["username"].ToString();
				}
				else
				{
					// With no session, the payer is the same as payuser, and paydec later stays
					// "0", so nothing is taken from a stored balance.
					session_username=Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["payuser"].ToString());
				}

				// When a LoginOther cache entry exists for the payer, the login row is read using
				// the password cookie after decryption, and the purchase continues only if limit15
				// is "1".
				if(Cache["LoginOther"+session_username]!=null)
				{
					Login L=new Login();
					DataRow Dr= L.GetShow(session_username,Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value,Webdisk.DBUtility.Tools.Key));
					if(Dr["limit15"].ToString()!="1")
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("pay2/notupgrade"),true);
						return;
					}
				}

				v_mid =Webdisk.DAL.Config.bankcode; // 商户编号是一组数字
				DateTime now = DateTime.Now ;
				v_ymd = now.ToString("yyyyMMdd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
				string ordertime = now.ToString("HHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
				// The order id joins the date as yyyyMMdd, the merchant code and the time as
				// HHmmss, so two orders in the same second get the same id.
				v_oid = v_ymd + v_mid + ordertime;
				ViewState["v_oid"]=v_oid;

				if (Webdisk.DAL.Config.usepay == "1")
				{
					v_url = Webdisk.DAL.Other.GetWebSite() + "/paydone.aspx";
				}
				else
				{
					v_url = Webdisk.DAL.Other.GetWebSite() + "/paydonek.aspx";
				}

                DataRow dr1= user.GetUserShow(session_username);
                // Balance available for this payment; it counts only when a user is logged in.
                string paydec = Session["username"]!=null ? dr1["money"].ToString() : "0";

                dr1=user.GetUserShow(username);
                string oldEnddate = dr1["enddate"].ToString();
                string lx1=dr1["level"].ToString();

				// Money and day count for the target user's current level; they feed the refund
				// for unused days.
				double oldmoney=Convert.ToInt16(user.GetUserLevelItem(username,"money"));
				double olddays=Convert.ToInt16(user.GetUserLevelItem(username,"enddate"));

				DataRow drlevel=user.GetLevelShow(Convert.ToInt16(Webdisk.DBUtility.Tools.SqlFilter(Request["type"].ToString())));
				lx=drlevel["level"].ToString();
				ViewState["lx"]=lx;

				if(drlevel["sm"].ToString()!="")
					ViewState["sm"]=drlevel["sm"].ToString();
				else
					ViewState["sm"]=lx;

				int newmoney=Convert.ToInt16(drlevel["money"].ToString());
				// A cheaper level than the current one is refused unless logged-in users are
				// buying for themselves.
				if(oldmoney>newmoney && (username!=session_username || Session["username"]==null))
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("pay2/Notnecessary"),true);
					return;
				}

				if(drlevel["money"]==null || drlevel["money"].ToString()=="0")
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("pay2/Notnecessary"),true);
					return;
				}

				// Full price before credits, e.g. level money 20 and paycount 3 give "60".
				v_amount=System.Convert.ToString(System.Convert.ToInt32(drlevel["money"].ToString())*System.Convert.ToInt32(paycount));
				ViewState["v_amount"]=v_amount;
				v_rcvaddr = "";        // 订货人地址

				// The credit applies only when the user already has a paid level and is moving to
				// a different one.
				if(oldmoney!=0 && lx1!=lx)
				{
					TimeSpan left = System.DateTime.Parse(oldEnddate).Subtract(System.DateTime.Parse(System.DateTime.Today.ToString()));
					int leftdays = left.Days;
					if(leftdays>=0 && olddays>0)
					{
						// Value of the unused days, e.g. oldmoney 30, olddays 30, leftdays 10 give
						// a credit of 10, so "60" becomes "50"; Convert.ToInt32 rounds fractional
						// results to the nearest integer.
						int dec=System.Convert.ToInt32(oldmoney/olddays*leftdays);
						v_info=xml.GetStr("pay2/Origina") + v_amount + xml.GetStr("pay2/Yuanno") + dec + xml.GetStr("pay2/Yuan");
						v_amount=System.Convert.ToString(System.Convert.ToInt16(v_amount)-dec);
						ViewState["v_amount"]=v_amount;
						v_info=v_info + xml.GetStr("pay2/Current") + v_amount + xml.GetStr("pay2/Yuan");
						if (Session["username"]!=null && System.Convert.ToInt32(paydec) >= System.Convert.ToInt32(v_amount)) //余额付清时在此扣除；网关订单由付款后的返回页扣除
							user.ExeSql("update reg set enddate='" + System.Convert.ToDateTime(oldEnddate).AddDays(-leftdays) + "' where uusername='" + username + "'");
					}
				}

				// Gateway path: the balance is subtracted first, e.g. amount 50 and balance 20
				// leave 30 for the gateway; without a session the full amount is charged.
				if (Session["username"]==null || System.Convert.ToInt32(paydec) < System.Convert.ToInt32(v_amount))
				{
					v_amount =System.Convert.ToString(System.Convert.ToInt32(v_amount)-System.Convert.ToInt32(paydec));
					ViewState["v_amount"]=v_amount;
					v_rcvname = session_username;      // 订货人姓名 
					v_orderemail = "";
					v_rcvtel = "";		   // 订货人电话
					v_rcvpost = "";			// 订货人邮编
					v_moneytype = "0";

					// The two signature formats differ in field order and layout; both include the
					// merchant key from configuration.
					if (Webdisk.DAL.Config.usepay == "1")
					{
						v_md5info = cn.com.chinabank.CBSecurity.MD5Util.getMD5(v_amount + v_moneytype + v_oid + v_mid + v_url + Webdisk.DAL.Config.bankmd5);
					}
					else
					{
						v_md5info = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("merchant_id=" + v_mid + "&orderid=" + v_oid + "&amount=" + v_amount + "&merchant_url=" + v_url + "&merchant_key=" + Webdisk.DAL.Config.bankmd5, "MD5");
					}

					// Records the order with done left blank, unlike the '1' written on the
					// balance path, then returns so the page renders the payment form instead of
					// applying the upgrade.
					user.ExeSql("insert into ord (username,ord,lx,buycount,[money],done,[datetime],fromusername) values ('" + username + "','" + v_oid + "'," + Webdisk.DBUtility.Tools.SqlFilter(Request["type"].ToString()) + "," + Webdisk.DBUtility.Tools.SqlFilter(Request["paycount"].ToString()) + "," + v_amount + ",'','" + System.DateTime.Now + "','" + session_username + "')");
					return;
				}

				drlevel=user.GetLevelShow(Convert.ToInt16(Webdisk.DBUtility.Tools.SqlFilter(Request["type"].ToString())));
				string datepart=Webdisk.DBUtility.SQLHelperSQL.GetStringDate();
				// Days to add, from the level's day count times paycount; "0" means the level sets
				// no day count.
				string adddays=System.Convert.ToString(System.Convert.ToInt16(drlevel["enddate"].ToString())*System.Convert.ToInt16(Webdisk.DBUtility.Tools.SqlFilter(Request["paycount"].ToString())));
				string level=drlevel["level"].ToString();
				string jd=drlevel["jd"].ToString();

				// Converts the level's period text to a code, so the switch works with either the
				// text or an existing code "1" to "3".
				if(jd==xml.GetStr("pay/month"))
					jd="1";
				else if(jd==xml.GetStr("pay/halfyear"))
					jd="2";
				else if(jd==xml.GetStr("pay/year"))
					jd="3";

				int perdays=0;
				switch(jd)
				{
					case "1":
						perdays=30;
						break;
					case "2":
						perdays=183;
						break;
					case "3":
						perdays=365;
						break;
				}

				// An unrecognized period leaves perdays at 0, and then neither the level nor the
				// end date is changed.
				if(perdays>0)
				{
					DateTime oldEnd = System.Convert.ToDateTime(oldEnddate);
					// A real end date on a paid level is extended from its current value;
					// placeholder dates 1900-01-01 or 0001-01-01 start from today instead.
					if(oldEnd.ToString("yyyy-MM-dd")!="1900-01-01" && oldEnd.ToString("yyyy-MM-dd")!="0001-01-01" && oldmoney!=0)
					{
						if(adddays=="0")
						{
							// With no day count on the level, the period is used, e.g. a yearly
							// level with paycount 2 adds 365*2 = 730 units of datepart.
							user.ExeSql("update reg set [level]='" + level + "',enddate=DATEADD(" + datepart + "," + perdays + "*" + Webdisk.DBUtility.Tools.SqlFilter(Request["paycount"].ToString()) + ",enddate) where uusername='" + username + "'");
						}
						else
						{
							user.ExeSql("update reg set [level]='" + level + "',enddate=DATEADD(" + datepart + "," + adddays + ",enddate) where uusername='" + username + "'");
						}
					}
					else
					{
						if(adddays=="0")
						{
							user.ExeSql("update reg set [level]='" + level + "' where uusername='" + username + "'");
						}
						else
						{
							user.ExeSql("update reg set [level]='" + level + "',enddate='" + System.DateTime.Today.AddDays(System.Convert.ToInt16(adddays)) + "' where uusername='" + username + "'");
						}
					}
				}

                // A credit larger than the price makes v_amount negative, e.g. "-15"; dropping the
                // sign adds 15 to the payer's balance instead of subtracting.
                if (System.Convert.ToInt32(v_amount) >= 0)
                    user.ExeSql("update reg set [money]=[money]-" + v_amount + " where uusername='" + session_username + "'");
                else
                    user.ExeSql("update reg set [money]=[money]+" + v_amount.Remove(0, 1) + " where uusername='" + session_username + "'");

				// Removes cached user and level data for the target, and for the payer if
				// different, so later pages read the new level and balance.
				if(Cache[username]!=null)
				{
					Cache.Remove(username);
				}
				if(Cache["UserShow"+username]!=null)
				{
					Cache.Remove("UserShow"+username);
				}
				if(Cache["levelinfo1"+username]!=null)
				{
					Cache.Remove("levelinfo1"+username);
				}
				if(Cache["levelinfo2"+username]!=null)
				{
					Cache.Remove("levelinfo2"+username);
				}
				if(username!=session_username)
				{
					if(Cache[session_username]!=null)
					{
						Cache.Remove(session_username);
					}
					if(Cache["UserShow"+session_username]!=null)
					{
						Cache.Remove("UserShow"+session_username);
					}
				}
				Session["username"] = null;
				// Completed order record with done '1' and the amount after credits.
				user.ExeSql("insert into ord (username,ord,lx,buycount,[money],done,[datetime],fromusername) values ('" + username + "','" + v_oid + "'," + Webdisk.DBUtility.Tools.SqlFilter(Request["type"].ToString()) + "," + Webdisk.DBUtility.Tools.SqlFilter(Request["paycount"].ToString()) + "," + v_amount + ",'1','" + System.DateTime.Now + "','" + session_username + "')");
				Server.Transfer("message_ok.aspx?info="+xml.GetStr("pay2/Upgradesuccessfully")+"&url=right.aspx",true);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			Submit1.ServerClick += new System.EventHandler(this.Submit1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion


		/// <summary>
		/// Runs on postback and needs the ViewState values stored by the first load; missing
		/// entries make ToString throw.
		/// </summary>
		private void Submit1_ServerClick(object sender, System.EventArgs e)
		{
			v_oid =ViewState["v_oid"].ToString();
			
			string url = "https://www.alipay.com/cooperate/gateway.do?";
			string service="create_digital_goods_trade_p";
			string partner=Webdisk.DAL.Config.alipaypartner; 
			string sign_type="MD5";
			string subject=ViewState["lx"].ToString();
			string orderName=ViewState["sm"].ToString();
			// One item at the whole order amount, so the price carries the full charge.
			string num="1";
			string price=ViewState["v_amount"].ToString();
			// The product address drops the first seven characters of the site address.
			string show_url=Webdisk.DAL.Other.GetWebSite().Remove(0,7);
			string seller_email=Webdisk.DAL.Config.alipayemail;
			string key=Webdisk.DAL.Config.alipaykey;
			string return_url=Webdisk.DAL.Other.GetWebSite()+"/Alipay_Return.aspx";
			string notify_url=Webdisk.DAL.Other.GetWebSite()+"/Alipay_Notify.aspx";

			Gateway.AliPay aplCls = new Gateway.AliPay();
			string Postpay= aplCls.CreatUrl(url,
				service,
				partner, 
				sign_type, 
				v_oid,
				subject,
				orderName,
				num, 
				price,
				show_url, 
				seller_email, 
				key,
				return_url,
				notify_url);
			// Sends the browser to the signed gateway address built from these values; the return
			// and notify pages handle the result.
			Response.Redirect(Postpay);
			
		}


		public pay2()
		{
		}
	}
}

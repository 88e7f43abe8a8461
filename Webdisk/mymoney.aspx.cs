/*
 * Lets the signed-in user see two balances from table reg, redeem a card by code and password, and
 * convert jf into money. Page_Load first calls Level.GetLoginInfo. When a "LoginOther" cache entry
 * exists for the user, it re-reads the account with the decrypted password cookie and sends the
 * user to the error page unless limit15 is "1". Button1 claims an unused card and credits reg.
 * Button2 debits jf at the configured rate and credits money. Both handlers remove the two cache
 * entries keyed by the user name after changing the balances.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Login = Webdisk.DAL.Login;

namespace Webdisk
{
    public class mymoney : System.Web.UI.Page
    {
        Card card = new Card();

        User user = new User();


        protected HtmlInputButton Button1;
        protected HtmlInputText cardcode;
        protected RequiredFieldValidator RequiredFieldValidator7;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected ValidationSummary ValidationSummary1;
        protected HtmlInputText cardpass;
        protected Label yuan;
        protected HtmlInputText dh;
        protected HtmlInputButton Button2;
        protected Label ye;
        protected Label jf;
        protected Panel Panel1;
        protected RegularExpressionValidator RegularExpressionValidator1;

        private void Page_Load(object sender, System.EventArgs e)
        {
            Level.GetLoginInfo();

            // Session["username"] must already be set here, since ToString on a null session value
            // throws.
            if (Cache["LoginOther" + Session["username"].ToString()] != null)
            {
                Login login = new Login();
                DataRow dr = login.GetShow(Session["username"].ToString(), Tools.Decrypt(Request.Cookies["password"].Value, Tools.Key));
                if (dr["limit15"].ToString() != "1")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("mymoney/recharge"), true);
                    Response.End();
                }
            }

            if (!this.Page.IsPostBack)
            {
                if (Session["username"] != null)
                {
                    DataRow dtusers = user.GetUserShow(Session["username"].ToString());
                    ye.Text = dtusers["money"].ToString();
                    jf.Text = dtusers["jf"].ToString();
                }
                // When Config.jf_use is not "1", the conversion panel is hidden and Button2 is not
                // offered.
                if (Config.jf_use.Trim() == "1")
                {
                    yuan.Text = Config.jf2;
                    // Integer division truncates: jf 250 at rate 10 gives 25. A rate of 0 throws
                    // DivideByZeroException.
                    dh.Value = System.Convert.ToString(int.Parse(jf.Text) / int.Parse(yuan.Text));
                }
                else
                {
                    Panel1.Visible = false;
                }
            }
        }
        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN:该调用是 ASP.NET Web 窗体设计器所必需的。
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
            this.Button1.ServerClick += new System.EventHandler(this.Button1_ServerClick);
            this.Button2.ServerClick += new System.EventHandler(this.Button2_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void Button1_ServerClick(object sender, System.EventArgs e)
        {
            Level.GetLoginInfo();

            // OleDb binds ? placeholders by position, so the parameter order must match the SQL,
            // and the names are ignored. Only a card with a matching code and password and no
            // owner is updated, so a card can be claimed once; a repeat submit affects 0 rows and
            // reaches the error page.
            if (SQLHelperSQL.ExecuteSql("update card set [username]=?,[datetime]=? where cardcode=? and cardpass=? and ([username] is null or [username]='')", new OleDbParameter("@username", Session["username"].ToString()), new OleDbParameter("@datetime", System.DateTime.Now), new OleDbParameter("@cardcode", Tools.SqlFilter(Tools.FilterStrLogin(cardcode.Value))), new OleDbParameter("@cardpass", Tools.SqlFilter(Tools.FilterStrLogin(cardpass.Value)))) > 0)
            {
                // The card's value is looked up again and concatenated into the SQL text, so
                // GetInfo must return a number.
                user.ExeSql("update reg set [money]=[money]+" + card.GetInfo(Tools.FilterStrLogin(cardcode.Value), Tools.SqlFilter(Tools.FilterStrLogin(cardpass.Value))) + " where uusername='" + Session["username"].ToString() + "'");
                // jf grows by the card value times Config.jf1: a value of 50 with jf1 of 2 adds
                // 100.
                user.ExeSql("update reg set jf=jf+" + System.Convert.ToString(int.Parse(card.GetInfo(Tools.FilterStrLogin(cardcode.Value), Tools.SqlFilter(Tools.FilterStrLogin(cardpass.Value)))) * int.Parse(Config.jf1)) + " where uusername='" + Session["username"].ToString() + "'");

                //如果缓存里有用户信息
                if (Cache[Session["username"].ToString()] != null)
                {
                    Cache.Remove(Session["username"].ToString());
                }

                //如果缓存里有用户信息
                if (Cache["UserShow" + Session["username"].ToString()] != null)
                {
                    Cache.Remove("UserShow" + Session["username"].ToString());
                }
                // Clearing the session user name happens only after a redeem; Button2 keeps it.
                Session["username"] = null;

                //跳转页面
                Server.Transfer("message_ok.aspx?info=" + xml.GetStr("mymoney/successfully") + "&url=mymoney.aspx", true);
            }
            else
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("mymoney/Invalid"), true);
            }
        }

        private void Button2_ServerClick(object sender, System.EventArgs e)
        {
            Level.GetLoginInfo();

            // && short-circuits, so an amount of 0 or less skips the update. The jf>=? guard makes
            // the update match no row when the balance is too small. For example, rate 10 and
            // amount 3 deduct 30 only if jf is at least 30.
            if (int.Parse(dh.Value) > 0 && SQLHelperSQL.ExecuteSql("update reg set jf=jf-? where uusername=? and jf>=?", new OleDbParameter("@jf", int.Parse(yuan.Text) * int.Parse(dh.Value)), new OleDbParameter("@uusername", Session["username"].ToString()), new OleDbParameter("@jf2", int.Parse(yuan.Text) * int.Parse(dh.Value))) > 0)
            {
                // money rises by the number of units entered, not by the jf deducted: entering 3
                // at rate 10 adds 3.
                user.ExeSql("update reg set [money]=[money]+" + dh.Value + " where uusername='" + Session["username"].ToString() + "'");

                //如果缓存里有用户信息
                if (Cache[Session["username"].ToString()] != null)
                {
                    Cache.Remove(Session["username"].ToString());
                }

                //如果缓存里有用户信息
                if (Cache["UserShow" + Session["username"].ToString()] != null)
                {
                    Cache.Remove("UserShow" + Session["username"].ToString());
                }

                //跳转页面
                Server.Transfer("message_ok.aspx?info=" + xml.GetStr("mymoney/succ") + "&url=mymoney.aspx", true);
            }
            else
            {
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("mymoney/nullity"), true);
            }
        }
    }
}

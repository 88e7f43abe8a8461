/*
 * Serves as the login entry page and, on a first (non-postback) request, routes the visitor in a
 * fixed order. A query string made of one bare value goes to that user's myspace.aspx, or, when
 * the raw URL contains "??", redirects through a short-URL lookup. Otherwise, a host name whose
 * first label is a registered name, or a host mapped to a user, transfers to that user's space. If
 * no transfer happens, credentials from the query string, the form, or encrypted cookies go to
 * xml.logincheck. Each Server.Transfer, Redirect plus End, or return stops the request, so later
 * checks only run when earlier ones did not fire.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Webdisk.DAL;

namespace Webdisk
{
    public class index : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlInputText username;
        protected System.Web.UI.HtmlControls.HtmlInputText Password;
        protected System.Web.UI.WebControls.Button Button;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.HyperLink copyright;
        protected System.Web.UI.WebControls.Panel Panel1;
        protected System.Web.UI.WebControls.Panel Panel2;
        protected System.Web.UI.HtmlControls.HtmlTableRow vcode;
        protected System.Web.UI.WebControls.CheckBox save1;
        protected System.Web.UI.WebControls.DropDownList save;
        protected System.Web.UI.WebControls.Button Button2;
        public string Title;
        public string bottom;
        public string adv1;

        /// <summary>
        /// Used for the host-to-user lookups in Page_Load.
        /// </summary>
        Webdisk.DAL.User u = new Webdisk.DAL.User();
        /// <summary>
        /// Hold the filtered credentials for one request only; each login branch overwrites them
        /// before calling logincheck.
        /// </summary>
        string loginName = "";
        string loginPassword = "";
        private void Page_Load(object sender, System.EventArgs e)
        {

            if (!IsPostBack)
            {
                // Runs before any Config values are read when Tools.FileStart is empty.
                if (Webdisk.DBUtility.Tools.FileStart == "")
                {
                    process.GetKey();
                }
                Title = Config.Title;
                bottom = Config.bottom;

                adv1 = Config.Adv1;

                // A query with no '=', as in "index.aspx?bob", parses as one entry with a null
                // key, so QueryString[0] is "bob" and the request goes to
                // myspace.aspx?username=bob.
                if (Request.QueryString.Count == 1 && Request.QueryString.Keys[0] == null)
                {
                    if (Request.RawUrl.IndexOf("??") == -1)
                    {
                        Server.Transfer("myspace.aspx?username=" + Request.QueryString[0].ToString(), true);
                    }
                    else
                    {
                        //短URL
                        DAL.Other shorturl = new DAL.Other();
                        // For "index.aspx??abc" the single value is "?abc"; TrimStart removes the
                        // leading '?' so "abc" is looked up, and the returned string is the
                        // redirect target.
                        Response.Redirect(shorturl.GetShortUrlIDID(Request.QueryString[0].ToString().TrimStart('?')));
                        Response.End();
                    }
                }
                else
                {
                    // Authority includes any non-default port, so "localhost:8080" does not equal
                    // "localhost" and is not excluded by this test.
                    string s_Url = Request.Url.Authority;
                    if (s_Url != "127.0.0.1" && s_Url.IndexOf("192.168.") < 0 && s_Url != "localhost")
                    {
                        if (s_Url.IndexOf(".") > 0)
                        {
                            // Requires at least two dots, e.g. "bob.example.com" gives the label
                            // "bob". "example.com" has one dot and is skipped.
                            if (s_Url.IndexOf(".") != s_Url.LastIndexOf("."))
                            {
                                if (s_Url.Substring(0, s_Url.IndexOf(".")) != "www")
                                {
                                    // NoTwoUrl is searched with IndexOf on the whole setting
                                    // string, so the label is excluded whenever it occurs anywhere
                                    // inside it. It must also pass u.GetTwoUrl.
                                    if (Config.NoTwoUrl.IndexOf(s_Url.Substring(0, s_Url.IndexOf("."))) < 0 && u.GetTwoUrl(s_Url.Substring(0, s_Url.IndexOf("."))))
                                    {
                                        Server.Transfer("myspace.aspx?username=" + s_Url.Substring(0, s_Url.IndexOf(".")));
                                    }
                                }
                            }
                        }
                    }
                }

                // A non-empty result is the user name mapped to this host. The same lookup is
                // repeated for the transfer.
                if (u.GetAllowUrlUser(Request.Url.Authority) != "")
                {
                    Server.Transfer("myspace.aspx?username=" + u.GetAllowUrlUser(Request.Url.Authority));
                }

                xml c = new xml();

                if (Request.QueryString["username"] != null && Request.QueryString["password"] != null)
                {
                    // The query-string login is accepted only when the validation-code setting is
                    // not "1" or the user is "guest". Otherwise control falls through to the form
                    // and cookie checks.
                    if (Webdisk.DAL.Config.ValidateCode != "1" || Request.QueryString["username"].ToString() == "guest")
                    {
                        if (Request.QueryString["save"] != null)
                        {
                            save.SelectedValue = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["save"].ToString());
                        }

                        loginName = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString());

                        loginPassword = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["password"].ToString());

                        // The first argument is 1 for query-string and form logins and 0 for
                        // cookie logins; the return skips every later branch.
                        c.logincheck(1, loginName, loginPassword, "0", "");

                        return;
                    }

                }

                if (Request.Form["username"] != null)
                {
                    if (Request.Form["password"] != null)
                    {
                        // Even on a form login, the save choice is still taken from the query
                        // string.
                        if (Request.QueryString["save"] != null)
                        {
                            save.SelectedValue = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["save"].ToString());
                        }
                        loginName = Webdisk.DBUtility.Tools.SqlFilter(Request.Form["username"].ToString());
                        loginPassword = Webdisk.DBUtility.Tools.SqlFilter(Request.Form["password"].ToString());
                        c.logincheck(1, loginName, loginPassword, "0", "");
                        return;
                    }
                }

                // Without braces, the inner if is the whole body of this one, so both cookies must
                // exist.
                if (Request.Cookies["username"] != null)

                    if (Request.Cookies["password"] != null)
                    {
                        // Both cookie values are decrypted with Tools.Key; only the username is
                        // then URL-decoded.
                        loginName = Webdisk.DBUtility.Tools.SqlFilter(Server.UrlDecode(Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["username"].Value, Webdisk.DBUtility.Tools.Key)));
                        loginPassword = Webdisk.DBUtility.Tools.SqlFilter(Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value, Webdisk.DBUtility.Tools.Key));
                        c.logincheck(0, loginName, loginPassword, "0", "");
                        return;
                    }

                // Reached only when no login was attempted. Request["j"] searches query string,
                // form, cookies and server variables, and a non-empty value is kept in
                // Session["j"].
                if (Request["j"] != null)
                {
                    if (Request["j"].ToString() != "")
                        Session["j"] = Request["j"].ToString();

                }
            }
        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
            // Binds the view-state check to this session's id. It is set during init, before view
            // state is loaded on a postback.
            ViewStateUserKey = Session.SessionID;
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}

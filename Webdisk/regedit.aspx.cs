/*
 * Lets a logged-in user edit their profile. On the first request the form is filled from the
 * User.GetUserShow row. The current email is saved in ViewState so a later submit can tell whether
 * it changed. On submit the user is re-authenticated from the username and password cookies, and
 * UserUpdate saves the profile. A non-empty password triggers the database, cookie and optional
 * FTP password updates. A non-empty answer triggers ChangeAnswer. A changed email, with
 * Config.mailval on, resets activation and mails a new passcode. Cached entries for the user are
 * then removed, and the request is transferred to a message page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	/// <summary>
	/// regedit 的摘要说明。
	/// </summary>
    public class regedit : System.Web.UI.Page
    {
        /// <summary>
        /// These controls are declared in the .aspx markup and bound by ID, so renaming a field
        /// needs the same change there.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText username;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button2;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
        protected System.Web.UI.WebControls.RadioButtonList sex;
        protected System.Web.UI.HtmlControls.HtmlInputText url;
        protected System.Web.UI.HtmlControls.HtmlInputText realname;
        protected System.Web.UI.HtmlControls.HtmlInputText phone;
        protected System.Web.UI.HtmlControls.HtmlInputText address;
        protected System.Web.UI.HtmlControls.HtmlInputText company;
        protected System.Web.UI.HtmlControls.HtmlInputText bm;
        protected System.Web.UI.HtmlControls.HtmlInputText Password1;
        protected System.Web.UI.HtmlControls.HtmlInputText Password2;
        protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
        protected System.Web.UI.HtmlControls.HtmlInputText email;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected System.Web.UI.HtmlControls.HtmlInputText uquestion;
        protected System.Web.UI.HtmlControls.HtmlInputText uanswer;
        protected System.Web.UI.HtmlControls.HtmlTextArea recommend;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
        protected System.Web.UI.WebControls.CompareValidator CompareValidator2;
        protected System.Web.UI.WebControls.LinkButton check;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator1;
        protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator2;
        protected System.Web.UI.HtmlControls.HtmlInputText qq;
        protected System.Web.UI.HtmlControls.HtmlInputText msn;
        protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;

        /// <summary>
        /// This field hides the inherited Page.User property, so inside this class User and
        /// this.User refer to this data-access object.
        /// </summary>
        User User = new User();
        /// <summary>
        /// Set only on the first GET for the markup to display; it stays unset on postbacks.
        /// </summary>
        protected string vusername;
        private void Page_Load(object sender, System.EventArgs e)
        {
            Level.GetLoginInfo();
            // On a postback the controls already hold the posted values, so filling them again
            // from the database would overwrite the user's edits.
            if (!IsPostBack)
            {
                if (Session["username"] !=null)
                {
                    // A "LoginOther" cache entry for this name sends the request to the error page
                    // before any profile data is loaded.
                    if (Cache["LoginOther" + Session["username"].ToString()] !=null )
                    {
                        Server.Transfer("message_err.aspx?info=" + xml.GetStr("regedit/notauthorized"),true);
                        Response.End();
                    }
                    vusername = Session["username"].ToString();
                    DataRow dr = User.GetUserShow(Session["username"].ToString());
                    uquestion.Value =dr["uquestion"].ToString();
                    email.Value =dr["uemail"].ToString();
                    //用于判断邮箱是否已确认
                    this.ViewState["mail"] = email.Value;
                    url.Value =dr["url"].ToString();
                    qq.Value =dr["qq"].ToString();
                    msn.Value =dr["msn"].ToString();
                    realname.Value =dr["realname"].ToString();
                    phone.Value =dr["phone"].ToString();
                    address.Value =dr["address"].ToString();
                    company.Value =dr["company"].ToString();
                    bm.Value =dr["bm"].ToString();
                    recommend.Value =  dr["recommend"].ToString();
                    // An empty sex keeps the list's default selection; a stored value that matches
                    // no list item would make the SelectedValue setter throw
                    // ArgumentOutOfRangeException.
                    if (dr["sex"].ToString() != "")
                    {
                        sex.SelectedValue =dr["sex"].ToString();
                    }
                    // Only the literal username "guest" gets a disabled submit button.
                    if (Session["username"].ToString() == "guest")
                    {
                        Submit1.Disabled =true;
                    }
                }
            }
        }

        #region Web 窗体设计器生成的代码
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
            this.Submit1.ServerClick += new System.EventHandler(this.useradd_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void ImageButton1_Click(object sender, System.EventArgs e)
        {
            
        }

        private void useradd_Click(object sender, System.EventArgs e)
        {
            if (this.User.Login(Server.UrlDecode(Tools.SqlFilter(Request.Cookies["username"].Value)), Tools.SqlFilter(Tools.Decrypt(Request.Cookies["password"].Value, Tools.Key))))
            {
                Level.GetLoginInfo();
                Webdisk.Model.reg reg = new Webdisk.Model.reg();
                {
                    // The name comes from the session, not the form, so the update always targets
                    // the session's own account.
                    reg.Name = Session["username"].ToString();
                    // Password and answer are hashed even when left blank; only ChangePassword and
                    // ChangeAnswer below depend on the fields being non-empty.
                    reg.Password = Tools.MD5(Tools.SqlFilter(Password1.Value.Trim()), Config.passtype);
                    reg.Question = Tools.SqlFilter(uquestion.Value.Trim());
                    reg.Answer = Tools.MD5(Tools.SqlFilter(uanswer.Value.Trim()), Config.passtype);
                    reg.Mail = Tools.SqlFilter(email.Value.Trim());
                    reg.Sex = Tools.SqlFilter(sex.SelectedValue);
                    reg.Url = Tools.SqlFilter1(url.Value.Trim());
                    reg.QQ = Tools.SqlFilter(qq.Value.Trim());
                    reg.Msn = Tools.SqlFilter(msn.Value.Trim());
                    reg.Realname = Tools.SqlFilter(realname.Value.Trim());
                    reg.Phone = Tools.SqlFilter(phone.Value.Trim());
                    reg.Address = Tools.SqlFilter(address.Value.Trim());
                    reg.Company = Tools.SqlFilter(company.Value.Trim());
                    reg.BM = Tools.SqlFilter(bm.Value.Trim());
                    reg.Recommend = Tools.SqlFilter(recommend.Value.Trim());
                    this.User.UserUpdate(reg);
                    // A new password is applied in three places: the database, the password
                    // cookie, and the FTP account when the user's level has ftp set to "1".
                    if(Password1.Value.Trim()!="")
                    {
                        User.ChangePassword(reg);
                        Response.Cookies["password"].Value = Tools.Encrypt(Password1.Value.Trim(), Tools.Key);
                        Level level = new Level();
                        Webdisk.Model.Level levelinfo = level.GetLevelInfo(this.User.GetUserLevelItem(Session["username"].ToString(), "level"));
                        if (levelinfo.ftp == "1")
                        {
                            DAL.Ftp ftp = new DAL.Ftp();
                            ftp.UserName = Session["username"].ToString();
                            // The FTP side receives the filtered plain password, not the MD5 hash
                            // stored in reg.Password.
                            ftp.Password = Tools.SqlFilter(Password1.Value.Trim());
                            ftp.modifypass();
                        }
                    }
                    if (uanswer.Value.Trim() != "")
                    {
                        this.User.ChangeAnswer(reg);
                    }
                    // ViewState["mail"] holds the address loaded on the first request, so this
                    // branch runs only when the submitted email differs from it.
                    if ((Config.mailval == "1") && (this.ViewState["mail"].ToString() != reg.Mail))
                    {
                        byte[] randomBytes = new byte[4];
                        using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                        {
                            rng.GetBytes(randomBytes);
                        }
                        // Masking with int.MaxValue clears the sign bit, so the passcode is a
                        // non-negative decimal string; for example, bytes read as -5 become
                        // 2147483643.
                        string passcode = (BitConverter.ToInt32(randomBytes, 0) & int.MaxValue).ToString();
                        // Only the Tools.MD5320 value of the passcode is stored, together with
                        // umark reset to '0'; the plain passcode appears only in the mailed link.
                        // Single quotes in the username are doubled because it is concatenated
                        // into SQL.
                        this.User.ExeSql("update reg set mailmark='" + Tools.MD5320(passcode) + "',umark='0' where uusername='" + Session["username"].ToString().Replace("'", "''") + "'");
                        new Other();
                        string body = xml.GetStr("reg/Activation1") + Other.GetWebSite() + "/reg.aspx?username=" + Server.UrlEncode(Session["username"].ToString()) + "&passcode=" + passcode;
                        // Server.Transfer ends this request, so the reg.Name cache entry is
                        // removed here before the transfer, and the code below does not run on
                        // this branch.
                        if (Tools.SendMail(Config.Mailname, reg.Mail, xml.GetStr("reg/Activation"), body, Config.Mailip, Config.Mailusername, Config.Mailpassword))
                        {
                            if (Cache[reg.Name] != null)
                            {
                                Cache.Remove(reg.Name);
                            }
                            Server.Transfer("message_info.aspx?info=" + xml.GetStr("regedit/cause1") + "&url=login.aspx", true);
                        }
                        else
                        {
                            Server.Transfer("message_err.aspx?info=" + xml.GetStr("regedit/cause2"), true);
                        }
                    }
                    // Removing the entries keyed by the name and by "UserShow" plus the name makes
                    // later reads fetch the updated profile instead of cached data.
                    if (Cache[reg.Name] != null)
                    {
                        Cache.Remove(reg.Name);
                    }
                    if (Cache["UserShow" + reg.Name] != null)
                    {
                        Cache.Remove("UserShow" + reg.Name);
                    }
                    Server.Transfer("message_ok.aspx?info=" + xml.GetStr("regedit/succ") + "&url=ContentPane.aspx", true);
                }
            }
            else
            {
                // Reached when the cookie credentials no longer log in, for example after the
                // password was changed elsewhere.
                Server.Transfer("message_err.aspx?info=" + xml.GetStr("reg/Incorrect"),true); 
            }
        }
    }
}

/*
 * A login user control that, on first load, adjusts its layout from Config and tries an automatic
 * login. The registration image is hidden unless Allowreg is "1", and the code row is hidden
 * unless ValidateCode is "1". Credentials from the query string are tried first with mode 1, then
 * encrypted cookies with mode 0. Unlike index.aspx, the query-string login here does not depend on
 * the validation-code setting. The image button sends the typed values, save choice and code to
 * logincheck with mode 2.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;

namespace Webdisk
{
    public class login1 : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.DropDownList save;
        protected System.Web.UI.HtmlControls.HtmlInputText username;
        protected System.Web.UI.HtmlControls.HtmlInputText Password;
        protected System.Web.UI.HtmlControls.HtmlTableRow vcode;
        protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode;
        protected System.Web.UI.HtmlControls.HtmlInputText username2;
        protected System.Web.UI.HtmlControls.HtmlInputText Password2;
        protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode2;
        protected System.Web.UI.WebControls.ImageButton ImageButton1;
        protected System.Web.UI.HtmlControls.HtmlImage IMG1;
        public string Title;
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Config.Allowreg != "1")
                {
                    IMG1.Visible = false;
                }

                // The row stays in the markup but is hidden with an inline style.
                if (Config.ValidateCode != "1")
                {
                    vcode.Attributes.Add("style", "display:none");
                }

                if (Request.QueryString["username"] != null)
                {
                    if (Request.QueryString["password"] != null)
                    {
                        // The two branches differ only in copying the save choice from the query
                        // string. Both then call logincheck in the same way.
                        if (Request.QueryString["save"] != null)
                        {
                            save.SelectedValue = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["save"].ToString());
                            loginName = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString());
                            loginPassword = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["password"].ToString());
                            xml x1 = new xml();
                            x1.logincheck(1, loginName, loginPassword, "0", "");
                        }
                        else
                        {
                            loginName = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString());
                            loginPassword = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["password"].ToString());
                            xml x1 = new xml();
                            x1.logincheck(1, loginName, loginPassword, "0", "");
                        }
                        // Skips the cookie login whenever query-string credentials were present.
                        return;
                    }

                }

                // Both cookies must exist; they are decrypted with Tools.Key, and only the
                // username is URL-decoded.
                if (Request.Cookies["username"] != null)
                {
                    if (Request.Cookies["password"] != null)
                    {
                        loginName = Webdisk.DBUtility.Tools.SqlFilter(Server.UrlDecode(Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["username"].Value, Webdisk.DBUtility.Tools.Key)));
                        loginPassword = Webdisk.DBUtility.Tools.SqlFilter(Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value, Webdisk.DBUtility.Tools.Key));
                        xml x1 = new xml();
                        x1.logincheck(0, loginName, loginPassword, "0", "");
                    }
                }
            }
        }

        /// <summary>
        /// Declared after Page_Load but set per request by whichever login path runs.
        /// </summary>
        string loginName = "";
        string loginPassword = "";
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
            this.ImageButton1.Click += new System.Web.UI.ImageClickEventHandler(this.ImageButton1_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// Mode 2 is the only path that passes the selected save value and the typed validation
        /// code to logincheck.
        /// </summary>
        private void ImageButton1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            loginName = username.Value;
            loginPassword = Password.Value;
            xml x1 = new xml();
            x1.logincheck(2, loginName, loginPassword, save.SelectedValue, ValidateCode.Value);
        }
    }
}

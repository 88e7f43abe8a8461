/*
 * Shows the signed-in user a pick code for the files currently selected in the session and saves
 * that code against each file when the form is submitted. On the first request, Page_Load checks
 * the user's rights, fills ListBox1 with the selected entries that are not folders, and fills in a
 * random code and the configured day and count limits. On submit, Button2_Click rejects a code the
 * user already has, then records each listed file with its path, size, extension and last write
 * time under that code. The submit depends on ListBox1 still holding the items added on the first
 * request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;
using System.Collections.Generic;
using Wuqi.Webdiyer;
using System.IO;
using System.Security.Cryptography;

namespace Webdisk
{
    public class code : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Button Button3;
        protected System.Web.UI.WebControls.ListBox ListBox1;
        protected System.Web.UI.HtmlControls.HtmlInputText pickcode;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.Label pickcount;
        protected System.Web.UI.WebControls.Label pickday;
        protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
        protected System.Web.UI.HtmlControls.HtmlInputButton Submit3;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Everything below runs only on the first request, so a postback keeps the list and
            // code already on the form rather than generating a new code.
            if (Page.IsPostBack)
                return;

            Webdisk.DAL.Level.GetLoginInfo();
                
            // The account level must have "limit8" set to "1", or the user is sent to the error
            // page.
            if(user.GetUserLevelItem(Session["username"].ToString(),"limit8") != "1")
            {
                Server.Transfer("message_err.aspx?info="+xml.GetStr("code/notauthorized"),true);
                Response.End();
            }

            // When the cache holds a "LoginOther" entry for this user, the rights are re-read with
            // the password taken from the encrypted cookie, and "limit7" must also be "1".
            if(Cache["LoginOther"+Session["username"].ToString()]!=null)
            {
                Webdisk.DAL.Login login=new Webdisk.DAL.Login();
                DataRow row=login.GetShow(Session["username"].ToString(),Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key));

                if(row["limit7"].ToString()!="1")
                {
                    Server.Transfer("message_err.aspx?info="+xml.GetStr("code/notauth"),true);
                    Response.End();
                }
            }

            // Session holds "sharecount" selected entries as "s1" to "sN"; entries ending in "/"
            // are folders and are left out, so only files can get a code.
            for(int i=1;i<=Convert.ToInt16(Session["sharecount"]);i++)
            {
                if(!Session["s"+i].ToString().EndsWith("/"))
                    ListBox1.Items.Add(Session["s"+i].ToString());
            }

            // With no file selected there is nothing to code, so the user is sent to an info page
            // instead.
            if(ListBox1.Items.Count==0)
            {
                Server.Transfer("message_info2.aspx?info="+xml.GetStr("code/select"),true);
                return;
            }

            byte[] randomBytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                rng.GetBytes(randomBytes);
            // Masking with int.MaxValue clears the sign bit, so the code is a non-negative number
            // from 0 to 2147483647; for example, bytes read as -5 give 2147483643.
            pickcode.Value = (BitConverter.ToInt32(randomBytes, 0) & int.MaxValue).ToString();

            // A configured value of "0" means no limit and is shown with the localized text
            // instead of the number.
            if(Config.pickday!="0")
                pickday.Text=Config.pickday;
            else            
                pickday.Text=xml.GetStr("code/Nolimit");

            if(Config.pickcount!="0")
                pickcount.Text=Config.pickcount;
            else            
                pickcount.Text=xml.GetStr("code/Nolimit");
        }

        private Webdisk.DAL.User user=new Webdisk.DAL.User();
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
            this.Submit2.ServerClick += new System.EventHandler(this.Button2_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void Button2_Click(object sender, System.EventArgs e)
        {
            FileOpr fileopr = new FileOpr(); 
            new Webdisk.DAL.Level();
            Webdisk.DAL.Level.GetLoginInfo();

            // A code the user already owns is refused, so one code never groups files from two
            // submissions.
            if(user.IsExistPickCode(Session["username"].ToString(),Tools.SqlFilter(pickcode.Value)))
            {
                Server.Transfer("message_err.aspx?info="+xml.GetStr("code/duplicated"),true);
                return;
            }

            for (int i = 0; i <= ListBox1.Items.Count - 1; i++)
            {
                System.IO.FileInfo file = new System.IO.FileInfo(Other.GetPath(Session["username"].ToString()+Tools.SqlFilter(ListBox1.Items[i].Text)));
                // The extension is stored lower-case without its dot, for example "Report.PDF"
                // gives "pdf"; a file with no extension gives an empty string.
                string extension = file.Extension.Length > 0 ? file.Extension.ToLower().Remove(0, 1) : "";
                
                // Only the part after the last "/" is stored as the file name, while the folder
                // comes from the "path" request value.
                fileopr.AddPickCodeFile(Session["username"].ToString(), Tools.SqlFilter(Request["path"].ToString()), Tools.SqlFilter(ListBox1.Items[i].Text).Substring(Tools.SqlFilter(ListBox1.Items[i].Text).LastIndexOf("/")+1), file.Length, extension, System.Convert.ToString(file.LastWriteTime), Tools.SqlFilter(pickcode.Value));
            }

            // The success page is given a link back to ContentPane.aspx for the same folder.
            Server.Transfer("message_ok.aspx?info=" + xml.GetStr("code/Settingissuccessful") + "&url=ContentPane.aspx?path=" + Request["path"].ToString(), true);
        }
    }
}

/*
 * Handles a form whose server button stores one jb record and then shows a confirmation page.
 * Page_Load does nothing, so all work happens in Button1_ServerClick.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
    public class jb : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
        protected System.Web.UI.HtmlControls.HtmlInputText mail;
        protected System.Web.UI.HtmlControls.HtmlInputText url;
        protected System.Web.UI.HtmlControls.HtmlTextArea memo;
        protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
        protected System.Web.UI.HtmlControls.HtmlSelect type;

        private void Page_Load(object sender, System.EventArgs e)
        {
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
            this.Button1.ServerClick += new System.EventHandler(this.Button1_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

		private void Button1_ServerClick(object sender, System.EventArgs e)
		{
			User a=new User();
			// Each field is filtered before being placed in the SQL text; url goes through
			// SqlFilter1 instead of SqlFilter. jbtime is DateTime.Now formatted by the current
			// culture.
			a.ExeSql("insert into jb ([mail],url,type,[memo],jbtime) values ('"+Tools.SqlFilter(mail.Value)
					+"','"+Tools.SqlFilter1(url.Value)+"','"+Tools.SqlFilter(type.Value)
					+"','"+Tools.SqlFilter(memo.Value)+"','"+System.DateTime.Now+"')");
			// The looked-up success text is put into the query string as is, and jb.aspx is passed
			// as the page to return to. The true argument keeps the form collection for
			// message_ok.aspx.
			Server.Transfer("message_ok.aspx?info="+xml.GetStr("jb/successfully")+"&url=jb.aspx",true);
		}
    }
}

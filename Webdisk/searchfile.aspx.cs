/*
 * Reads an optional path query-string value and runs it through SqlFilter. It then shows the
 * result in a label and copies it into a hidden input, so the value posts back with the form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;
using Webdisk.DAL;
using Webdisk.DBUtility;
namespace Webdisk
{
    /// <summary>
    /// searchfile 搜索文件
    /// </summary>	
    public class searchfile : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlInputHidden Hidpath;
        protected System.Web.UI.WebControls.Label path;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // With no path parameter, the label and hidden field keep their markup defaults.
            if (Request.QueryString["path"] == null)
            {
                return;
            }
            path.Text = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["path"].ToString());
            this.Hidpath.Value = path.Text;
        }

        protected override void OnInit(EventArgs e)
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
    }
}

/*
 * Shows a paged list of rows from table ly that belong to one user name, with five rows per page,
 * newest id first. On the first request Page_Load takes the name from the query string, or from
 * the first label of the request host, and seeds ViewState with the sort, page size and page
 * number. It then calls ListBind, and each pager change stores the new page and calls it again, so
 * all paging state lives in ViewState. ShowContent and ShowReply format message and reply text
 * through Tools.ToUrl.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
    public class myly : System.Web.UI.Page
    {
        User user = new User();

        protected DataList DataList;
        protected Wuqi.Webdiyer.AspNetPager Pager;

        //绑定列表
        public void ListBind()
        {
            // The where clause is rebuilt from the stored name on every call, replacing the empty
            // value set at load. Doubling single quotes keeps a name containing an apostrophe
            // inside the quoted literal.
            ViewState["where"] = "username='" + this.ViewState["username"].ToString().Replace("'", "''") + "'";

            // The same where clause feeds both the count query and the page query, so the pager's
            // total matches the rows it pages through.
            StoreProcedure.PageNation1(DataList, Pager, "ly", int.Parse(ViewState["pagesize"].ToString()),
                int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(),
                user.GetAllCount("select count(id) from ly where " + ViewState["where"].ToString()),
                ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "*");

        }

        //处理留言内容
        public string ShowContent(string str)
        {
            return Tools.ToUrl(str);
        }

        //处理留言回复
        public string ShowReply(string str)
        {
            if (str != null)
            {
                // Null and empty replies both give an empty string, so rows without a reply add
                // nothing.
                if (str != "")
                {
                    return "<br>" + xml.GetStr("myly/Reply") + Tools.ToUrl(str);
                }
            }
            return "";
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
            this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (Request["username"] == null
                    || Tools.SqlFilter(Request["username"].ToString()) == "")
                {
                    // For host "demo.example.com" this gives "demo". The host must contain a dot,
                    // or IndexOf returns -1 and Substring throws.
                    this.ViewState["username"] = Request.Url.Authority.Substring(0, Request.Url.Authority.IndexOf("."));
                }
                else
                {
                    this.ViewState["username"] = Tools.SqlFilter(Request["username"].ToString());
                }

                this.ViewState["Sort1"] = "id";
                this.ViewState["Sort2"] = "DESC";
                this.ViewState["where"] = "";
                this.ViewState["pagesize"] = 5;
                this.ViewState["pageno"] = 1;

                ListBind();//绑定列表
            }
        }
        private void Pager_PageChanged(Object src, Wuqi.Webdiyer.PageChangedEventArgs e)
        {
            // Only the page number changes; the name and sort stay as stored at first load.
            this.ViewState["pageno"] = e.NewPageIndex;
            ListBind();
        }
    }

}

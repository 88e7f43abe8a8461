/*
 * Lets a visitor leave an entry for the user named in Request["username"], subject to checks in
 * Page_Load. Those checks cover a per-level entry limit, and an allowly setting that, when "0",
 * restricts the page to the owner when logged in. On submit it optionally checks a validation
 * code, then strips configured filter words from the content. It inserts the entry into the ly
 * table, then closes the popup and reloads the opener's ly frame. The u field is shared by both
 * handlers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
    public class ly_input : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.HtmlControls.HtmlInputText ly_user;
        protected System.Web.UI.HtmlControls.HtmlTextArea ly_content;
        protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
        protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.HtmlControls.HtmlTableRow vcode;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // With no username there is nothing to attach an entry to, so the request stops.
            if (Request["username"] == null)
            {
                Response.End();
            }

            // A LyCount of "0" means no limit. Otherwise the limit is parsed with int.Parse, which
            // throws on a non-numeric value, and compared with u.GetCount("3", user). Example:
            // LyCount "20" and a count of 20 gives 20 <= 20, so the page reports the limit as
            // exceeded.
            if (u.GetUserLevelItem(Tools.SqlFilter(Request["username"].ToString()), "LyCount") != "0")
            {
                if (int.Parse(u.GetUserLevelItem(Tools.SqlFilter(Request["username"].ToString()), "LyCount")) <= u.GetCount("3", Tools.SqlFilter(Request["username"].ToString())))
                {
                    Server.Transfer("message_err.aspx?info="+xml.GetStr("ly_input/Exceed"),true);
                    Response.End();
                }
            }

            DataRow r = u.GetUserShow(Request["username"].ToString());
            if (r["allowly"].ToString() == "0")
            {
                if (Session["username"] != null)
                {
                    // The owner may still post to their own page when allowly is "0"; any other
                    // logged-in user is turned away.
                    if (Session["username"].ToString() != Request["username"].ToString())
                    {
                        Server.Transfer("message_err.aspx?info="+xml.GetStr("ly_input/stopped"),true);
                        Response.End();
                    }
                }
                else
                {
                    Server.Transfer("message_err.aspx?info="+xml.GetStr("ly_input/stopped"),true);
                    Response.End();
                }
            }

            if (!Page.IsPostBack)
            {
                // Only on first load; the row is hidden with an inline style when ValidateCode2 is
                // not "1".
                if (Config.ValidateCode2 != "1")
                {
                    vcode.Attributes.Add("style", "display:none");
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
            this.Submit1.ServerClick += new System.EventHandler(this.Submit1_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// Created with the page, so it is ready before Page_Load runs.
        /// </summary>
        User u = new User();
        private void Submit1_ServerClick(object sender, System.EventArgs e)
        {
            if (Config.ValidateCode2 == "1")
            {
                // The check needs the CheckCode cookie first; without it the request ends on the
                // cookie error page.
                if (Request.Cookies["CheckCode"] == null)
                {
                    Server.Transfer("message_err.aspx?info="+xml.GetStr("admin/cookies"), true);
                    return;
                }
                if (!Webdisk.ValidateCode.IsShown(Tools.SqlFilter(ValidateCode.Value)))
                {
                    Server.Transfer("message_err.aspx?info="+xml.GetStr("admin/Incorrect"), true);
                    return;
                }
            }

            string[] filterWords;
            if (Config.filter != "")
            {
                // Words are removed in list order with case-sensitive Replace, and empty entries
                // from ",," or a trailing comma are skipped. Example: filter "bad,worse" on
                // content "badworse" removes "bad", then "worse", leaving "".
                filterWords = Config.filter.Split(',');

                for (int i = 0; i <= filterWords.Length - 1; i++)
                {
                    if (filterWords[i] != "")
                    {
                        ly_content.Value = ly_content.Value.Replace(filterWords[i], "");
                    }
                }
            }

            u.ExeSql("insert into ly ([username],ly_user,ly_content,ly_time) values ('" + Tools.SqlFilter(Request["username"].ToString()) + "','" + Tools.SqlFilter(ly_user.Value) + "','" + Tools.SqlFilter(ly_content.Value) + "','" + System.DateTime.Now.ToString() + "')");

            // Closes the popup and reloads the frame named ly in the window that opened it.
            Response.Write("<script>window.opener.ly.location.reload();window.close();</script>");
		}
    }
}

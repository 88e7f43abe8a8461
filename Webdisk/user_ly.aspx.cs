/*
 * Lists the signed-in user's rows from the ly table page by page and lets the user delete them.
 * Rows can be deleted one at a time by an id in the query string, or several at once from ids
 * gathered in a hidden field. The ListBind filter always limits rows to the session username, and
 * every delete repeats that username condition. Paging state lives in view state and is set on
 * first load before any rebinding.
 */
using System;
using System.Data ;
using System.Text.RegularExpressions;
using Wuqi.Webdiyer;
using Webdisk.DBUtility;
using Webdisk.DAL;
using Webdisk.Model;
using Level = Webdisk.DAL.Level;
namespace Webdisk
{
	public class user_ly : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label gg;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputText ly_user;
		protected System.Web.UI.HtmlControls.HtmlTextArea ly_content;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.HtmlControls.HtmlInputText Text1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hiduser;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		protected System.Web.UI.WebControls.DataList DataList;
		private User objBLL = new User();
		private void Page_Load(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
            // When this cache entry exists for the user, the account row is reloaded with the
            // password decrypted from the cookie, and the page is refused unless its limit13
            // column is 1.
            if (Cache["LoginOther" + Session["username"].ToString()] != null)
            {
                Login objUser = new Login();
                DataRow dr;
                dr = objUser.GetShow(Session["username"].ToString(), Tools.Decrypt(Request.Cookies["password"].Value, Tools.Key));
                if (dr["limit13"].ToString() != "1")
                {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("user_ly/notauthorized"), true);
                    Response.End();
                }
            }
			if (!this.Page.IsPostBack)
			{
				// 载入本页面时的事件处理代码
				this.ViewState["Sort1"] ="id";
				this.ViewState["Sort2"]="DESC";
				this.ViewState["where"] = ""; 
				// Page size comes from the configured line count; a value that is not an integer
				// makes int.Parse throw here.
				this.ViewState["pagesize"] =int.Parse (Webdisk.DAL.Config.linecount); 
				this.ViewState["pageno"] = 1; 
				ListBind();
			
				if (Request["id"]!=null)
				{					
					if(Tools.SqlFilter(Request["id"])!="" && Regex.IsMatch(Request["id"].ToString(),@"^\d+$"))
					{ 
                        // The id has already passed the digits-only test; the redirect drops it
                        // from the address, so the list is rebuilt without the row and a reload
                        // does not repeat the delete.
                        objBLL.ExeSql("delete from ly where id=" + Tools.SqlFilter(Request["id"].ToString()) + " and username='" + Session["username"].ToString() + "'");
                        Response.Redirect("user_ly.aspx");
					}
				}
			}
		
		}

		public void ListBind()
		{
			this.ViewState["where"] = "username='"+Session["username"].ToString()+"'";
			StoreProcedure.PageNation1(DataList, Pager, "ly", int.Parse(this.ViewState["pagesize"].ToString()), int.Parse(this.ViewState["pageno"].ToString()), this.ViewState["where"].ToString(),objBLL.GetAllCount("select count(id) from ly where "+this.ViewState["where"].ToString()),this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","*");
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
			// Binds view state to this session, so view state posted back under another session is
			// rejected.
			base.ViewStateUserKey = Session.SessionID;
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChange);
			this.Submit1.ServerClick += new System.EventHandler(this.Submit1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		public String ShowContent(String str)
		{
			return Tools.ToUrl(str);
		}
		
		public String ShowReply(String str)
		{
            // An empty reply yields no markup; otherwise the reply text follows the localized
            // Reply label in bold blue.
            if (str!="")
			    return "<br><font color=blue><b>"+xml.GetStr("user_ly/Reply")+Tools.ToUrl(str)+"</b></font>";
            else
                return "";
		}

		private void Pager_PageChange(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			this.ViewState["pageno"] = e.NewPageIndex; 
			ListBind();
		}

		private void Submit1_ServerClick(object sender, System.EventArgs e)
		{
            int i;
			if(HdnSelectedValues.Value!="")
			{
			char[] splitChar = {','};
			string[] values;
			values = HdnSelectedValues.Value.Split(splitChar);
                // Index 0 is skipped, so the hidden value is expected to start with a comma:
                // ',12,7' splits into '', '12' and '7', and rows 12 and 7 are deleted; entries
                // that are not all digits are ignored.
                for (i = 1; i <= values.Length - 1; i++)
			    { 
                    if(Regex.IsMatch(values[i],@"^\d+$"))
                        objBLL.ExeSql("delete from ly where id=" + values[i] + " and username='" + Session["username"].ToString() + "'");
			    }
			}
			ListBind();
		}
	}
}

/*
 * Shows one message chosen by ?id and lets its recipient reply to it or save a draft reply.
 * Page_Load reads the row, fills the labels and an "RE:" title, and stamps InceptTime on first
 * view. It sends type 2 rows to sms_input.aspx and transfers away when the current user is not the
 * recipient. The row's type is kept in ViewState for Submit3. Submit3 either updates the type 2
 * row or inserts a new type 2 row addressed to the sender. Submit2 inserts the reply as a type 3
 * row and a type 1 row. Reply controls are hidden when the sender equals the system-information
 * text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls; 
using Webdisk.DAL;
using Webdisk.Model;
using Webdisk.DBUtility;
using Level = Webdisk.DAL.Level;

namespace Webdisk
{
	public class sms_show : System.Web.UI.Page
	{
		User MyUser = new User();

		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.HtmlControls.HtmlInputText ly_user;
		protected System.Web.UI.HtmlControls.HtmlTextArea ly_content;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
		protected System.Web.UI.WebControls.DropDownList friend;
		protected System.Web.UI.HtmlControls.HtmlInputText To_User;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit3;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary2;
		protected System.Web.UI.WebControls.Label From_User;
		protected System.Web.UI.WebControls.Label Title;
		protected System.Web.UI.WebControls.Label Content;
		protected System.Web.UI.HtmlControls.HtmlTextArea reply;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
		protected System.Web.UI.HtmlControls.HtmlInputText txt;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
		protected System.Web.UI.HtmlControls.HtmlTableRow re1;
		protected System.Web.UI.HtmlControls.HtmlTableRow re2;
		protected System.Web.UI.HtmlControls.HtmlInputButton Reset1;

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Submit2.ServerClick += new System.EventHandler(this.Submit2_Click);
			this.Submit3.ServerClick += new System.EventHandler(this.Submit3_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!Page.IsPostBack)
			{
				Other obj = new Other();
				Level.GetLoginInfo();
				// Request["id"] must be present and must match a row, because the fields below are
				// read from rt without a null check.
				DataRow rt = obj.GetSmsShow(Tools.SqlFilter(Request["id"].ToString()));
				From_User.Text=rt["From_User"].ToString();
				Title.Text=Tools.ToUrl(rt["Title"].ToString());
				// When the friend column has a value, Content is shown exactly as stored.
				// Otherwise it goes through Tools.ToUrl, as the title does.
				if(rt["friend"].ToString()!="")
					Content.Text = rt["Content"].ToString();	
				else
					Content.Text=Tools.ToUrl(rt["Content"].ToString());

				txt.Value = "RE:"+Tools.ToUrl(rt["From_User"].ToString());

				// InceptTime is written only on the first view, and later views keep that time.
				// This step runs before the draft and recipient checks, so views that are
				// redirected or refused also set it.
				if(rt["InceptTime"]==null || rt["InceptTime"].ToString()=="")
				{
					MyUser.ExeSql("update message set InceptTime='"+DateTime.Now+"' where id="+Tools.SqlFilter(Request["id"].ToString()));
				}

				if(rt["type"].ToString()=="2")//草稿
				{
					// Drafts are redirected to the editor, which accepts them only when From_User
					// is the current user.
					Response.Redirect("sms_input.aspx?id="+Request["id"].ToString(),true);
				}

				if(rt["To_User"].ToString().ToLower()!=Session["username"].ToString().ToLower())
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("sms_show/cannotread"),true);
					Response.End();
				}

				// Postbacks do not reload the row, so Submit3 depends on this value. It is set
				// only for rows that passed the checks above.
				ViewState["type"]= rt["type"].ToString();
				if(From_User.Text==xml.GetStr("sms_show/Systeminformation"))
				{
					re1.Attributes.Add("style","display:none");
					re2.Attributes.Add("style","display:none");
					Submit2.Visible=false;
					Submit3.Visible=false;
					Reset1.Visible=false;
				}
			}

		}

		private void Submit2_Click(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			// The reply goes to the displayed sender, with txt as its title and reply as its body.
			// From_User.Text comes back from view state on postback.
			MyUser.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('"+Session["username"].ToString()+"','"+Tools.SqlFilter(From_User.Text)+"','"+Tools.SqlFilter(txt.Value)+"','"+Tools.SqlFilter(reply.Value)+"','"+DateTime.Now+"','3')");
			MyUser.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('"+Session["username"].ToString()+"','"+Tools.SqlFilter(From_User.Text)+"','"+Tools.SqlFilter(txt.Value)+"','"+Tools.SqlFilter(reply.Value)+"','"+DateTime.Now+"','1')");
			Server.Transfer("message_info2.aspx?info="+xml.GetStr("sms_show/Replysuccessfully"),true);
		}



		private void Submit3_Click(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			// For type 2, the existing row is updated by id and its send time refreshed. Any other
			// type inserts a new type 2 row addressed to the original sender.
			if(ViewState["type"].ToString()=="2")
			{
				int id;
				if(Int32.TryParse(Request["id"].ToString(),out id))
					MyUser.ExeSql("update message set Title='"+Tools.SqlFilter(txt.Value)+"',Content='"+Tools.SqlFilter(reply.Value)+"',SendTime='"+DateTime.Now+"' where id="+id);
			}
			else
			{
				MyUser.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('"+Session["username"].ToString()+"','"+Tools.SqlFilter(From_User.Text)+"','"+Tools.SqlFilter(txt.Value)+"','"+Tools.SqlFilter(reply.Value)+"','"+DateTime.Now+"','2')");
			}
			Server.Transfer("message_info2.aspx?info="+xml.GetStr("sms_show/Savesuccessfully"),true);
		}
	}
}

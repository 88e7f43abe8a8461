/*
 * Composes, sends and saves private messages. On first load it fills the friend list from the
 * user's friends, with a placeholder item first, and prefills the recipient from ?username. With
 * ?id, it loads that message for editing, but only when the current user sent it. Picking a friend
 * appends the name and a comma to To_User, which Submit2 splits into recipients. Each recipient
 * passes an existence check and a quota check, then gets a type 1 row and a type 3 row. Submit3
 * saves the form as type 2, either updating the ?id row or inserting a new row.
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
	public class sms_input : System.Web.UI.Page
	{
		/// <summary>
		/// Data-access object shared by the load and submit handlers for friend lists, user checks
		/// and SQL execution.
		/// </summary>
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
		protected System.Web.UI.HtmlControls.HtmlInputText Title;
		protected System.Web.UI.HtmlControls.HtmlTextArea Content;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit3;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary2;
		protected System.Web.UI.WebControls.Label Label1;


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
			this.friend.SelectedIndexChanged += new System.EventHandler(this.friend_SelectedIndexChanged);
			this.Submit2.ServerClick += new System.EventHandler(this.Submit2_Click);
			this.Submit3.ServerClick += new System.EventHandler(this.Submit3_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void friend_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The placeholder's value equals its text, so choosing it adds nothing. Any other
			// choice appends "name,", and choosing the same friend twice adds the name twice, so
			// Submit2 then sends to that user twice.
			if(friend.SelectedValue!=xml.GetStr("sms_input/Notspecified"))	
				To_User.Value +=friend.SelectedValue+",";
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!Page.IsPostBack)
			{				
				Level.GetLoginInfo();
				DataSet ds_friend = MyUser.MyFriendAll(Session["username"].ToString());
				friend.DataSource = ds_friend.Tables[0].DefaultView;
				friend.DataTextField="friendname";
				friend.DataValueField="friendname";
				friend.DataBind();
				ds_friend.Dispose();
				// Inserted after DataBind so the placeholder stays at index 0. Binding again later
				// would drop it.
				friend.Items.Insert(0,xml.GetStr("sms_input/Notspecified"));

				if(Request.QueryString["username"]!=null)
				{
					if(Tools.SqlFilter(Request.QueryString["username"].ToString())!="")
						To_User.Value=Tools.SqlFilter(Request.QueryString["username"].ToString());
				}

				if(Request.QueryString["id"]!=null && Request.QueryString["id"].ToString() !="")
				{
					Other obj = new Other();
					DataRow rt = obj.GetSmsShow(Tools.SqlFilter(Request["id"].ToString()));
					// A missing row, or a row sent by another user (compared without regard to
					// case), goes to the error page instead of filling the form.
					if(rt==null || rt["From_User"].ToString().ToLower()!=Session["username"].ToString().ToLower())
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("sms_show/cannotread"),true);
						Response.End();
					}
					To_User.Value = rt["To_User"].ToString();
					Title.Value = rt["Title"].ToString();
					Content.Value=rt["Content"].ToString();
				}
			}

		}

		private void Submit2_Click(object sender, System.EventArgs e)
		{
			string[] userNames;
			// Split keeps empty entries, e.g. "ann,bob," gives "ann", "bob" and "". The empty
			// entry left by the trailing comma is skipped below.
			userNames=To_User.Value.Split(',');

			Level.GetLoginInfo();
			for(int i=0;i<=userNames.Length-1;i++)
			{
				if(userNames[i]!="")
				{
					if(MyUser.IsExist1(userNames[i])==false)
					{
						// Server.Transfer ends the request, so later names get no message. Rows
						// already inserted for earlier names stay in place.
						Server.Transfer("message_err.aspx?info="+userNames[i]+xml.GetStr("sms_input/notexist"),true);
						break;
					}


					// A LyCount of "0" skips the quota check. Otherwise the recipient's limit is
					// compared with GetCount("2", sender), e.g. a limit of 10 blocks sending once
					// that count reaches 10.
					if(MyUser.GetUserLevelItem(userNames[i],"LyCount")!="0")
					{
						if(Int32.Parse(MyUser.GetUserLevelItem(userNames[i],"LyCount"))<=MyUser.GetCount("2",Session["username"].ToString()))
						{
							Server.Transfer("message_err.aspx?info="+userNames[i]+xml.GetStr("sms_input/exceeds"),true);
							break;
						}
					}
					// Each recipient gets two rows with the same content, one of type 1 and one of
					// type 3. DateTime.Now is read separately for each row.
					MyUser.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('"+Session["username"].ToString()+"','"+Tools.SqlFilter(userNames[i])+"','"+Tools.SqlFilter(Title.Value)+"','"+Tools.SqlFilter(Content.Value)+"','"+DateTime.Now+"','1')");
					MyUser.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('"+Session["username"].ToString()+"','"+Tools.SqlFilter(userNames[i])+"','"+Tools.SqlFilter(Title.Value)+"','"+Tools.SqlFilter(Content.Value)+"','"+DateTime.Now+"','3')");
				}
			}
			Server.Transfer("message_info2.aspx?info="+xml.GetStr("sms_input/Sentsuccessfully"),true);
		}


		private void Submit3_Click(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			if(Request.QueryString["id"]!=null && Request.QueryString["id"].ToString()!="")
			{
				int id;
				// The update only touches a row whose From_User is the current user, so another
				// user's id changes nothing. A non-numeric id skips the save but still shows the
				// success page.
				if(Int32.TryParse(Request.QueryString["id"].ToString(),out id))
					MyUser.ExeSql("update message set To_User='"+Tools.SqlFilter(To_User.Value)+"',Title='"+Tools.SqlFilter(Title.Value)+"',Content='"+Tools.SqlFilter(Content.Value)+"' where id="+id+" and From_User='"+Session["username"].ToString()+"'");
			}
			else
			{
				// Without an id, the whole To_User text, commas included, is stored in one type 2
				// row.
				MyUser.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('"+Session["username"].ToString()+"','"+Tools.SqlFilter(To_User.Value)+"','"+Tools.SqlFilter(Title.Value)+"','"+Tools.SqlFilter(Content.Value)+"','"+DateTime.Now+"','2')");
			}
			Server.Transfer("message_info2.aspx?info="+xml.GetStr("sms_show/Savesuccessfully"),true);
		}
	}
}

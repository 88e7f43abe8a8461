/*
 * Shows another user's profile, named by the "username" query value, and lets the signed-in user
 * add that user as a friend. On the first load, Page_Load fills the labels from the row returned
 * by user.GetUserShow. It uses the row's allowadd value and the friendship and cache checks to
 * decide whether Button1 is shown, and it records in ViewState["mark"] whether approval is needed.
 * Button1 either adds the friend at once or reveals Panel1, from which Button2 sends a request
 * message. That message carries links back to this page with friend and add values, which
 * Page_Load passes to MarkFriend.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DBUtility;
using Webdisk.DAL ;


namespace Webdisk
{
	/// <summary>
	/// userinfo 的摘要说明。
	/// </summary>
	public class userinfo : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label email;
		protected System.Web.UI.WebControls.Label sex;
		protected System.Web.UI.WebControls.Label url;
		protected System.Web.UI.WebControls.Label QQ;
		protected System.Web.UI.WebControls.Label MSN;
		protected System.Web.UI.WebControls.Label realname;
		protected System.Web.UI.WebControls.Label phone;
		protected System.Web.UI.WebControls.Label address;
		protected System.Web.UI.WebControls.Label company;
		protected System.Web.UI.WebControls.Label bm;
		protected System.Web.UI.WebControls.Label recommend;
		protected System.Web.UI.WebControls.Label uusername;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button3;
		protected System.Web.UI.HtmlControls.HtmlInputText msg;
		/// <summary>
		/// One data-access object shared by Page_Load and both click handlers.
		/// </summary>
		private Webdisk.DAL.User user =new Webdisk.DAL.User();
		protected System.Web.UI.WebControls.Label info;
	
		/// <summary>
		/// All work happens only on the first request; postbacks rely on label text and
		/// ViewState["mark"] restored from view state.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.IsPostBack)
			{
				if(this.Request.QueryString["username"]!=null)
				{
                    // If the requested name matches the text stored under
                    // "user_info/Systeminformation", the window is closed and no profile is shown.
                    if (Tools.SqlFilter(this.Request.QueryString["username"].ToString()) == xml.GetStr("user_info/Systeminformation"))
                    {
                        Response.Write("<script>window.close();</script>");
                        return;
                    }
					// Called at the start of each handler, before Session["username"] is read.
					Level.GetLoginInfo();

					DataRow userRow=user.GetUserShow(Tools.SqlFilter(this.Request.QueryString["username"].ToString()));

					// Button1 and Button2 read the target user back from this label's view-state
					// text, not from the query string.
					this.uusername.Text=Tools.SqlFilter(this.Request.QueryString["username"].ToString());
					this.email.Text=userRow["uemail"].ToString();
					url.Text=userRow["url"].ToString();
					QQ.Text=userRow["qq"].ToString();
					MSN.Text=userRow["msn"].ToString();
					realname.Text=userRow["realname"].ToString();
					phone.Text=userRow["phone"].ToString();
					address.Text=userRow["address"].ToString();
					company.Text=userRow["company"].ToString();
					bm.Text=userRow["bm"].ToString();
					recommend.Text=userRow["recommend"].ToString();
					// When the sex column is empty, the label keeps whatever text the markup gave
					// it.
					if(userRow["sex"].ToString()!="")
						sex.Text=userRow["sex"].ToString();

					// Only allowadd "1" or "2" keeps the add button, and "2" means approval is
					// needed. For example, allowadd "2" leaves Button1 visible and sets mark to
					// "1", so clicking it opens Panel1.
					if(userRow["allowadd"].ToString()!="1" && userRow["allowadd"].ToString()!="2")
					{
						this.Button1.Visible=false;
					}
					if(userRow["allowadd"].ToString()=="2")
					{
						this.ViewState["mark"]="1";
					}
					else
					{
						this.ViewState["mark"]="0";
					}

					// A user cannot add themselves.
					if(Session["username"].ToString()==this.uusername.Text)
						this.Button1.Visible=false;

					// Existing friends get no button. Otherwise, when a "LoginOther" cache entry
					// exists for this user, the login row is fetched with the password cookie
					// decrypted under Tools.Key, and the button stays only if limit12 is "1".
					if((user.IsExistFriend(Session["username"].ToString(),uusername.Text)))
					{
						this.Button1.Visible=false;
					}
					else if(this.Cache["LoginOther"+Session["username"].ToString()]!=null)
					{
						Webdisk.DAL.Login login=new Webdisk.DAL.Login();
						DataRow drow=login.GetShow(Session["username"].ToString(),Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key));
						if(drow["limit12"].ToString()!="1")
							this.Button1.Visible=false;
					}
				}
				// Handles the Allow and Not allow links that Button2 builds. The random mark and
				// add value (1 or 0) go to MarkFriend, and then the window closes.
				if(this.Request.QueryString["friend"]!=null)
				{
					user.MarkFriend(Tools.SqlFilter(this.Request["friend"].ToString()),Tools.SqlFilter(this.Request["add"].ToString()));
					Response.Write("<script>window.close();</script>");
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.ServerClick += new System.EventHandler(this.Button1_ServerClick);
			this.Button2.Click += new System.EventHandler(this.Button2_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Quota check: a FriendCount of "0" means no limit. Otherwise the limit must be greater
		/// than GetCount("1", ...). For example, a limit of 20 with 20 friends fails the check
		/// because 20 &gt; 20 is false.
		/// </summary>
		private void Button1_ServerClick(object sender, System.EventArgs e)
		{
			
			Level.GetLoginInfo();
			if(user.GetUserLevelItem(Server.UrlDecode(this.Session["username"].ToString()),"FriendCount")=="0" || int.Parse(user.GetUserLevelItem(Server.UrlDecode(this.Session["username"].ToString()),"FriendCount"))>user.GetCount("1" , Session["username"].ToString()))
			{
				// A mark of "1" (allowadd was "2") asks for a request message through Panel1
				// instead of adding directly.
				if(this.ViewState["mark"].ToString()=="1")
				{
					this.Panel1.Visible=true;
				}
				else
				{
					user.AddFriend(Session["username"].ToString(),Tools.SqlFilter(this.Request.QueryString["username"].ToString()));
					// Notifies the added user with a Type '1' message whose title is the sender
					// name plus the "user_info/added" text, with empty content.
					user.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type) values ('"+Tools.SqlFilter(Session["username"].ToString())+"','"+Tools.SqlFilter(this.uusername.Text)+"','"+Tools.SqlFilter(Session["username"].ToString())+xml.GetStr("user_info/added")+"','','"+System.DateTime.Now+"','1')");
					// Transfers to the shared confirmation page, keeping form values. Under
					// classic ASP.NET, nothing after this line runs.
					Server.Transfer("message_ok.aspx?info="+xml.GetStr("user_info/Addsuccessfully")+"&url=search_user.aspx",true);
				}
			}
			else
			{
				// The over-quota branch only shows the "exceeds" text; nothing is added.
				Webdisk.DBUtility.Tools.info(xml.GetStr("user_info/exceeds"),0,"");
			}			
		}

		private void Button2_ServerClick(object sender, System.EventArgs e)
		{
			string mark;
			Level.GetLoginInfo();

            // Four bytes from the cryptographic generator are masked with int.MaxValue to clear
            // the sign bit, so mark is a non-negative decimal string. For example, bytes reading
            // as -5 (0xFFFFFFFB) become 2147483643.
            byte[] bytes = new byte[4];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            mark = (BitConverter.ToInt32(bytes, 0) & int.MaxValue).ToString();
			// The mark is stored in the friend column and embedded in both links,
			// userinfo.aspx?friend=mark&add=1 or add=0, which lead back to the friend branch of
			// Page_Load. The sender's msg text sits between the <p> tags.
			user.ExeSql("insert into message (From_User,To_User,Title,Content,SendTime,Type,friend) values ('"+Tools.SqlFilter(Session["username"].ToString())+"','"+Tools.SqlFilter(this.uusername.Text)+"','"+Tools.SqlFilter(Session["username"].ToString())+xml.GetStr("user_info/requests1")+"','"+xml.GetStr("user_info/requests2")+"<p>"+Tools.SqlFilter(this.msg.Value)+"<p>"+xml.GetStr("user_info/ensure")+"<a href=userinfo.aspx?friend="+mark+"&add=1>"+xml.GetStr("user_info/Allow")+"</a>&nbsp;&nbsp;<a href=userinfo.aspx?friend="+mark+"&add=0>"+xml.GetStr("user_info/Notallow")+"</a>','"+System.DateTime.Now+"','1','"+mark+"')");
			// The panel is hidden and the info label shown after sending.
			this.Panel1.Visible=false;
			this.info.Visible=true;
		}
	}
}

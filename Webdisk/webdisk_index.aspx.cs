/*
 * Admin login page. A first visit clears the session. A submit checks the CheckCode cookie and the
 * captcha, logs in with filtered credentials, stores the name, password and permission flag in the
 * session, writes a log entry and sends the parent window to admin_index.aspx. While
 * Tools.isLength is still empty, a successful login also runs process.GetVerKey.
 */
namespace Webdisk
{
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	
	
	public class Webdisk_index : System.Web.UI.Page
	{
		
		protected System.Web.UI.HtmlControls.HtmlInputText username;
		
		protected System.Web.UI.HtmlControls.HtmlInputText Password;
		
		protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode;
		
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		
		protected System.Web.UI.WebControls.Button Button;
		
		public string Title;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			System.GC.Collect();
			
			Title = Webdisk.DAL.Config.Title;
			
			if (!(IsPostBack))
			{
				// Postbacks keep the session, so only a fresh visit starts with no admin logged
				// in.
				Session.Clear();
			}

		}
		
		override protected void OnInit(System.EventArgs e)
		{	
			this.InitializeComponent();
			base.OnInit(e);
			// Binding view state to the session id makes view state posted from another session
			// fail validation.
			base.ViewStateUserKey = Session.SessionID;  
		}
		
		private void InitializeComponent()
		{    
			this.Button.Click += new System.EventHandler(this.Button_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		
		private void Button_Click(object sender, System.EventArgs e)
		{
			// A missing CheckCode cookie is reported before the captcha is checked.
			if (Request.Cookies["CheckCode"] == null)
			{
				Webdisk.DBUtility.Tools.info(xml.GetStr("admin/cookies"),0,"");   
				return;
			}
			else
			{
				if (Webdisk.ValidateCode.IsShown(ValidateCode.Value))
				{
					string adminName,adminPass;
					adminName="";
					adminPass="";
					// Single quotes and equals signs are stripped before SqlFilter runs, and the
					// session later stores these stripped values.
					adminName = username.Value.Replace("'","");
					adminName = adminName.Replace("=","");

					adminPass = Password.Value.Replace("'","");
					adminPass = adminPass.Replace("=","");
					Webdisk.DAL.Admin admins = new Webdisk.DAL.Admin();
					if (admins.Login(Webdisk.DBUtility.Tools.SqlFilter(adminName),Webdisk.DBUtility.Tools.SqlFilter(adminPass)))
					{
						// isLength is set on the type, so once GetVerKey sets it to "1", later
						// logins in the same process skip the remote check.
						if (Webdisk.DBUtility.Tools.isLength == "")
						{
							process.GetVerKey();
						}
						Session["adminabcd"]=adminName;
						Session["admindcba"]=adminPass;
						Webdisk.DAL.Admin admin = new Webdisk.DAL.Admin();
						DataRow d = admin.GetAdminShow(Webdisk.DBUtility.Tools.SqlFilter(adminName));
						// Only accounts whose isadmin column is not "1" get their flag column
						// stored in the session.
						if(d["isadmin"].ToString()!="1")
						{
							Session["adminabcdflag"]=d["flag"].ToString();
						}

						admins.WriteLog("",xml.GetStr("admin/login"))	;
						Response.Write("<script>window.parent.location='admin_index.aspx'</script>");
					}

					else
					{
						Response.Write("<script>alert('" + xml.GetStr("admin/Incorrectusernameorpassword") + "')</script>");  
					}

				}
				else
				{
					Webdisk.DBUtility.Tools.info(xml.GetStr("admin/Incorrect"),0,""); 
				}
			}
			
		}
	}
}

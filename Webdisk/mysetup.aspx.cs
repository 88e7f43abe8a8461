/*
 * Lets the signed-in user edit their space settings and, when their level allows it, create an FTP
 * account. Page_Load loads the user's stored row into the form on the first request, hides rows
 * the level does not permit, and keeps the end date in view state for setftp_Click. The save
 * button filters the form values, builds a reg model from them, writes it through
 * user.UserSpaceSetup, and then drops the user's cached entries. A stored space password is held
 * in hidpass until cpass reveals the password input, and that choice decides which password value
 * is saved.
 */
using System;
using System.Data;
using Webdisk.DBUtility;
using System.Web.UI;
using System.Data.SqlClient;
using Webdisk.DAL;
using Scripting;
namespace Webdisk
{
	public partial class mysetup : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.WebControls.RadioButtonList mode1;
        protected System.Web.UI.WebControls.RadioButtonList allowadd;
		protected System.Web.UI.HtmlControls.HtmlTextArea gg;
		protected System.Web.UI.WebControls.RadioButtonList allowly;
		protected System.Web.UI.HtmlControls.HtmlInputText spacepass;
		protected System.Web.UI.WebControls.LinkButton cpass;
		protected System.Web.UI.HtmlControls.HtmlTableRow uploadmode;
		protected System.Web.UI.HtmlControls.HtmlTableRow ftpshow;
		protected System.Web.UI.WebControls.Label ftpinfo;
		protected System.Web.UI.WebControls.LinkButton setftp;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidpass;
		protected System.Web.UI.HtmlControls.HtmlInputText spacetitle;
		protected System.Web.UI.HtmlControls.HtmlInputText l1;
		protected System.Web.UI.HtmlControls.HtmlInputText l3;
		protected System.Web.UI.HtmlControls.HtmlInputText l5;
		protected System.Web.UI.HtmlControls.HtmlInputText l7;
		protected System.Web.UI.HtmlControls.HtmlInputText l8;
		protected System.Web.UI.HtmlControls.HtmlInputText l6;
		protected System.Web.UI.HtmlControls.HtmlInputText l4;
		protected System.Web.UI.HtmlControls.HtmlInputText l2;
		protected System.Web.UI.HtmlControls.HtmlInputText domain;
		protected System.Web.UI.HtmlControls.HtmlTableRow domainshow;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Webdisk.DAL.Level.GetLoginInfo();
			if (!this.IsPostBack)
			{
				if (Session["username"]!=null){
					// When a LoginOther cache entry exists for this user, the account is checked
					// again using the password decrypted from the cookie. A limit11 value other
					// than "1" shows the message and ends the response.
					if (Cache["LoginOther" + (string)Session["username"]]!=null){
						Login lg=new Login();
						DataRow drlg=lg.GetShow((string)Session["username"],Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key));
						if (drlg["limit11"].ToString()!="1") 
						{
							Tools.info(xml.GetStr("mysetup/notauthorized"),0,"");
							Response.End();
						}
					}

					DataRow dr=user.GetUserShow((string)Session["username"]);
					gg.Value=dr["gg"].ToString();

					if (dr["allowadd"].ToString()!="") allowadd.SelectedValue=dr["allowadd"].ToString();
					spacetitle.Value=dr["spacetitle"].ToString();
					if (dr["mode"].ToString()!="") mode1.SelectedValue=dr["mode"].ToString();
					// When a space password is stored, the input is hidden and the value is kept
					// in hidpass, so saving without clicking cpass writes the same password back.
					if (dr["spacepass"].ToString()!=""){
						spacepass.Visible=false;
						cpass.Visible=true;
						hidpass.Value=dr["spacepass"].ToString();
					}
					if (dr["allowly"].ToString()!="") allowly.SelectedValue=dr["allowly"].ToString();
					domain.Value=dr["domain"].ToString();
					// The end date is kept in view state because setftp_Click runs on a postback,
					// when this block is skipped.
					ViewState["enddate"] =dr["enddate"].ToString();
					// Links are stored as eight backtick-separated fields. Any other count, such
					// as the single part from an empty string, leaves all eight boxes blank.
					string[] arlin = dr["link"].ToString().Split('`');
					if (arlin.Length==8){
						l1.Value=arlin[0];
						l2.Value=arlin[1];
						l3.Value=arlin[2];
						l4.Value=arlin[3];
						l5.Value=arlin[4];
						l6.Value=arlin[5];
						l7.Value=arlin[6];
						l8.Value=arlin[7];
					}
				}

				FileSystemObject FSO=new FileSystemObject();
				// The upload mode row shows only when an ActiveX folder exists under the site
				// root. Button1_ServerClick saves the mode only while that row is visible.
				if (!FSO.FolderExists(Server.MapPath("ActiveX"))){
					uploadmode.Visible=false;
				}

				// The FTP row appears only when the level item ftp is "1". An existing account
				// shows the host text instead of the setftp link.
				if (user.GetUserLevelItem((string)Session["username"],"ftp")!="1"){
					ftpshow.Visible=false;
				}
				else{
					DAL.Ftp otherx=new DAL.Ftp();
					if (otherx.IsExist((string)Session["username"])){
						setftp.Visible=false;
						ftpinfo.Visible=true;
						ftpinfo.Text=xml.GetStr("mysetup/FTPaddress")+Config.ftphost+xml.GetStr("mysetup/usernameandpassword");
					}
					else{
						setftp.Visible=true;
						ftpinfo.Visible=false;
					}
				}
				if (user.GetUserLevelItem((string)Session["username"],"limit13")!="1"){
					domainshow.Visible=false;
				}
				if ((string)Session["username"]=="guest"){
					Button1.Disabled=true;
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
			this.cpass.Click += new System.EventHandler(this.cpass_Click);
			this.setftp.Click += new System.EventHandler(this.setftp_Click);
			this.Button1.ServerClick += new System.EventHandler(this.Button1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void cpass_Click(object sender, System.EventArgs e)
		{
			spacepass.Visible=true;
			cpass.Visible=false;
		}

		private void setftp_Click(object sender, System.EventArgs e)
		{
			Webdisk.DAL.Level.GetLoginInfo();
			DAL.Ftp ftp=new DAL.Ftp();
			Webdisk.DAL.Level data=new Webdisk.DAL.Level();
			Webdisk.Model.Level dr= data.GetLevelInfo(user.GetUserLevelItem((string)Session["username"],"level"));
			ftp.UserName=(string)Session["username"];
			ftp.Password=Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key);
			ftp.Access=Other.GetPath((string)Session["username"]).Replace("/","\\")+"|RWAMLCDP";
			ftp.Access=ftp.Access.Replace("\\\\","\\");
			ftp.HomeDir=Other.GetPath((string)Session["username"]).Replace("/","\\");
			ftp.Groups=user.GetUserLevelItem((string)Session["username"],"level");
			// Rate and size come from the user's level, and a zero value leaves that limit unset.
			// A rate of 8 gives MaxDown and MaxUp of 8192, and a Spacesize of 50 gives QuotaMax
			// 50*1024*1024 = 52428800.
			float Spacesize=dr.Spacesize;
			float filesize=1024;
			if (dr.rate!=0){
				ftp.MaxDown=dr.rate*1024;
				ftp.MaxUp=dr.rate*1024;
			}
			if (dr.Spacesize!=0) 
			{
				ftp.QuotaEnable=1;
				ftp.QuotaMax=Spacesize*filesize*filesize;
			}
			// An end date of 1900-01-01 or 0001-01-01 leaves Expiration unset; any other date is
			// copied to the account.
			DateTime edate=Convert.ToDateTime(ViewState["enddate"].ToString());
			if (edate.ToString("yyyy-MM-dd")!="1900-01-01")
			{
				if (edate.ToString("yyyy-MM-dd")!="0001-01-01")
				{
					ftp.Expiration=Convert.ToDateTime(ViewState["enddate"].ToString());
				}
			}
			ftp.Add();
			Response.Redirect("mysetup.aspx");
		}

		private void Button1_ServerClick(object sender, System.EventArgs e)
		{
			string[] filterWords = null;
			int i=0;
			// Each comma-separated filter word is removed from spacetitle and gg, with a trim
			// before every pass. With the words "ab,c", a title " xabcy " becomes "xy".
			if (Config.filter!="")
			{
				filterWords = null;
				filterWords = Config.filter.Split(',');
				for (i=0;i<=filterWords.Length-1;i++){
					spacetitle.Value=spacetitle.Value.Trim().Replace(filterWords[i],"");
					gg.Value=gg.Value.Trim().Replace(filterWords[i],"");
				}
			}
			Webdisk.Model.reg t=new Webdisk.Model.reg();
			t.GG=Tools.SqlFilter(gg.Value);
			t.Name=(string)Session["username"];
			t.Allowadd=Tools.SqlFilter(allowadd.SelectedValue);
			// A visible input means the user chose to set a new password; otherwise the stored
			// value in hidpass is written back unchanged.
			if (spacepass.Visible==true){
				t.spacepass=Tools.SqlFilter(spacepass.Value);
			} else{
				t.spacepass=hidpass.Value;
			}

			t.allowly=Tools.SqlFilter(allowly.SelectedValue);
			t.spacetitle=Tools.SqlFilter(spacetitle.Value);
			if (uploadmode.Visible==true){
				t.mode=mode1.SelectedValue;
			}
			t.domain=Tools.SqlFilter(domain.Value);
			// The eight link boxes are rejoined in the backtick format that Page_Load splits, so
			// empty boxes still hold their positions.
			t.link=Tools.SqlFilter1(l1.Value)+"`"+Tools.SqlFilter1(l2.Value)+"`"+Tools.SqlFilter1(l3.Value)+"`"+Tools.SqlFilter1(l4.Value)+"`"+Tools.SqlFilter1(l5.Value)+"`"+Tools.SqlFilter1(l6.Value)+"`"+Tools.SqlFilter1(l7.Value)+"`"+Tools.SqlFilter1(l8.Value);
			user.UserSpaceSetup(t);
			// The cached entries keyed by the user name are removed so that later reads fetch the
			// saved values.
			if (Cache["UserShow" + t.Name]!=null ){
				Cache.Remove("UserShow" + t.Name);
			}
			if (Cache[t.Name]!=null ){
				Cache.Remove(t.Name);
			}
			Server.Transfer("message_ok.aspx?info="+xml.GetStr("mysetup/Savesuccessfully")+"&url=mysetup.aspx",true);
		}
        /// <summary>
        /// Data access object shared by Page_Load, setftp_Click and Button1_ServerClick.
        /// </summary>
        Webdisk.DAL.User user=new Webdisk.DAL.User();
	}
}

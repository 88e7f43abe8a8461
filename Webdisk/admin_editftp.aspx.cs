/*
 * Loads one FTP account's settings into an edit form and writes the edited values back. Page_Load
 * first checks the admin session flag. On first load it reads the account named by the username
 * request value through ftp.GetUserShow, maps its boolean columns to "1"/"0" radio values and
 * fills the group list from Level.LevelAll. Button1_Click then turns the form into one UPDATE
 * statement and runs it through the same ftp object, passing numeric fields through SqlNumber and
 * text fields through SqlText.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Globalization;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DBUtility;
	using Webdisk.DAL;

	/// <summary>
	///FTP账户设置:admin_editftp 的摘要说明。
	/// </summary>
	public class admin_editftp : System.Web.UI.Page
	{
		/// <summary>
		/// Page_Load reads the account through this object, and Button1_Click runs the update
		/// through it.
		/// </summary>
		Webdisk.DAL.Ftp ftp=new Webdisk.DAL.Ftp();

		

		protected System.Web.UI.WebControls.RadioButtonList Disable;
	
		protected System.Web.UI.WebControls.TextBox HomeDir;
	
		protected System.Web.UI.WebControls.TextBox MaxUsers;
	
		protected System.Web.UI.WebControls.TextBox Expiration;
		
		protected System.Web.UI.WebControls.RadioButtonList QuotaEnable;
		
		protected System.Web.UI.WebControls.TextBox QuotaMax;
		
		protected System.Web.UI.WebControls.DropDownList Groups;
		
		protected System.Web.UI.WebControls.RadioButtonList LockHomeDir;
		
		protected System.Web.UI.WebControls.RadioButtonList RelPaths;
	
		protected System.Web.UI.WebControls.TextBox MaxUp;
	
		protected System.Web.UI.WebControls.TextBox MaxDown;
		protected System.Web.UI.WebControls.DropDownList Privilege;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden username;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			//检查权限
			if(Session["adminabcdflag"]!=null)
			{
			// Only a present, non-empty flag is checked; it must contain "b4", otherwise the
			// not-authorized text is written and the response ends.
			if (Session["adminabcdflag"].ToString()!="")
			{ if (Session["adminabcdflag"].ToString().IndexOf("b4")==-1)
			  {
				  Response.Write(xml.GetStr("admin/notauthorized"));
				  Response.End();
			  }
			}
			}
			// The form is filled only on first load, so a postback keeps the edited values instead
			// of overwriting them with the stored ones.
			if (!IsPostBack)
			{
				
				Expiration.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
				
				DataSet userinfodesp;
				// Every field below is read from the first row of the first table returned for
				// this name.
				userinfodesp = ftp.GetUserShow(Request["username"].ToString());
				// Boolean columns print as "True" or "False", so any value other than "True"
				// selects "0".
				if (userinfodesp.Tables[0].Rows[0]["Disable"].ToString()=="True")
				{
					Disable.SelectedValue  = "1";
				}
				else
				{
					Disable.SelectedValue  = "0";
				}
				HomeDir.Text=userinfodesp.Tables[0].Rows[0]["HomeDir"].ToString();
				MaxUsers.Text=userinfodesp.Tables[0].Rows[0]["MaxUsers"].ToString();
				Expiration.Text=userinfodesp.Tables[0].Rows[0]["Expiration"].ToString();
				if (userinfodesp.Tables[0].Rows[0]["QuotaEnable"].ToString()=="True")
				{
					QuotaEnable.SelectedValue ="1";
				}
				else
				{
					QuotaEnable.SelectedValue ="0";
				}
				QuotaMax.Text=userinfodesp.Tables[0].Rows[0]["QuotaMax"].ToString();
				if (userinfodesp.Tables[0].Rows[0]["LockHomeDir"].ToString()=="True")
				{
					LockHomeDir.SelectedValue ="1";
				}
				else
				{
					LockHomeDir.SelectedValue ="0";
				}
				if (userinfodesp.Tables[0].Rows[0]["RelPaths"].ToString()=="True")
				{
					RelPaths.SelectedValue="1";
				}
				else
				{
					RelPaths.SelectedValue="0";
				}
				MaxUp.Text=userinfodesp.Tables[0].Rows[0]["MaxUp"].ToString();
				MaxDown.Text=userinfodesp.Tables[0].Rows[0]["MaxDown"].ToString();
				Webdisk.DAL.Level Level=new Webdisk.DAL.Level();
				DataSet grouplist = Level.LevelAll();
				Groups.DataSource = grouplist.Tables[0].DefaultView;
				Groups.DataTextField = "level";
				Groups.DataValueField = "level";
				// Groups is bound before its stored value is selected, so that value can match one
				// of the bound level items; an empty stored value keeps the default selection.
				Groups.DataBind();
				grouplist.Dispose();
				if (userinfodesp.Tables[0].Rows[0]["Groups"].ToString()!="")
				{
					Groups.SelectedValue=userinfodesp.Tables[0].Rows[0]["Groups"].ToString();
				}
				if (userinfodesp.Tables[0].Rows[0]["Privilege"].ToString()!="")
				{
					Privilege.SelectedValue=userinfodesp.Tables[0].Rows[0]["Privilege"].ToString();
				}
				userinfodesp.Dispose();
			}

			
			// Set on every request, postbacks included; Button1_Click reads the name from Request
			// again rather than from this field.
			username.Value=Request["username"].ToString();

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
		///		设计器支持所需的方法 - 不要使用代码编辑器
		///		修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private static string SqlText(string value)
		{
			// Doubles every single quote so the text can sit between quotes in the SQL, e.g.
			// O'Neil becomes O''Neil; null becomes an empty string.
			return value == null ? "" : value.Replace("'", "''");
		}

		private static string SqlNumber(string value)
		{
			decimal number;
			// Invariant culture with NumberStyles.Number accepts a sign, a decimal point and
			// thousands separators, e.g. "1,000" gives "1000" and "2.50" stays "2.50".
			if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
			{
				return number.ToString(CultureInfo.InvariantCulture);
			}
			// Empty or unparsable input, such as "" or "abc", is written as the SQL keyword NULL.
			return "NULL";
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// Radio values and number boxes go in unquoted through SqlNumber, e.g. LockHomeDir "1"
			// becomes 1; HomeDir, Expiration, Groups and the user name go in quoted through
			// SqlText. The username request value selects the row.
			ftp.ExeSql("update UserAccounts set Disable="+SqlNumber(Disable.SelectedValue)+",HomeDir='"+SqlText(HomeDir.Text)+"',MaxUsers="+SqlNumber(MaxUsers.Text)
				         +",Expiration='"+SqlText(Expiration.Text)+"',QuotaEnable="+SqlNumber(QuotaEnable.SelectedValue)+",QuotaMax="+SqlNumber(QuotaMax.Text)
						 +",Groups='"+SqlText(Groups.SelectedValue)+"',LockHomeDir="+SqlNumber(LockHomeDir.SelectedValue)+",RelPaths="+SqlNumber(RelPaths.SelectedValue)
						 +",MaxUp="+SqlNumber(MaxUp.Text)+",MaxDown="+SqlNumber(MaxDown.Text)+",Privilege="+SqlNumber(Privilege.SelectedValue)
						 +" where UserName='"+SqlText(Request["username"].ToString())+"'");

			// Shows the success message and points to admin_ftpuser.aspx.
			Tools.info(xml.GetStr("admin_editftp/Updatesuccessfully"),2,"admin_ftpuser.aspx");
		}
	}
}

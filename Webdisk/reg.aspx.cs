/*
 * Registration page: the first load gates sign-up on settings (registration switched on, a daily
 * cap, an IP rule), then shows either the agreement panel or the form panel. It also sets the
 * validators and team list, and completes e-mail activation links. Submit1 checks and stores a new
 * account through the shared `user` instance, then ends one of three ways: review pending, an
 * activation link sent, or the referrer credited and login cookies set. The activation link it
 * mails points back to this page and carries a raw passcode. Page_Load hashes that passcode with
 * Tools.MD5320 and compares it with the stored mailmark. The check button reports name
 * availability, and the other two buttons switch panels or go to login.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.Model;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	/// <summary>
	/// 注册
	/// </summary>
	public class reg : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputText ValidateCode;

		protected System.Web.UI.HtmlControls.HtmlTableRow mrteam;
		protected System.Web.UI.WebControls.RadioButtonList team;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlInputText tjuser;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit3;
		protected System.Web.UI.WebControls.Button Button3;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.Panel Panel2;
		protected System.Web.UI.WebControls.LinkButton check;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator1;
		protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator4;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
		protected System.Web.UI.WebControls.CompareValidator CompareValidator2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
		protected System.Web.UI.HtmlControls.HtmlInputText username;
		protected System.Web.UI.HtmlControls.HtmlInputText Password1;
		protected System.Web.UI.HtmlControls.HtmlInputText Password2;
		protected System.Web.UI.WebControls.RadioButtonList sex;
		protected System.Web.UI.HtmlControls.HtmlInputText uquestion;
		protected System.Web.UI.HtmlControls.HtmlInputText uanswer;
		protected System.Web.UI.HtmlControls.HtmlInputText email;
		protected System.Web.UI.HtmlControls.HtmlInputText url;
		protected System.Web.UI.HtmlControls.HtmlInputText qq;
		protected System.Web.UI.HtmlControls.HtmlInputText msn;
		protected System.Web.UI.HtmlControls.HtmlInputText realname;
		protected System.Web.UI.HtmlControls.HtmlInputText phone;
		protected System.Web.UI.HtmlControls.HtmlInputText address;
		protected System.Web.UI.HtmlControls.HtmlInputText company;
		protected System.Web.UI.HtmlControls.HtmlInputText bm;
		protected System.Web.UI.HtmlControls.HtmlTextArea recommend;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.HtmlControls.HtmlTextArea agreement;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.HtmlControls.HtmlTableRow vcode;
		/// <summary>
		/// One data-access instance per page object, used by Page_Load and every handler for
		/// lookups, inserts and raw SQL updates.
		/// </summary>
		Webdisk.DAL.User user = new Webdisk.DAL.User();

		/// <summary>
		/// Set only on the first load; on postbacks the new page object leaves it null.
		/// </summary>
		public string Title;

		private void Page_Load(object sender, System.EventArgs e)
		{
            if (!IsPostBack)
			{
				Title=Config.Title;
				if (Config.Allowreg == "1")
				{
					// A regcount of "0" means no daily cap. With a cap of "100" and 100 sign-ups
					// today, 100 >= 100 sends the visitor to the error page; int.Parse throws if
					// the setting is not numeric.
					if (Config.regcount != "0")
					{
						if (user.GetTodayRegCount() >= int.Parse(Config.regcount))
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("reg/overmax"),true);
							return;
						}
					}
				}
				else
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("reg/stopped"),true);
					return;
				}

				// An empty allowregip skips the IP rule; any other value requires CheckIPreg to
				// accept the client address.
				if (Config.allowregip!="")
				{
					xml myr=new xml();
					if (!myr.CheckIPreg(Request.UserHostAddress))
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("DAL/IPreg"),true);
						return;
					}
				}

				agreement.Value=Webdisk.DAL.Config.Agreement;
				// With no agreement text there is nothing to accept, so the form panel opens
				// directly, as it does for step=3 and for Submit2.
				if (Config.Agreement=="")
				{
					Panel1.Visible = false;
					Panel2.Visible = true;
				}

				if (Request.QueryString["step"] != null)
				{
					if (Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["step"])=="3")
					{
						Panel1.Visible = false;
						Panel2.Visible = true;
					}
				}

				// The code row is only hidden here; Submit1 checks the code under the same
				// ValidateCode1 == "1" condition.
				if (Config.ValidateCode1!="1")
				{
					vcode.Attributes.Add("style","display:none");
				}

				Regularexpressionvalidator2.ErrorMessage = xml.GetStr("reg/Length")+ Config.len1 + xml.GetStr("reg/and")+ Config.len2 + xml.GetStr("reg/between");
				Regularexpressionvalidator4.ErrorMessage = xml.GetStr("reg/Length1")+ Config.len3 + xml.GetStr("reg/and")+ Config.len4 + xml.GetStr("reg/between");
				// With len1 "4" and len2 "16" the expression is \S{4,16}, which allows 4 to 16
				// non-whitespace characters; int.Parse throws on non-numeric settings.
				Regularexpressionvalidator2.ValidationExpression = @"\S{" + int.Parse(Config.len1) + "," + int.Parse(Config.len2) + "}";
				Regularexpressionvalidator4.ValidationExpression = @"\S{" + int.Parse(Config.len3) + "," + int.Parse(Config.len4) + "}";

				if (Config.usechinese == "1")
				{
					Regularexpressionvalidator1.Enabled = false;
				}

				// Activation-link branch: a request with both username and passcode, neither empty
				// after SqlFilter, is matched against the user's stored mailmark.
				if (Request.QueryString["username"] != null)
				{
					if (Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString()) != "")
					{
						if (Request.QueryString["passcode"] != null)
						{
							if (Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["passcode"].ToString()) != "")
							{
								Webdisk.Model.reg auser = user.GetUserInfo(Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString()));
								// Mailmark holds the MD5320 hash written by Submit1, so the raw
								// passcode from the link is hashed the same way before comparing;
								// an unknown user also goes to the error page.
								if (auser != null && auser.Mailmark.ToString() == Tools.MD5320(Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["passcode"].ToString())))
								{
									// Clears the stored mark and sets umark to '1', then drops any
									// entry cached under the user name.
									user.ExeSql("update reg set mailmark='',[umark]='1' where uusername='" + auser.Name.Replace("'", "''") + "'");
									if (Cache[auser.Name] != null)
										Cache.Remove(auser.Name);
									// On the mail-activation path the referrer is credited here,
									// at activation, rather than in Submit1. Server.Transfer ends
									// the response, so the code below does not run after a link is
									// handled.
									user.ExeSql("update reg set jf=jf+" + Webdisk.DAL.Config.jf_tj + " where uusername='" + auser.tjuser.Replace("'", "''") + "'");
									Server.Transfer("message_ok.aspx?info="+xml.GetStr("reg/validationsuccessful")+"&url=login.aspx",true);
								}
								else
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("reg/Incorrect"),true);
								}
							}
						}
					}
				}

				// Fills the team choice from TeamList. A row with Team "A" and TeamMemo "x" shows
				// as "A(x)" with value "A". An empty list shows a message; otherwise the first
				// team is preselected, which Submit1 reads as team.SelectedValue.
				if (Config.outteam == "1")
				{
					mrteam.Attributes.Add("style", "display:");
					Webdisk.DAL.Team teams = new Webdisk.DAL.Team();
					DataSet ds_team;
					ds_team = teams.TeamList();
					ListItem defitem;
					for(int i=0;i<ds_team.Tables[0].Rows.Count;i++)
					{
						defitem = new ListItem();
						defitem.Text=ds_team.Tables[0].Rows[i]["Team"].ToString();
						if (ds_team.Tables[0].Rows[i]["TeamMemo"].ToString()!="")
							defitem.Text = defitem.Text + "(" + ds_team.Tables[0].Rows[i]["TeamMemo"].ToString() + ")";
						defitem.Value=ds_team.Tables[0].Rows[i]["Team"].ToString();
						team.Items.Add(defitem);
					}
					ds_team.Dispose();
					if (team.Items.Count == 0)
					{ 
						Tools.info(xml.GetStr("reg/teamerror"),0,"");
					}
					else
					{
						team.SelectedIndex = 0;
					}
				}

				// A referrer name kept in Session["j"] is filled into the referrer box, and the
				// box is locked.
				if (Session["j"] != null)
				{
					this.tjuser.Value = Session["j"].ToString();
					this.tjuser.Disabled = true;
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
			this.check.Click += new System.EventHandler(this.check_Click);
			this.Submit2.ServerClick += new System.EventHandler(this.Submit2_ServerClick);
			this.Submit3.ServerClick += new System.EventHandler(this.Submit3_ServerClick);
			this.Submit1.ServerClick += new System.EventHandler(this.Submit1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Each check below shows a message through Tools.info and returns before anything is
		/// stored; only after all of them pass is the account added.
		/// </summary>
		private void Submit1_ServerClick(object sender, System.EventArgs e)
		{
			String userName;
			String mark;
			Webdisk.Model.reg myUser;
			string passcode = "";

			if (Config.ValidateCode1=="1")
			{
				if (Request.Cookies["CheckCode"] == null)
				{
					Tools.info(xml.GetStr("admin/cookies"),0,"");
					return;
				}
				// Fully qualified because inside this class the bare name ValidateCode means the
				// input field, not the class.
				if (!Webdisk.ValidateCode.IsShown(ValidateCode.Value))
				{
					Tools.info(xml.GetStr("admin/Incorrect"),0,"");
					return;
				}
			}

            // When dupip is not "1", any earlier sign-up from the same IP blocks this one. When
            // duplicates are allowed, only the timed "reg" cookie is checked.
            if (Config.dupip != "1")
            {
                if (user.IsExistDupIP(Request.UserHostAddress))
                {
                    Tools.info(xml.GetStr("reg/notRepetitive"), 0, "");
                    return;
                }
            }
            else if (Config.dupregtime != "0" && Request.Cookies["reg"] != null)
            {
                // The cookie holds DateTime.Now encrypted with Tools.Key, written after the
                // previous successful sign-up. With that time at 10:00 and dupregtime "30",
                // attempts up to 10:30 are refused.
                DateTime DupCtrolTime = Convert.ToDateTime(Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["reg"].Value, Webdisk.DBUtility.Tools.Key));
                if (DupCtrolTime.AddMinutes(Convert.ToInt16(Config.dupregtime)) >= DateTime.Now)
                {
                    Tools.info(xml.GetStr("reg/notRepetitive"), 0, "");
                    return;
                }
            }
            // The duplicate-address check applies only when mail activation is on.
            if ((Config.mailval == "1") && (user.IsExistDupMail(email.Value.Trim())))
            {
                Tools.info(xml.GetStr("reg/notRepetitive"), 0, "");
                return;
            }

			// Removes the characters / \ * ? " : < > |, so "a/b*c" becomes "abc" and "///" becomes
			// empty, which triggers the nochar message.
			userName = username.Value;
			userName=userName.Replace("/","");
			userName=userName.Replace("\\","");
			userName=userName.Replace("*","");
			userName=userName.Replace("?","");
			userName=userName.Replace("\"","");
			userName=userName.Replace(":","");
			userName=userName.Replace("<","");
			userName=userName.Replace(">","");
			userName=userName.Replace("|","");

            if (userName.Trim().Length != 0)
            {
                if (user.IsExist(userName))
				{
					Tools.info(xml.GetStr("reg/hold"),0,"");
                    return;
                }

				if (user.IsExist1(userName))
				{
					Tools.info(xml.GetStr("reg/regend"),0,"");
					return;
				}
				else
				{
					// Rejects the name or password if FilterStrLogin would change it. The
					// untrimmed name is compared with a trimmed, filtered one, so surrounding
					// spaces also cause a rejection.
					if (Tools.FilterStrLogin(userName.Trim()) != userName || Tools.FilterStrLogin(Password1.Value.Trim()) != Password1.Value.Trim())
					{
						Tools.info(xml.GetStr("DAL/illegalcharacter"),0,"");
						return;
					}
				}
			}
			else
			{
				Tools.info(xml.GetStr("reg/nochar"),0,"");
				return ;
			}

			myUser = new Webdisk.Model.reg();
			myUser.Name = Tools.SqlFilter(userName);
			// Password and security answer are stored only as Tools.MD5 hashes using the
			// configured passtype.
			myUser.Password=Tools.MD5(Tools.SqlFilter(Password1.Value.Trim()),Config.passtype);
			myUser.Question = Tools.SqlFilter(uquestion.Value.Trim());
			myUser.Answer = Tools.MD5(Tools.SqlFilter(uanswer.Value.Trim()),Config.passtype);
			myUser.Mail = email.Value.Trim();
			// RegSH "0" activates accounts at once (mark "1"); any other value leaves them pending
			// review (mark "0").
			if (Config.RegSH=="0")
			{
				mark="1";
			}
			else
			{
				mark="0";
			}
			myUser.Mark = mark;
			myUser.Lock = "0";
			myUser.Sex = Tools.SqlFilter(sex.SelectedValue);
			myUser.Url = Tools.SqlFilter1(url.Value.Trim());
			myUser.QQ= Tools.SqlFilter(qq.Value.Trim());
			myUser.Msn= Tools.SqlFilter(msn.Value.Trim());
			myUser.Realname = Tools.SqlFilter(realname.Value.Trim());
			myUser.Phone= Tools.SqlFilter(phone.Value.Trim());
			myUser.Address= Tools.SqlFilter(address.Value.Trim());
			myUser.Company = Tools.SqlFilter(company.Value.Trim());
			myUser.BM = Tools.SqlFilter(bm.Value.Trim());
			myUser.Level = Config.Level;
			if (Config.outteam == "1")
				myUser.Team = team.SelectedValue;
			else
			{
				myUser.Team = Config.Team;
			}
			myUser.Recommend = Tools.SqlFilter(recommend.Value.Trim());
			myUser.Money = "0";
			myUser.IP = Request.UserHostAddress;
			myUser.jf = Config.jf_reg;

			myUser.tjuser = tjuser.Value;

			Webdisk.DAL.Level level = new Webdisk.DAL.Level();
			Webdisk.Model.Level alevel;
			alevel=level.GetLevelInfo(Config.Level);
			
			// A level lifetime of 30 gives an end date 30 days from now; 0 stores the fixed date
			// 1900-1-1.
			if (alevel.lEnddate != 0)
				myUser.Enddate = DateTime.Now.AddDays(alevel.lEnddate);
			else
				myUser.Enddate = System.Convert.ToDateTime("1900-1-1 0:00:00");				

			myUser.cxnum="0";
			user.Add(myUser);

			// Records the sign-up time for the dupregtime check on later attempts from this
			// browser.
			Response.Cookies["reg"].Value=Tools.Encrypt(DateTime.Now.ToString(),Tools.Key);

			// Pending accounts stop here: no activation mail, no referrer credit, no login
			// cookies.
			if (mark != "1")
			{
				Server.Transfer("message_ok.aspx?info="+xml.GetStr("reg/using")+"&url=login.aspx",true);
				return;
			}

			if (Config.mailval=="1")
			{
				// Masking with int.MaxValue clears the sign bit, so the passcode is never
				// negative: bytes giving -1 become 2147483647. Only its MD5320 hash is stored, and
				// umark is set to '0' until the link is followed.
				byte[] randomBytes = new byte[4];
				new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
				passcode = (BitConverter.ToInt32(randomBytes, 0) & int.MaxValue).ToString();
				user.ExeSql("update reg set mailmark='" + Tools.MD5320(passcode) + "',umark='0' where uusername='" + userName.Replace("'", "''") + "'");

				String content;
				String querystr;
				content = Config.markmail;
				// The link uses this page's own host and path, so following it reaches the
				// activation branch of Page_Load.
				querystr = "http://"  + Request.Url.Authority + Request.Path + "?username=" + Server.UrlEncode(userName) + "&passcode=" + passcode;
				// The template's "&url" and "&username" placeholders are replaced with the link
				// and the name.
				content = content.Replace("&url",querystr);
				content = content.Replace("&username",userName);
				if (Tools.SendMail(Config.Mailname,myUser.Mail,Config.markmailt,content,Config.Mailip,Config.Mailusername,Config.Mailpassword))
				{
					Tools.info(xml.GetStr("reg/email"),2,"login.aspx");
					return;
				}
				else
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("reg/emailr"),true);
					return;
				}
			}
            else
            {
				// Without mail activation the referrer is credited at once by Config.jf_tj.
				user.ExeSql("update reg set jf=jf+" + Webdisk.DAL.Config.jf_tj + " where uusername='" + tjuser.Value.Replace("'", "''") + "'");
            }

            // The username is URL-encoded and the password is encrypted with Tools.Key before both
            // go into cookies.
            Response.Cookies["username"].Value = Server.UrlEncode(Tools.SqlFilter(userName));
			Response.Cookies["password"].Value=Tools.SqlFilter(Tools.Encrypt(Password1.Value.Trim(),Tools.Key));

            // The summary mail uses the raw form values, including the plain password, and lists
            // optional fields only when they are non-empty. Its send result is ignored, so
            // registration completes either way.
            if (Config.sendregsucc == "1")
			{
				String txt;
				txt="";
				txt=txt + xml.GetStr("reg/username") + userName + "<br>";
				txt=txt + xml.GetStr("reg/password") + Password1.Value + "<br>";

				if (uquestion.Value != "")
				{
					txt=txt + xml.GetStr("reg/question") + uquestion.Value + "<br>";
				}

				if (uanswer.Value != "")
				{
					txt=txt + xml.GetStr("reg/answer") + uanswer.Value + "<br>";
				}

                if (email.Value != "")
				{
					txt=txt + xml.GetStr("reg/mail") + email.Value + "<br>";
				}

				txt=txt + xml.GetStr("reg/sex") + sex.SelectedValue + "<br>";

				if (url.Value != "")
				{
					txt=txt + xml.GetStr("reg/url") + url.Value + "<br>";
				}

				if (qq.Value != "")
				{
					txt=txt + xml.GetStr("reg/qq") + qq.Value + "<br>";
				}

				if (msn.Value != "")
				{
					txt=txt + xml.GetStr("reg/msn") + msn.Value + "<br>";
				}

				if (realname.Value != "")
				{
					txt=txt + xml.GetStr("reg/realname") + realname.Value + "<br>";
				}

				if (phone.Value != "")
				{
					txt=txt + xml.GetStr("reg/phone") + phone.Value + "<br>";
				}
					
				if (address.Value != "")
				{
					txt=txt + xml.GetStr("reg/address") + address.Value + "<br>";
				}
				
				if (company.Value != "")
				{
					txt=txt + xml.GetStr("reg/company") + company.Value + "<br>";
				}

				if (bm.Value != "")
				{
					txt=txt + xml.GetStr("reg/bm") + bm.Value + "<br>";
				}

				if (recommend.Value != "")
				{
					txt=txt + xml.GetStr("reg/recommend") + recommend.Value + "<br>";
				}

				if (tjuser.Value != "")
				{
					txt=txt + xml.GetStr("reg/tjuser") + tjuser.Value + "<br>";
				}

				Tools.SendMail(Config.Mailname,myUser.Mail,Config.regsuccmailt,txt,Config.Mailip,Config.Mailusername,Config.Mailpassword);
			}

			Server.Transfer("message_ok.aspx?info="+xml.GetStr("reg/Registersuccessfully")+"&url=login.aspx",true);
		}

		/// <summary>
		/// Checks availability with IsExist1 only, not IsExist, so the result can differ from what
		/// Submit1 later decides.
		/// </summary>
		private void check_Click(object sender, System.EventArgs e)
		{
			if (username.Value!="")
			{
				if (!user.IsExist1(username.Value))
				{
					//可以使用,请您继续注册!
					Tools.info(xml.GetStr("reg/use"),0,"");
				}
				else
				{
					//对不起，此用户名已被使用！
					Tools.info(xml.GetStr("reg/occupied"),0,"");
				}
			}
			else
			{
                Tools.info(xml.GetStr("reg/filename"), 0, "");
			}
		}

		/// <summary>
		/// Moves from the agreement panel to the registration form.
		/// </summary>
		private void Submit2_ServerClick(object sender, System.EventArgs e)
		{
			Panel1.Visible = false;
			Panel2.Visible=true;
		}

		private void Submit3_ServerClick(object sender, System.EventArgs e)
		{
			Response.Redirect("login.aspx");
		}
	}
}

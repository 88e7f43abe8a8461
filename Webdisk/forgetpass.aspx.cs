/*
 * Runs a two-way password reset for a named account, and every successful reset gives the account
 * a new random number as its password, shown on a message page. Submit_OnClick checks that the
 * account exists and then either shows the security question or emails a link back to this page
 * carrying the username and a one-time passcode, whose hash is stored. Page_Load answers that link
 * on a first request: it compares the hashed passcode with the stored one, resets the password and
 * clears the stored passcode. Submit2_OnClick checks the typed answer against the stored hash and
 * resets the password on a match.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Web.Security;
using Webdisk.Model;
using Webdisk.DAL;
using Webdisk.DBUtility;


namespace Webdisk
{
	/// <summary>
	/// forgetpass 的摘要说明。
	/// </summary>
	public class forgetpass : System.Web.UI.Page
	{
		/// <summary>
		/// Panel1 holds the username and reset-method form and Panel2 the security-question form;
		/// only one is shown at a time.
		/// </summary>
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.LinkButton LinkButton2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
		protected System.Web.UI.HtmlControls.HtmlInputText username;
		protected System.Web.UI.HtmlControls.HtmlInputText txtanswer;
		protected System.Web.UI.WebControls.Panel Panel2;
		protected System.Web.UI.WebControls.RadioButtonList type;
		/// <summary>
		/// Data-access object used by every handler, created fresh with each page instance.
		/// </summary>
		User user=new User();

		private static int NewRandomNumber()
		{
			byte[] bytes=new byte[4];
			using(RNGCryptoServiceProvider rng=new RNGCryptoServiceProvider())
			{
				rng.GetBytes(bytes);
			}
			// Masking with int.MaxValue clears the sign bit, so the result is never negative and
			// lies in 0 to 2147483647; for example, bytes reading as -5 (0xFFFFFFFB) become
			// 2147483643.
			return BitConverter.ToInt32(bytes,0)&int.MaxValue;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Page.IsPostBack==false)
			{
				Panel1.Visible=true;
				Panel2.Visible=false;
				// The reset runs only when both passcode and username are in the query string and
				// neither is empty after Tools.SqlFilter.
				if(Request.QueryString["passcode"]!=null)
				{
					if(Tools.SqlFilter(Request.QueryString["passcode"].ToString())!="")
					{
						if(Request.QueryString["username"]!=null)
						{
							if(Tools.SqlFilter(Request.QueryString["username"].ToString())!="")
							{
								// Drops any cache entry keyed by this username before the account
								// is read.
								if(Context.Cache[Tools.SqlFilter(Request.QueryString["username"].ToString())]!=null)
								{
									Context.Cache.Remove(Tools.SqlFilter(Request.QueryString["username"].ToString()));
								}
								Model.reg info=user.GetUserInfo(Tools.SqlFilter(Request.QueryString["username"].ToString()));
								// The plain passcode from the link is hashed the same way
								// Submit_OnClick hashed it before storing it, so the two can be
								// compared.
								if(info!=null && info.Passcode.ToString()==Tools.MD5(Tools.SqlFilter(Request.QueryString["passcode"].ToString()),Config.passtype))
								{
									string newPassword=NewRandomNumber().ToString();
									Model.reg xreg=info;
									xreg.Name=Tools.SqlFilter(Request.QueryString["username"].ToString());
									xreg.Password=Tools.MD5(newPassword,Config.passtype);
									user.ChangePassword(xreg);
									// Blanking the stored passcode makes the emailed link work
									// only once; doubling single quotes keeps the name inside the
									// SQL string literal.
									user.ExeSql("update reg set passcode='' where uusername='"+xreg.Name.Replace("'","''")+"'");
									Server.Transfer("message_info.aspx?info="+xml.GetStr("forgetpass/changed")+""+newPassword+"&url=index.aspx",true);
									Response.End();
								}
								else
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("forgetpass/Incorrectcode")+"",true);
								}
							}
						}
					}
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
			this.Submit1.ServerClick += new System.EventHandler(this.Submit_OnClick);
			this.Submit2.ServerClick += new System.EventHandler(this.Submit2_OnClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Submit_OnClick(object sender, System.EventArgs e)
		{
			if(user.IsExist1(Tools.SqlFilter(username.Value)))
			{
				Model.reg info=user.GetUserInfo(Tools.SqlFilter(username.Value));
				// Reset method "1" switches to the security question; any other value takes the
				// email path.
				if(Tools.SqlFilter(type.SelectedValue)=="1")
				{
					Panel1.Visible=false;
					Panel2.Visible=true;
					// A null or empty question both lead to the "notset" error page.
					if(info.Question!=null)
					{
						if(info.Question=="")
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("forgetpass/notset")+"",true);
						}
						else
						{
							// The question is HTML-encoded because it is user-supplied text
							// written into the page.
							Label1.Text=HttpUtility.HtmlEncode(info.Question);
						}
					}
					else
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("forgetpass/notset")+"",true);
					}
				}
				else
				{
					string passcode=NewRandomNumber().ToString();
					user.UpdatePasscode(info,Tools.MD5(passcode,Config.passtype));
					string mailBody=Config.passmail;
					// The link points back to this page, so Page_Load receives the plain passcode
					// while only its hash is kept.
					mailBody=mailBody.Replace("&url","http://"+Request.Url.Authority+Request.Path+"?username="+Server.UrlEncode(username.Value)+"&passcode="+passcode+"");
					mailBody=mailBody.Replace("&username",username.Value);
					if(Tools.SendMail(Config.Mailname,info.Mail,Config.passmailt,mailBody,Config.Mailip,Config.Mailusername,Config.Mailpassword))
					{
						Server.Transfer("message_ok.aspx?info="+xml.GetStr("forgetpass/Emailsentsuccessful")+"&url=login.aspx",true);
					}
					else
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("forgetpass/Emailsendingfails")+"",true);
					}
				}


			}
			else
			{
				Server.Transfer("message_err.aspx?info="+xml.GetStr("forgetpass/notexist")+"",true);
			}
		}
		private void Submit2_OnClick(object sender, System.EventArgs e)
		{
			// username.Value still holds the name typed on the earlier postback.
			Model.reg info=user.GetUserInfo(username.Value);
			// The answer is hashed with Tools.MD532 first, then Tools.MD5320, then Tools.MD516,
			// and the first form that matches the stored hash resets the password.
			if(Tools.MD532(Tools.SqlFilter(txtanswer.Value))==info.Answer)
			{
				string newPassword=NewRandomNumber().ToString();
				info.Password=Tools.MD5(newPassword,Config.passtype);
				user.ChangePassword(info);
				Server.Transfer("message_info.aspx?info="+xml.GetStr("forgetpass/changed")+""+newPassword+"&url=login.aspx",true);
			}
			else
			{
				if(Tools.MD5320(Tools.SqlFilter(txtanswer.Value))==info.Answer)
				{
					string newPassword=NewRandomNumber().ToString();
					info.Password=Tools.MD5(newPassword,Config.passtype);
					user.ChangePassword(info);
					Server.Transfer("message_info.aspx?info="+xml.GetStr("forgetpass/changed")+""+newPassword+"&url=login.aspx",true);
				}
				else
				{
					if(Tools.MD516(Tools.SqlFilter(txtanswer.Value))==info.Answer)
					{
						string newPassword=NewRandomNumber().ToString();
						info.Password=Tools.MD5(newPassword,Config.passtype);
						user.ChangePassword(info);
						Server.Transfer("message_info.aspx?info="+xml.GetStr("forgetpass/changed")+""+newPassword+"&url=login.aspx",true);
					}
					else
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("forgetpass/Incorrect")+"",true);
					}
				}
			}
		}
	}
}

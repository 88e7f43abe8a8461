/*
 * Creates a user account from query-string values when the page loads. Each value passes through
 * Tools.SqlFilter (the url through Tools.SqlFilter1) and the password is hashed with Tools.MD5.
 * Level, team and starting points come from Config, and the expiry date comes from the level's
 * lEnddate. The record is added only when User.IsExist1 reports the name as free. The browser is
 * then redirected to "return" when that address is on this site.
 */
using System;
using System.Web;
using System.Web.UI;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class reg1 : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			User user = new User();
			string mark;
			if (Config.RegSH == "0")
			{
				mark = "1";
			}
			else
			{
				mark = "0";
			}
			Webdisk.Model.reg reg = new Webdisk.Model.reg();
			// Username and password are read directly rather than through GetQueryValue, so a
			// request lacking either throws NullReferenceException before anything is saved.
			reg.Name = Tools.SqlFilter(Request.QueryString["username"].ToString());
			reg.Password = Tools.MD5(Tools.SqlFilter(Request.QueryString["password"].ToString()), Config.passtype);
			reg.Question = Tools.SqlFilter(GetQueryValue("question"));
			reg.Answer = Tools.SqlFilter(GetQueryValue("answer"));
			reg.Mail = Tools.SqlFilter(GetQueryValue("mail"));
			reg.Mark = mark;
			reg.Lock = "0";
			reg.Sex = xml.GetStr("reg/Male");
			reg.Url = Tools.SqlFilter1(GetQueryValue("url"));
			reg.QQ = Tools.SqlFilter(GetQueryValue("qq"));
			reg.Msn = Tools.SqlFilter(GetQueryValue("msn"));
			reg.Realname = Tools.SqlFilter(GetQueryValue("realname"));
			reg.Phone = Tools.SqlFilter(GetQueryValue("phone"));
			reg.Address = Tools.SqlFilter(GetQueryValue("address"));
			reg.Company = Tools.SqlFilter(GetQueryValue("company"));
			reg.BM = Tools.SqlFilter(GetQueryValue("bm"));
			reg.Level = Config.Level;
			reg.Team = Config.Team;
			reg.Recommend = Tools.SqlFilter(GetQueryValue("recommend"));

			Level level = new Level();
			Webdisk.Model.Level levelinfo = level.GetLevelInfo(Config.Level);
			reg.Money = "0";
			reg.cxnum = "0";
			reg.jf = Config.jf_reg;
			// A level with lEnddate 0 gets the 1900-01-01 date, which right.aspx shows with its
			// right/nolimit text; lEnddate 30 sets the expiry 30 days from now.
			if (levelinfo.lEnddate == 0)
			{
				reg.Enddate = new DateTime(1900, 1, 1);
			}
			else
			{
				reg.Enddate = DateTime.Now.AddDays(levelinfo.lEnddate);
			}
			// An existing name is left untouched, and the request still goes on to the redirect
			// check.
			if (!user.IsExist1(reg.Name))
			{
				user.Add(reg);
			}

			Uri target;//只转向本站内的地址
			// A relative value such as "default.aspx" resolves against the current URL and passes;
			// an absolute address on another host has a different scheme-host-port prefix, so no
			// redirect happens.
			if (Request["return"] != null && Request["return"].ToString() != "" && Uri.TryCreate(Request.Url, Request["return"].ToString(), out target) && target.GetLeftPart(UriPartial.Authority) == Request.Url.GetLeftPart(UriPartial.Authority))
			{
				Response.Redirect(target.AbsoluteUri);
			}
		}

		/// <summary>
		/// Returns "" for an absent key, so missing optional fields are stored as empty strings.
		/// </summary>
		private string GetQueryValue(string key)
		{
			if (Request.QueryString[key] == null)
			{
				return "";
			}
			return Request.QueryString[key].ToString();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

/*
 * Builds the logged-in user's status pane. A request without a session makes the parent window
 * load index.aspx. Otherwise the page shows the user's name, level, expiry date, disk usage from
 * IOTools.CountLength over the user's folder, quota with a usage bar, upload limit and file and
 * folder counts. It also writes the used megabytes back through UpdateSize, blanks the
 * advertisement for users with money when Config.noshow1 is "1", binds announcements for the
 * user's level and team, and builds a link with the username plus a new-message notice.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	/// <summary>
	/// right1 的摘要说明。
	/// </summary>
	public class right : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.Label currlevel;
        protected System.Web.UI.WebControls.Label curruser;
        protected System.Web.UI.WebControls.Label curruser1;
        protected System.Web.UI.WebControls.Label uploadsize;
        protected System.Web.UI.WebControls.Label enddate;
        protected System.Web.UI.HtmlControls.HtmlImage IMG1;
        protected System.Web.UI.WebControls.Label totalspace;
        protected System.Web.UI.WebControls.Label lblsize;
        protected System.Web.UI.WebControls.Label filecount;
        protected System.Web.UI.WebControls.Label dircount;
        protected System.Web.UI.WebControls.Label per;
        protected System.Web.UI.WebControls.DataList DataList;
        public string adv2;
		protected string url;
		protected string titlestr;
		protected string newmail;
		User User = new User();
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			Level.GetLoginInfo();
			if (Session["username"] == null) 
			{
				// The script redirects the whole frameset, and Response.End stops the page before
				// the session value is read below.
				Response.Write("<script>window.parent.location='index.aspx'</script>");
				Response.End();
			}
			curruser.Text = Session["username"].ToString();
            if (Cache["LoginOther" + Session["username"].ToString()] != null)
            {
                curruser.Text = curruser.Text + "(" + xml.GetStr("right/child") + ")";
            }
			Webdisk.Model.reg reg=User.GetUserInfo(Session["username"].ToString());
			currlevel.Text = reg.Level ;
			if(reg.Realname!="")
			{
				curruser.Text = curruser.Text + " (" + reg.Realname + ")";
			}

			//期限
            if (reg.Enddate.ToString("yyyy-MM-dd") == "1900-01-01")
            {
                enddate.Text = xml.GetStr("right/nolimit");
            }
            else if (reg.Enddate.ToString("yyyy-MM-dd") == "0001-01-01")
            {
                enddate.Text = xml.GetStr("right/nolimit");
            }
            else
            {
                enddate.Text = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(reg.Enddate));
            }

            // These counters are static members; they are zeroed before CountLength and read after
            // it.
            IOTools.Filecount = 0;
            IOTools.Dircount = 0;
			long totalep = IOTools.CountLength(Other.GetPath(Session["username"].ToString()));
            // Above 1048576 bytes the size is shown in M to two decimals, so 3145728 gives "3 M".
            // Up to 1024 bytes it is shown in bytes, so exactly 1024 gives "1024 b", while 1536
            // gives "1.5 K".
            if (totalep > 1048576)
            {
                lblsize.Text = Math.Round(((double)totalep / 1048576), 2) + " M";
            }
            else
            {
                if (totalep <= 1024)
                {
                    lblsize.Text = totalep.ToString() + " b";
                }
                else
                {
                    lblsize.Text = Math.Round(((double)totalep / 1024), 2) + " K";
                }
            }

			string spacesize = User.GetUserLevelItem(Session["username"].ToString(), "spacesize");
			// A spacesize of "0" means the quota is displayed with the right/nolimit text and the
			// usage bar stays at width 0.
			if(spacesize == "0")
			{
				totalspace.Text=xml.GetStr("right/nolimit");
			}
			else
			{
				totalspace.Text =spacesize+"M";
			}
			long percent=0;
            if (totalep == 0)
            {
                IMG1.Width =0;
            }
            else
          {
            if(spacesize == "0")
            {
                IMG1.Width=0;
            }
            else
            {
              // Used megabytes, rounded to two decimals, are divided by the quota and scaled to a
              // percentage: 26214400 bytes with spacesize "100" gives 25/100*100 = 25. Any result
              // over 100 is capped at 100.
              percent = Convert.ToInt32(Math.Round((double)totalep / 1048576, 2) / Convert.ToInt32(spacesize) * 100);
              if (percent <= 100)
            {
              IMG1.Width = Convert.ToInt32(percent);
            }
            else
            {
                IMG1.Width = 100;
            }
            }
          }
            // per shows the bar width, which is the usage percentage capped at 100.
            per.Text = System.Convert.ToString(IMG1.Width);
			filecount.Text =IOTools.Filecount.ToString() ;
			dircount.Text =IOTools.Dircount.ToString();
            
			switch(User.GetUserLevelItem(Session["username"].ToString(), "uploadsize"))
			{
				case "0":
					uploadsize.Text =xml.GetStr("right/nolimit");
					break;
				default:
					uploadsize.Text =User.GetUserLevelItem(Session["username"].ToString(), "uploadsize")+"M";
					break;
			}

			reg.Name = Session["username"].ToString();
			// Integer division truncates, so 1.9 MB is stored as 1.
			reg.Spacetotal = Convert.ToInt32(totalep / 1024 / 1024);
			User.UpdateSize(reg);

			adv2 =Config.Adv2;
			User.GetUserShow(Session["username"].ToString());
			Level level=new Level();
			level.GetLevelInfo(currlevel.Text);
			if(Config.noshow1 == "1")
			{
				// int.Parse throws FormatException if the stored money value is not an integer.
				if(int.Parse(User.GetUserLevelItem(Session["username"].ToString(),"money"))>0)
				{
                    adv2 = "";
				}
			}

            Other other = new Other();
            DataList.DataSource = other.GetGGLevel(reg.Level, reg.Team);
            DataList.DataBind();

			url = Other.GetWebSite() + "?j=" + Session["username"].ToString();
			titlestr =Config.Title;
			// A positive count from GetCount with "4" produces HTML with a sound, an icon and a
			// user_sms.aspx link that shows the count.
			if (User.GetCount("4", Session["username"].ToString()) > 0)
			{
				newmail = "<bgsound src='pics/newemail.wma'><img src='pics/mail.gif' align='absmiddle'><a href='user_sms.aspx'>"
					+ xml.GetStr("right/newmail1")
					+ " <font color=red>"
					+ User.GetCount("4", Session["username"].ToString())
					+ "</font> "
					+ xml.GetStr("right/newmail2")
					+ "</a>";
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
		

		private void InitializeComponent()
		{
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
    }
}

/*
 * Runs application-wide setup at start: it resets two Tools fields, loads settings into the static
 * Config fields, and loads the language table. It also keeps background upkeep on static
 * System.Timers timers that run without any HTTP request, so their handlers use the site folder
 * and site address saved earlier in Application_Start and Application_BeginRequest. A daily timer
 * calls User.DelDownCount. An optional daily timer mails expiry notices, and an optional timer
 * deletes the temp folder every time4 hours. admin_config re-arms that last timer through the
 * public timer4 field after settings are saved.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using Webdisk.DBUtility;
using Webdisk.DAL;
using System.Data;

using Webdisk.Model;
using System.IO;

namespace Webdisk
{
    /// <summary>
    /// 全局系统事件处理。
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Static, so each timer exists once per application domain; the null checks in
        /// Application_Start stop a repeated start from adding a second timer with a second
        /// handler.
        /// </summary>
        private static System.Timers.Timer timer3;
        private static System.Timers.Timer timer2;
        /// <summary>
        /// Public so admin_config can create it or change its interval when time4 is edited.
        /// </summary>
        public static System.Timers.Timer timer4;
        /// <summary>
        /// Set once in Application_Start and read by timer4_Elapsed, which has no request and so
        /// cannot call Server.MapPath.
        /// </summary>
        private static string webpath = "";
        /// <summary>
        /// Empty until the first request passes through Application_BeginRequest; expiry mails sent
        /// before that get an empty &amp;url.
        /// </summary>
        private static string weburl = "";

        public Global()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 在应用程序启动时激发
        /// </summary>
        public void Application_Start(Object sender, EventArgs e)
        {
            // Cleared on every application start, before Config.GetConfig fills the static
            // settings that the timers below read.
            Tools.isLength = "";
            Tools.FileStart = "";
            Config config = new Config();
            config.GetConfig();

            // One DataSet is shared by xml.lang and XmlLanguage.lang1; Application_End disposes it
            // through both references.
            xml.lang = new DataSet();
            xml.lang.ReadXml(System.Web.HttpContext.Current.Server.MapPath("~/language/language.xml"));
            Webdisk.DBUtility.XmlLanguage.lang1 = xml.lang;
            Team t = new Team();
            Config.OutTeam = t.IsExistOutTeam();
            config.GetAllLevel();
            //站点目录：定时器运行时没有当前请求
            webpath = Server.MapPath("~/");

            if (timer2 == null)
            {
                timer2 = new System.Timers.Timer();
                // 86,400,000 ms is 24 hours; a System.Timers.Timer first fires one interval after
                // Start, so the first cleanup runs a day after start.
                timer2.Interval = 86400000;
                timer2.Elapsed += new System.Timers.ElapsedEventHandler(this.timer2_Elapsed);
                timer2.Start();
            }

            if (timer3 == null)
            {
                // timer3 is created only when time1 is neither empty nor "0"; the same value is
                // then passed to User.GetExpiry on each tick.
                if (Config.time1 != "")
                {
                    if (Config.time1 != "0")
                    {
                        timer3 = new System.Timers.Timer();
                        timer3.Interval = 86400000;
                        timer3.Elapsed += new System.Timers.ElapsedEventHandler(this.timer3_Elapsed);
                        timer3.Start();
                    }
                }
            }

            if (timer4 == null)
            {
                if (Config.time4 != "")
                {
                    if (Config.time4 != "0")
                    {
                        timer4 = new System.Timers.Timer();
                        // time4 counts hours, so "6" gives 6 × 3,600,000 = 21,600,000 ms;
                        // int.Parse throws on non-numeric text, and the int product only holds
                        // values up to 596 hours.
                        timer4.Interval = 3600000 * int.Parse(Config.time4);
                        timer4.Elapsed += new System.Timers.ElapsedEventHandler(this.timer4_Elapsed);
                        timer4.Start();
                    }
                }
            }
        }
        private void timer2_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            User u = new User();
            u.DelDownCount("", Config.Downcount);
        }
        private void timer3_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            User user = new User();
            // Columns are read by position: 0 is the user name, 1 the mail address, and 2 the date
            // put into &date.
            DataSet ds = user.GetExpiry(Config.time1);
            string content;
            for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
            {
                // The template is copied again for each row, so every recipient gets fresh
                // placeholders.
                content = Config.expirymail;
                content = content.Replace("&url", weburl);
                content = content.Replace("&date", ds.Tables[0].Rows[k][2].ToString());
                content = content.Replace("&username", ds.Tables[0].Rows[k][0].ToString());
                Tools.SendMail(Config.Mailname, ds.Tables[0].Rows[k][1].ToString(), Config.expirymailt, content, Config.Mailip, Config.Mailusername, Config.Mailpassword);
            }
        }
        private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            User u = new User();
            u.DelNoLogin(Config.time2);
        }
        private void timer5_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            User u = new User();
            u.DelExpiry(Config.time3);
        }
        internal void timer4_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            string tempPath = Config.temppath;
            // A path without a colon is treated as relative to the site folder, so "temp/" becomes
            // webpath + "temp/".
            if (tempPath.IndexOf(":") == -1)
            {
                tempPath = webpath + tempPath;
            }
            // Errors are swallowed, for example when a file in the folder is in use; the next tick
            // tries the delete again.
            try
            {
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
            }
            catch
            {
            }
        }

        protected void Session_Start(Object sender, EventArgs e)
        {
            xml.CheckIP(System.Web.HttpContext.Current.Request.UserHostAddress);    //检查ip
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            //站点地址记下给到期提醒邮件(定时器运行时没有当前请求)
            if (weburl == "")
            {
                // Only the first request sets this, so the host and application path of that
                // request are used for all later mails.
                weburl = "http://" + Request.Url.Authority + Request.ApplicationPath;
            }
        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_Error(Object sender, EventArgs e)
        {

        }

        protected void Session_End(Object sender, EventArgs e)
        {

        }

        protected void Application_End(Object sender, EventArgs e)
        {
            // timer2 is disposed without a check because Application_Start always creates it;
            // timer3 and timer4 exist only when their settings allowed it.
            xml.lang.Dispose();
            Webdisk.DBUtility.XmlLanguage.lang1.Dispose();
            timer2.Dispose();
            if (timer3 != null)
                timer3.Dispose();
            if (timer4 != null)
                timer4.Dispose();
        }


        #region Web 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

/*
 * Shows host, request and runtime details to an administrator and runs three timing tests. On the
 * first request, Page_Load fills labels from server variables, environment values and the current
 * process, and probes six COM ProgIDs through the label-writing atinfo overload. It then times the
 * gathering itself, a ten-million-step addition loop and a loop of about one million
 * multiplications. On a button click, classsub_Click passes any typed ProgID to the boolean atinfo
 * overload and shows a tick or a red cross depending on whether Server.CreateObject could create
 * it.
 */
namespace Webdisk.admin_info
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.UI;
    using Webdisk.DAL;
    using Webdisk.Model;
    using Webdisk.DBUtility;
    /// <summary>
    /// 服务器信息页面。
    /// </summary>
    public class admin_info : System.Web.UI.Page
    {
      
        protected global::System.Web.UI.WebControls.Label name;
        protected global::System.Web.UI.WebControls.Label ip;
        protected global::System.Web.UI.WebControls.Label domain;
        protected global::System.Web.UI.WebControls.Label port;
        protected global::System.Web.UI.WebControls.Label ontime;
        protected global::System.Web.UI.WebControls.Label lan;
        protected global::System.Web.UI.WebControls.Label cpuqty;
        protected global::System.Web.UI.WebControls.Label cpumore;
        protected global::System.Web.UI.WebControls.Label system;
        protected global::System.Web.UI.WebControls.Label dotnet;
        protected global::System.Web.UI.WebControls.Label user;
        protected global::System.Web.UI.WebControls.Label sysdir;
        protected global::System.Web.UI.WebControls.Label systmp;
        protected global::System.Web.UI.WebControls.Label IIS;
        protected global::System.Web.UI.WebControls.Label SSL;
        protected global::System.Web.UI.WebControls.Label CGI;
        protected global::System.Web.UI.WebControls.Label timeout;
        protected global::System.Web.UI.WebControls.Label runtime;
        protected global::System.Web.UI.WebControls.Label path;
        protected global::System.Web.UI.WebControls.Label pathinfo;
        protected global::System.Web.UI.WebControls.Label mem;
        protected global::System.Web.UI.WebControls.Label atdomain;
        protected global::System.Web.UI.WebControls.Label fso;
        protected global::System.Web.UI.WebControls.Label adodb;
        protected global::System.Web.UI.WebControls.Label jmail;
        protected global::System.Web.UI.WebControls.Label cdon;
        protected global::System.Web.UI.WebControls.Label pers;
        protected global::System.Web.UI.WebControls.Label smtp;
        protected global::System.Web.UI.WebControls.Label smtpmail;
        /// <summary>
        /// ProgID typed by the user for classsub_Click to test.
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox classname;
        protected global::System.Web.UI.WebControls.Button classsub;
        /// <summary>
        /// Receives raw HTML markup for a tick or a cross, not plain text.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label classinfo;
        /// <summary>
        /// timerun, timetol and timekai hold the elapsed milliseconds for the information
        /// gathering, the addition loop and the multiplication loop.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label timerun;
        protected global::System.Web.UI.WebControls.Label timetol;
        protected global::System.Web.UI.WebControls.Label timekai;
        
#region Web 窗体设计器生成的代码
        /// <summary>
        /// OnInit
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInit(EventArgs e)
        {
            // 
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            // 
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// 设计器支持所需的方法,不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {    
            this.classsub.Click += new System.EventHandler(this.classsub_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion

        /// <summary>
        /// Page_Load
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void Page_Load(object sender, System.EventArgs e)
        {

            // Expires 0 together with no-cache asks browsers and proxies not to reuse a stored
            // copy, so each visit shows freshly gathered values.
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
            // Values are gathered only on the first request. A postback from classsub skips this
            // block and its timing tests.
            if (!this.Page.IsPostBack)
            {
                // Start time for timerun, which covers all the label filling below, including the
                // six COM probes.
                DateTime DT_Bigen = DateTime.Now;

                // The four parts of the CLR version are joined as major.minor.build.revision for
                // the dotnet label.
                int build = Environment.Version.Build;
                int major = Environment.Version.Major;
                int minor = Environment.Version.Minor;
                int revision = Environment.Version.Revision;
                name.Text = Server.MachineName;
                ip.Text = Request.ServerVariables["LOCAL_ADDR"];
                domain.Text = Request.ServerVariables["SERVER_NAME"];
                port.Text = Request.ServerVariables["SERVER_PORT"];
                ontime.Text = DateTime.Now.ToString();
                lan.Text = Request.ServerVariables["HTTP_ACCEPT_LANGUAGE"];
                // GetEnvironmentVariable returns null when the variable is not set, which leaves
                // the label empty.
                cpuqty.Text = Environment.GetEnvironmentVariable("NUMBER_OF_PROCESSORS");
                cpumore.Text = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
                system.Text = Environment.OSVersion.ToString();
                dotnet.Text = ".NET CLR  " + major + "." + minor + "." + build + "." + revision;
                user.Text = Environment.UserName;
                sysdir.Text = Environment.GetEnvironmentVariable("windir");
                systmp.Text = Environment.GetEnvironmentVariable("TEMP");
                IIS.Text = Request.ServerVariables["SERVER_SOFTWARE"];
                SSL.Text = Request.ServerVariables["HTTPS"];
                CGI.Text = Request.ServerVariables["GATEWAY_INTERFACE"];
                timeout.Text = Server.ScriptTimeout.ToString();
                // TickCount is in milliseconds, and the integer divisions by 600 and 60 give
                // hundredths of an hour before the decimal division by 100. For example, 7,200,000
                // ms / 600 = 12,000, / 60 = 200, / 100 = 2 hours. Any remainder below 36 seconds
                // is dropped.
                runtime.Text = Math.Round((decimal)(Environment.TickCount / 600 / 60)) / 100 + " 小时";
                path.Text = Request.ServerVariables["APPL_PHYSICAL_PATH"];
                pathinfo.Text = Request.ServerVariables["PATH_TRANSLATED"];
                atdomain.Text = Environment.GetEnvironmentVariable("USERDOMAIN");
                // Each probe tries to create the COM object and marks its label with the result.
                // The created object is not kept.
                atinfo("CDONTS.NewMail", cdon);
                atinfo("Persits.MailSender", pers);
                atinfo("SMTPsvg.Mailer", smtp);
                atinfo("Scripting.FileSystemObject", fso);
                atinfo("ADODB.RecordSet", adodb);
                atinfo("JMail.SMTPMail", jmail);
                // WorkingSet64 is in bytes, and integer division gives whole megabytes, so
                // 157,286,400 bytes shows as 150 MB.
                mem.Text = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / 1024 / 1024 + " MB";
                //特殊功能测试

                DateTime DT_End = DateTime.Now;
                // This span ends before the loops below, which are timed separately.
                timerun.Text = (DT_End - DT_Bigen).TotalMilliseconds + "毫秒";


                DateTime DT_Tol_Bigen = DateTime.Now;
                int int_Aa = 0;
                // Adds 1 through 10,000,000 to take measurable time. The sum wraps past int range
                // in the default unchecked context, and only the elapsed time is displayed.
                for (int int_Tol = 1; int_Tol <= 10000000; int_Tol = int_Tol + 1)
                {
                    int_Aa = int_Aa + int_Tol;
                }
                DateTime DT_Tol_End = DateTime.Now;
                timetol.Text = (DT_Tol_End - DT_Tol_Bigen).TotalMilliseconds + "毫秒";

                // The second test reuses the same start and end variables.
                DT_Tol_Bigen = DateTime.Now;
                double double_TemjsTime2;
                // Squaring starting from 2 gives 4, 16, 256, 65536, 2^32, then 2^64, which wraps
                // to 0 in unchecked arithmetic and stays 0. The 999,999 iterations therefore time
                // repeated multiplication rather than produce a usable value.
                long long_Mul = 2;

                //开始计算
                for (int int_Aa2 = 1; int_Aa2 < 1000000; int_Aa2 = int_Aa2 + 1)
                {
                    //计算约100万次乘法
                    long_Mul *= long_Mul;
                }

                //结束计算

                DT_Tol_End = DateTime.Now;

                double_TemjsTime2 = (DT_Tol_End - DT_Tol_Bigen).TotalMilliseconds;
                timekai.Text = double_TemjsTime2.ToString() + "毫秒";
            }
        }

        /// <summary>
        /// atinfo
        /// </summary>
        /// <param name="classname">COM 组件的 ProgID</param>
        /// <returns>组件能否创建</returns>
        private bool atinfo(string classname)
        {
            // Returns true when Server.CreateObject succeeds and false on any exception, such as
            // an unregistered ProgID. classsub_Click uses this result to choose its markup.
            try
            {
                Server.CreateObject(classname);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// atinfo
        /// </summary>
        /// <param name="classname">COM 组件的 ProgID</param>
        /// <param name="result">显示检测结果的标签</param>
        private void atinfo(string classname, Label result)
        {
            // The label overload writes one of these two HTML snippets directly into the label
            // text.
            string ok = "<font class=fonts1><b>√</b></font>";
            string no = "<font color=red><b>×</b></font>";
            try
            {
                Server.CreateObject(classname);
                result.Text = ok;
            }
            catch
            {
                // Every failure, whatever its cause, shows the same red cross.
                result.Text = no;
            }
        }

        /// <summary>
        /// 测试COM 组件是否支持
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        #region
        private void classsub_Click(object sender, System.EventArgs e)
        {
            // The textbox content is passed unchanged as the ProgID to Server.CreateObject.
            string classname = this.classname.Text;
            if (atinfo(classname))
            {
                classinfo.Text = "<font class=fonts1><b>√</b></font>";
            }
            else
            {
                classinfo.Text = "<font color=red><b>×</b></font>";
            }
        }
        #endregion
    }
}

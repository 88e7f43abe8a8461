/*
 * Shows an admin status page with the server's local address, operating system, CLR version,
 * current process memory, physical application path and whether a COM object can be created. Each
 * value is read and written to a label on the first, non-postback load.
 */
namespace Webdisk.admin_main {
   using System; 
   using DAL;
   using System.Data.SqlClient;
   using System.Web;
   using System.Web.UI;
   using System.Web.UI.WebControls;
   using System.Web.UI.HtmlControls;
   using DBUtility;
  
   
   public class admin_main : System.Web.UI.Page {
      protected System.Web.UI.WebControls.Label system;
      protected System.Web.UI.WebControls.Label ip;
      protected System.Web.UI.WebControls.Label dotnet;			
      protected System.Web.UI.WebControls.Label path;
      protected System.Web.UI.WebControls.Label fso;
      protected System.Web.UI.WebControls.Label mem;
      
      private void Page_Load(object sender, System.EventArgs e) {
         // Expiry 0 and no-cache make the browser fetch the page again, so the figures are current
         // on each visit.
         Response.Expires = 0;
         Response.CacheControl = "no-cache";
         if (!Page.IsPostBack) 
         {
            ip.Text=Request.ServerVariables["LOCAL_ADDR"];

            system.Text=Environment.OSVersion.ToString();
            int ver_build = Environment.Version.Build;
            int ver_major = Environment.Version.Major;
            int ver_minor = Environment.Version.Minor;
            int ver_revision = Environment.Version.Revision;
            // Formatted as major.minor.build.revision.
            dotnet.Text = ".NET CLR  " +ver_major + "." + ver_minor + "." + ver_build + "." +ver_revision;

            // WorkingSet64 is in bytes and both integer divisions truncate, so 5,500,000 bytes
            // shows as 5 MB.
            mem.Text = (System.Diagnostics.Process.GetCurrentProcess().WorkingSet64/1024/1024).ToString() + " MB";
            path.Text=Request.ServerVariables["APPL_PHYSICAL_PATH"];
            checkObjectIsInstalled("Scripting.FileSystemObject",fso);
         }
      }
		
      #region Web 窗体设计器生成的代码
      protected override void OnInit(EventArgs e) {
         //
         // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
         //
         InitializeComponent();
         base.OnInit(e);
      }
		
      void InitializeComponent() {    
         this.Load += new System.EventHandler(this.Page_Load);

      }
      #endregion

      /// <summary>
      /// Server.CreateObject throws when the ProgID cannot be created. Any exception shows the red
      /// cross, and success shows the check mark.
      /// </summary>
      private void checkObjectIsInstalled(string strClassString,Label fsoname)
      {
         string installedMark="<font class=fonts1><b>√</b></font>";	   
         string missingMark="<font color=red><b>×</b></font>";	   
         try
         {
            Server.CreateObject(strClassString);
            fsoname.Text=installedMark;        
         }
         catch
         {
            fsoname.Text=missingMark;        
         }
      }
   }
	
}

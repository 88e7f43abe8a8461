/*
 * On the first load, after a permission check, shows the size and last write time of the template
 * files index.ascx and login.ascx. No click handlers are wired.
 */
namespace Webdisk
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.IO;

	public class admin_template : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Label a1;
		protected System.Web.UI.WebControls.Label b1;
		protected System.Web.UI.WebControls.Label a2;
		protected System.Web.UI.WebControls.Label b2;
		protected System.Web.UI.WebControls.Label tcount;
		protected System.Web.UI.WebControls.DropDownList dir;
		protected System.Web.UI.WebControls.Button Button2;

		void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				 // The flag is checked only on the first load. A null or empty flag passes;
				 // otherwise it must contain "e1".
				 if (Session["adminabcdflag"]!=null)
				{
					if ((Session["adminabcdflag"].ToString()!="") && (Session["adminabcdflag"].ToString().IndexOf("e1")==-1))
					{
                        Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
				// FileInfo.Length throws FileNotFoundException when the file is missing, so both
				// templates must exist.
				FileInfo fil=new FileInfo(Server.MapPath("../template/index.ascx"));
				// Integer division by 1024 truncates. A 1500-byte file shows "1 K", and anything
				// under 1024 bytes shows "0 K".
				a1.Text=Convert.ToString(fil.Length/1024)+" K";
				b1.Text=fil.LastWriteTime.ToString();
				fil=new FileInfo(Server.MapPath("../template/login.ascx"));
				a2.Text=Convert.ToString(fil.Length/1024)+" K";
				b2.Text=fil.LastWriteTime.ToString();
			}
		}

		#region Web Form
		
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

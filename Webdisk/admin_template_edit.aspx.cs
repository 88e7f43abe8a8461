/*
 * Lets an administrator view and overwrite one template file under ../template/, chosen by the
 * path query value. Page_Load checks the e1 right and, on first load, reads the file into the
 * template text area, while Button2 writes that text back. Both steps resolve the file through
 * TemplatePath.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

namespace Webdisk
{
	/// <summary>
	/// admin_template_edit 的摘要说明。
	/// </summary>
	public class admin_template_edit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.HtmlControls.HtmlTextArea adv;
		protected System.Web.UI.HtmlControls.HtmlTextArea template;
		protected System.Web.UI.WebControls.Label tname;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(Session["adminabcdflag"]!=null && Session["adminabcdflag"].ToString()!="")
			{
				// When the session flag is present and non-empty but lacks e1, the page writes the
				// not-authorized text and ends the response; a missing or empty flag skips this
				// check.
				if(Session["adminabcdflag"].ToString().IndexOf("e1")==-1)
				{
					Response.Write(xml.GetStr("admin/notauthorized"));
					Response.End();
				}
			}
			if (!this.IsPostBack)
			{
			
				// Reads with the system default encoding; a request without path throws at
				// Request["path"].ToString().
				StreamReader reader=new StreamReader(TemplatePath(Request["path"].ToString()),System.Text.Encoding.Default);
				template.Value=reader.ReadToEnd();
				reader.Close();
				tname.Text=Request["path"].ToString();
			
			}
		}

		private string TemplatePath(string name)
		{
			string root=Path.GetFullPath(Server.MapPath("../template/"));
			// The trailing separator stops a sibling folder such as template2 from passing the
			// prefix test below.
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root+=Path.DirectorySeparatorChar;
			}
			string full=Path.GetFullPath(Path.Combine(root,name));
			// Example: root C:\site\template\ and name ..\web.config resolve to
			// C:\site\web.config, which fails this test and raises HTTP 400.
			if(!full.StartsWith(root,StringComparison.OrdinalIgnoreCase))
			{
				throw new HttpException(400,"Invalid template path");
			}
			return full;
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
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Button2_Click(object sender, System.EventArgs e)
		{
			// FileMode.Create truncates an existing file; the HTML-decoded text is written in the
			// encoding named by xml.GetCode, which need not match the Default encoding used when
			// reading.
			FileStream fs=new FileStream(TemplatePath(Request["path"].ToString()),FileMode.Create,FileAccess.Write,FileShare.None);
			StreamWriter writer=new StreamWriter(fs,System.Text.Encoding.GetEncoding(xml.GetCode()));
			writer.Write(Server.HtmlDecode(template.Value));
			writer.Close();
			Webdisk.DBUtility.Tools.info(xml.GetStr("admin_config/Successfullysaved"),2,"admin_template.aspx");
		}
	}
}

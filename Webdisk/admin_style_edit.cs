/*
 * Edits one style row and its CSS file. The first load reads the row for Request["id"] into the
 * form, keeps its path in ViewState and loads the file into the style text area. Button1 saves the
 * form fields to the row. Button2 overwrites the file at the path captured on first load, not the
 * one typed in the path box.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.IO;
	using System.Text;
	using Webdisk.DAL;

	public class admin_style_edit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label tname;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.TextBox pic;
		protected System.Web.UI.WebControls.TextBox title;
		protected System.Web.UI.WebControls.TextBox path;
		protected System.Web.UI.WebControls.CheckBox show;
		protected System.Web.UI.WebControls.CheckBox mr;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlTextArea style;
		Other dal_other=new Other();

		void Page_Load(object sender, System.EventArgs e)
		{
			 if (Session["adminabcdflag"]!=null)
			{
				if (Session["adminabcdflag"].ToString()!="")
				{
					// A null or empty flag skips this check; otherwise the flag must contain "e1".
					if (Session["adminabcdflag"].ToString().IndexOf("e1")==-1)
					{
						Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}
			if (!Page.IsPostBack)
			{
				DataRow row=dal_other.GetStyleID(Request["id"].ToString());
				pic.Text=row["pic"].ToString();
				title.Text=row["title"].ToString();
				path.Text=row["path"].ToString();
				if (row["show"].ToString()=="1")
				{
					show.Checked=true;
				}
				if (row["mr"].ToString()=="1")
				{
					mr.Checked=true;
				}
				// ViewState keeps the database path across postbacks so that Button2_Click writes
				// to that same file.
				this.ViewState["path"]=row["path"].ToString();
				// The path is resolved from the parent folder, matching the ../ prefix used when
				// the file is written back.
				StreamReader reader=new StreamReader(Server.MapPath("../"+row["path"].ToString()),System.Text.Encoding.Default);
				style.Value=reader.ReadToEnd();
				reader.Close();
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			string _show="";
			if (show.Checked)
			{
				_show="1";
			}
			string _mr="";
			if (mr.Checked)
			{
				_mr="1";
			}
			// mr is cleared on every row first, so at most the saved row carries it.
			if (_mr=="1")//不选跳过
			{
				dal_other.ExeSql("update style set mr=''");
			}
			int id=0;
			// TryParse leaves id at 0 for a non-numeric id, so the update then targets id=0.
			int.TryParse(Request["id"].ToString(),out id);
			dal_other.ExeSql("update style set pic='"+pic.Text.Replace("'","''")+"',title='"+title.Text.Replace("'","''")+"',path='"+path.Text.Replace("'","''")+"',show='"+_show+"',mr='"+_mr+"' where id="+id.ToString());
			Webdisk.DBUtility.Tools.info(xml.GetStr("admin_style/save"),2,"admin_style.aspx");
		}

		private void Button2_Click(object sender, System.EventArgs e)
		{
			// FileMode.Create truncates an existing file or creates a new one. FileShare.None
			// blocks other access until the writer is closed.
			FileStream fs=new FileStream(Server.MapPath("../"+this.ViewState["path"].ToString()),System.IO.FileMode.Create,System.IO.FileAccess.Write,System.IO.FileShare.None);
            StreamWriter file = new StreamWriter(fs, System.Text.Encoding.GetEncoding(xml.GetCode()));
			// The text area value is HTML-decoded first, so entities in the posted text are
			// written as their characters.
			file.Write(Server.HtmlDecode(style.Value));
			file.Close();
            Webdisk.DBUtility.Tools.info(xml.GetStr("admin_style/save"), 2, "admin_style.aspx");
		}

	
	}

}

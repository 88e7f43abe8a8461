/*
 * Manages the style table of site themes. Each load checks the permission flag and rebinds the
 * grid. The handlers add one style, delete one by id, or rebuild the whole table from the folders
 * under ~/style. Every change calls databind afterwards so the grid matches the table, and writes
 * a log entry through Admin.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.IO;
	using Webdisk.DAL;

	public class admin_style : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.TextBox pic;
		protected System.Web.UI.WebControls.TextBox title;
		protected System.Web.UI.WebControls.TextBox path;
		protected System.Web.UI.WebControls.CheckBox show;
		protected System.Web.UI.WebControls.CheckBox mr;
		protected System.Web.UI.WebControls.Button Button2;
		Other dal_other=new Other();
		Admin dal_admin=new Admin();

		void Page_Load(object sender, System.EventArgs e)
		{
            // A null or empty flag, or one containing "e1", binds the grid; any other flag ends
            // the response. Binding runs on every request, postbacks included, so the grid exists
            // before the click handlers run and is bound again after they change the table.
            if ((Session["adminabcdflag"] == null) || (Session["adminabcdflag"].ToString() == "") || (Session["adminabcdflag"].ToString().IndexOf("e1") != -1))
            {
                this.databind();
            }
            else
            {
                Response.Write(xml.GetStr("admin/notauthorized"));
                Response.End();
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
			this.DataGrid.DeleteCommand += new DataGridCommandEventHandler(this.DataGrid_Delete);
            this.Button1.Click += new System.EventHandler(this._Button1_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void _Button1_Click(object sender, System.EventArgs e)
		{
            // path is taken relative to the site root. When no file exists there, the add is
            // refused and nothing is written.
            if (System.IO.File.Exists(Server.MapPath("~/" + path.Text)) == false)
			{
                Webdisk.DBUtility.Tools.info(xml.GetStr("admin_style/nostyle"), 0, "");
			}
			else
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
				// Only one row may carry mr='1'. Checking mr first clears the flag on every row,
				// and the insert then sets it on the new row.
				if (_mr=="1")//不选跳过
				{
					dal_other.ExeSql("update style set mr=''");
				}
				dal_other.ExeSql("insert into style (pic,title,path,show,mr) values ('"+pic.Text.Replace("'","''")+"','"+title.Text.Replace("'","''")+"','"+path.Text.Replace("'","''")+"','"+_show+"','"+_mr+"')");
				this.databind();
                dal_admin.WriteLog(xml.GetStr("admin_style/styleadmin"), xml.GetStr("admin_style/add") + title.Text);
			}
		}

		private void DataGrid_Delete(object Sender, DataGridCommandEventArgs E)
		{
			// Cells[0] of the clicked grid row holds the style id, which goes into the delete
			// unquoted.
			dal_other.ExeSql("delete from style where id="+E.Item.Cells[0].Text);
			this.databind();
            dal_admin.WriteLog(xml.GetStr("admin_style/styleadmin"), xml.GetStr("admin_style/delstyle") + E.Item.Cells[0].Text);
		}

		/// <summary>
		/// Rewrites the fetched rows for display only; nothing is written back. show and mr become
		/// a check mark when '1' and blank otherwise. A non-empty pic becomes an img tag whose src
		/// points one folder up.
		/// </summary>
		public void databind()
		{
			DataSet datasetbind=dal_other.GetStyleAll();
			for (int i=0;i<datasetbind.Tables[0].Rows.Count;i++)
			{
				if (datasetbind.Tables[0].Rows[i]["show"].ToString()=="1")
				{
					datasetbind.Tables[0].Rows[i]["show"]="√";
				}
				else
				{
					datasetbind.Tables[0].Rows[i]["show"]="";
				}
				if (datasetbind.Tables[0].Rows[i]["mr"].ToString()=="1")
				{
					datasetbind.Tables[0].Rows[i]["mr"]="√";
				}
				else
				{
					datasetbind.Tables[0].Rows[i]["mr"]="";
				}
				if (datasetbind.Tables[0].Rows[i]["pic"].ToString() != "")
				{
					datasetbind.Tables[0].Rows[i]["pic"]="<img src='../"+datasetbind.Tables[0].Rows[i]["pic"].ToString()+"'>";
				}
			}
			DataGrid.DataSource=datasetbind.Tables[0].DefaultView;
			DataGrid.DataBind();
			datasetbind.Dispose();
		}

		private void Button2_Click(object sender, System.EventArgs e)
		{
			User dal_user=new User();
			// Clears the table first, then adds one row per subfolder of ~/style, pointing at that
			// folder's style.gif and style.css.
			dal_user.ExeSql("delete from style");
			DirectoryInfo f=new DirectoryInfo(Server.MapPath("~/style"));
			if (f!=null)
			{
				int i=0;
				foreach (DirectoryInfo d in f.GetDirectories())
				{
					// The first folder returned becomes the default, with a fixed title and both
					// show and mr set to '1'. Later folders use their own name as the title and
					// omit mr from the insert.
					if (i==0)
					{
						dal_user.ExeSql("insert into style (pic,title,path,show,mr) values ('style/"+d.Name.Replace("'","''")+"/style.gif','默认样式','style/"+d.Name.Replace("'","''")+"/style.css','1','1')");
					}
					else
					{
						dal_user.ExeSql("insert into style (pic,title,path,show) values ('style/"+d.Name.Replace("'","''")+"/style.gif','"+d.Name.Replace("'","''")+"','style/"+d.Name.Replace("'","''")+"/style.css','1')");
					}
					i+=1;
				}
				this.databind();
                dal_admin.WriteLog(xml.GetStr("admin_style/styleadmin"), xml.GetStr("admin_style/import"));
			}
		}

	}

}

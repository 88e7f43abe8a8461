/*
 * Lists every user level in a grid and lets an administrator delete one. Page_Load and the delete
 * handler each fetch all levels through the Level data object. They rewrite TwoUrl as a check mark
 * for "1" and an empty string otherwise, then bind the table. The delete handler first removes the
 * clicked level and finally writes an admin log entry.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DAL;
	
	/// <summary>
	///		Summary description for admin_level.
	/// </summary>
	public class admin_level : System.Web.UI.Page
	{
	
		private Webdisk.DAL.Level levelDal= new Webdisk.DAL.Level();
		
		private void Page_Load(object sender, System.EventArgs e)
		{

			// A non-empty session flag without "b5" writes the not-authorized text and
			// Response.End stops the page; an absent or empty flag skips the check.
			if (Session["adminabcdflag"]!=null)
			{
				if (Session["adminabcdflag"].ToString()!="")
				{
					if (Session["adminabcdflag"].ToString().IndexOf("b5")==-1)
					{
						Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}

			DataSet ds;
			ds = levelDal.LevelAll();
			for (int i=0; i< ds.Tables[0].Rows.Count; i ++) 
			{
				if(ds.Tables[0].Rows[i]["TwoUrl"].ToString()=="1")
				{
					ds.Tables[0].Rows[i]["TwoUrl"]="√";
				}
				else
				{
					ds.Tables[0].Rows[i]["TwoUrl"]="";
				}
			}
			
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
		}
		
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_DeleteCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		private void DataGrid_DeleteCommand(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The clicked row's first cell supplies both the key for DeleteLevel and the text for
			// the log entry; the grid is rebound afterwards on the same response.
			levelDal.DeleteLevel(e.Item.Cells[0].Text);
			DataSet ds;
			ds = levelDal.LevelAll();
			for (int i=0; i< ds.Tables[0].Rows.Count; i ++) 
			{
				if(ds.Tables[0].Rows[i]["TwoUrl"].ToString()=="1")
				{
					ds.Tables[0].Rows[i]["TwoUrl"]="√";
				}
				else
				{
					ds.Tables[0].Rows[i]["TwoUrl"]="";
				}
			}
			
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
			Webdisk.DAL.Admin levADmin=new Webdisk.DAL.Admin();
			levADmin.WriteLog(xml.GetStr("admin_level/Userlevel"),xml.GetStr("admin_level/Deletealevel")+e.Item.Cells[0].Text);
		}
		
	}
}

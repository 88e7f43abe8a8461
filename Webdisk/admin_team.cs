/*
 * Lists all teams in a grid and deletes them. Each load checks the flag for "b6", fetches TeamAll,
 * shows teamhide as a check mark and binds the grid. Deleting a team removes its row and clears
 * that team name from the config and reg tables. It then logs the action and rebinds.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using Webdisk.DAL;
	
	public class admin_team : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		Team dal_team=new Team();

		void Page_Load(object sender, System.EventArgs e)
		{
			 if (Session["adminabcdflag"]!=null)
			{
				if (Session["adminabcdflag"].ToString()!="")
				{
					if (Session["adminabcdflag"].ToString().IndexOf("b6")==-1)
					{
                        Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}
			// This runs on every request, postbacks included, so on a delete the grid is bound
			// here before the row is removed.
			DataSet ds=dal_team.TeamAll();
			for (int i=0;i<ds.Tables[0].Rows.Count;i++)
			{
				if (ds.Tables[0].Rows[i]["teamhide"].ToString()=="1")
				{
					ds.Tables[0].Rows[i]["teamhide"]="√";
				}
				else
				{
					ds.Tables[0].Rows[i]["teamhide"]="";
				}
			}
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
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
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void DataGrid_Delete(object Sender, DataGridCommandEventArgs E)
		{
			//删除数据库
			dal_team.ExeSql("delete from team where team='"+E.Item.Cells[0].Text.Replace("'","''")+"'");
			// Config and reg rows that named the deleted team are kept, with their team set to
			// empty.
			dal_team.ExeSql("update config set team='' where team='"+E.Item.Cells[0].Text.Replace("'","''")+"'");
			dal_team.ExeSql("update reg set team='' where team='"+E.Item.Cells[0].Text.Replace("'","''")+"'");
            //写系统日志
			Admin dal_admin=new Admin();
            dal_admin.WriteLog(xml.GetStr("admin_team/GroupManagement"), xml.GetStr("admin_team/Deletegroup") + E.Item.Cells[0].Text);
			Response.Write("<script>alert('"+xml.GetStr("admin_team/safe")+"');</script>");
			// Rebinds because the Page_Load binding still holds the deleted team.
			DataSet ds=dal_team.TeamAll();
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
		}
	}
}

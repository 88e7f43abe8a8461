/*
 * Admin page for FTP upload settings. With no id in the request it edits the default settings in
 * the plugin row; otherwise it edits the ftpconfig of the team named by id. On first load the
 * stored backtick-joined string is split into the ip, port, username and password boxes, and the
 * team list is bound to the grid. On submit the four boxes are joined back with backticks and the
 * matching cache entry is removed, so the next Ftp getter call rereads the database.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.Model;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class admin_plugin_ftpupload : System.Web.UI.Page
	{
		#region "代码生成器自动生成的代码"
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox ip;
		protected System.Web.UI.WebControls.TextBox port;
		protected System.Web.UI.WebControls.TextBox username;
		protected System.Web.UI.WebControls.TextBox password;
		protected System.Web.UI.WebControls.Button Submit1;
		protected System.Web.UI.WebControls.DataGrid DataGrid;

		#endregion

		Ftp ftp = new Ftp();
		Admin kind=new Admin();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 指示浏览器没有保护
			Response.AddHeader("P3P","CP=CAO PSA OUR");
			// Either admin session key is enough; Response.Redirect ends the response, so nothing
			// below runs for other visitors.
			if (Session["adminabcd"]==null && Session["admin"]==null)
				Response.Redirect("index.aspx");
			if(!IsPostBack)
			{
				
				// 针对团队的FTP设置
				if(Request["id"] == null)   // 默认FTP设置
				{
					string str=ftp.GetConfig();
					string[] split = str.Split('`');
					// The length checks let a short value fill only the boxes it has; an empty
					// config splits into one empty field, leaving every box blank.
					if (split.Length>0) ip.Text=split[0]; 
					if (split.Length>1) port.Text=split[1]; 
					if (split.Length>2) username.Text=split[2]; 
					if (split.Length>3) password.Text=split[3]; 					
				}
				else   // 团队FTP设置
				{
					string str=ftp.GetConfigTeam(Request["id"]);
					// An empty string means the team has no row or no saved settings, so the boxes
					// stay blank.
					if(str != "")
					{
						string[] split = str.Split('`');
						// str中字符格式为：203.0.113.6`21`ftpuser`ftppassword
						ip.Text=split[0]; 
						port.Text=split[1]; 
						username.Text=split[2]; 
						password.Text=split[3]; 					
					}
				}
				Webdisk.DAL.Team tm = new Webdisk.DAL.Team() ; 
				DataSet ds =   tm.TeamAll() ;
				DataGrid.DataSource = ds.Tables[0].DefaultView;
				DataGrid.DataBind();
				ds.Dispose();
			}
		}

		protected void Submit1_Click1(object sender, System.EventArgs e)
		{
			
			//团队的驱动器
			if (Request["id"] == null)  // 没有团队ID，则为默认ftp设置
			{
				// Fields are stored in ip`port`username`password order, the order in which this
				// page and ftpupload split them back; single quotes are doubled for the SQL
				// literal.
				ftp.ExeSql("update plugin set config='" + ip.Text.Replace("'","''") + "`" + port.Text.Replace("'","''") + "`" + username.Text.Replace("'","''") + "`" + password.Text.Replace("'","''") + "' where page='admin_plugin_ftpupload.aspx'");
				if (Cache["GetConfigFtpupload"] != null)    //清除缓存预上传插件配置状态数据
					Cache.Remove("GetConfigFtpupload");
			}
			else
			{
				ftp.ExeSql("update team set ftpconfig='" + ip.Text.Replace("'","''") + "`" + port.Text.Replace("'","''") + "`" + username.Text.Replace("'","''") + "`" + password.Text.Replace("'","''") + "' where team='" + Request["id"].Replace("'","''") + "'");
				// The key is built from the same raw id that GetConfigTeam used, so it matches
				// that entry.
				if (Cache["GetConfigTeam"+Request["id"]] != null)    //清除缓存预团队上传插件配置状态数据
					Cache.Remove("GetConfigTeam"+Request["id"]);
			}

			Tools.info("保存成功！",0,"");
		}
	}
}

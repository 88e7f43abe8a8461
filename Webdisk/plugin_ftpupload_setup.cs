/*
 * Installs the FTP upload plugin: it creates the PlugIn table and a team.ftpconfig column, then
 * inserts the plugin row only when none exists for its page, so reloading the page adds no
 * duplicate.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Webdisk
{
	public class plugin_ftpupload_setup : System.Web.UI.Page
	{


		protected void Page_Load(object sender, System.EventArgs e)
		{
			Webdisk.DAL.User update=new Webdisk.DAL.User();
			Ftp ftp1=new Ftp();
			try
			{
				// If the first statement throws, the second is skipped and the error is swallowed.
				update.ExeSql("CREATE TABLE PlugIn (id int IDENTITY (1,1) NOT null,PlugIn varchar(50),Page varchar(50),content text,[config] text)");
				update.ExeSql("alter table team add ftpconfig text");
			}
			catch
			{				
			}
			if (update.GetAllCount("Select count(id) as tcount From PlugIn where page='admin_plugin_ftpupload.aspx'")==0)
				update.ExeSql("insert into PlugIn (PlugIn,[content],page) values ('FTP上传插件','提供FTP上传方式','admin_plugin_ftpupload.aspx')");
			Response.Write("在线上传插件安装成功，请先进入后台做插件配置！");
		}

	}
}

/*
 * Database and cache helpers for the FTP upload plugin. GetConfig and GetConfigLevel read the
 * config column of the plugin row whose page is admin_plugin_ftpupload.aspx, and GetConfigTeam
 * reads one team's ftpconfig. Each getter caches its result in the application cache and stores an
 * empty string when no row matches, so a miss is not queried again until the entry is removed. The
 * admin page removes the GetConfig and per-team entries after saving. strSQL is shared by the
 * query methods and overwritten on each call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class Ftp
	{
		public int ExeSql(string sql)
		{
			return SQLHelperSQL.ExecuteSql(sql);
		}
		protected string strSQL;
		public DataSet GetAllLevel()
		{
			strSQL = "select id from [Level]";
			return SQLHelperSQL.Query(strSQL);
 		}  
		public string GetConfig()
		{
			// A null entry means not loaded yet; an empty string means loaded with no matching
			// row.
			if (HttpContext.Current.Cache["GetConfigFtpupload"]==null)
			{
				strSQL="Select config from plugin Where page='admin_plugin_ftpupload.aspx'";
				DataSet ds=SQLHelperSQL.Query(strSQL);
				if(ds.Tables[0].Rows.Count>0)
				{
					HttpContext.Current.Cache["GetConfigFtpupload"] = ds.Tables[0].Rows[0][0].ToString();
					ds.Dispose();
				}
				else
				{
					HttpContext.Current.Cache["GetConfigFtpupload"] = "";
				}
			}
			return HttpContext.Current.Cache["GetConfigFtpupload"].ToString();			
		}
		public string GetConfigLevel()
		{
			if (HttpContext.Current.Cache["GetConfigftpuploadLevel"]==null)
			{
				strSQL="Select config from plugin Where page='admin_plugin_ftpupload.aspx'";
				DataSet ds=SQLHelperSQL.Query(strSQL);
				if(ds.Tables[0].Rows.Count>0)
				{
					// Only the first backtick field is cached: a config of "h`21`u`p" caches "h".
					string[] split = ds.Tables[0].Rows[0][0].ToString().Split('`');
					HttpContext.Current.Cache["GetConfigftpuploadLevel"] = split[0];
					ds.Dispose();
				}
				else
				{
					HttpContext.Current.Cache["GetConfigftpuploadLevel"] = "";
				}
			}
			return HttpContext.Current.Cache["GetConfigftpuploadLevel"].ToString();			
		}
		public string GetConfigTeam(string id)
		{
			// The key ends with the raw id, so each team gets its own entry; a null id gives the
			// key "GetConfigTeam" and queries an empty team name.
			if (HttpContext.Current.Cache["GetConfigTeam"+id]==null)
			{
				strSQL="Select ftpconfig from team Where team='"+(id ?? "").Replace("'","''")+"'";
				DataSet ds=SQLHelperSQL.Query(strSQL);
				if(ds.Tables[0].Rows.Count>0)
				{
					HttpContext.Current.Cache["GetConfigTeam"+id] = ds.Tables[0].Rows[0][0].ToString();
					ds.Dispose();
				}
				else
				{
					HttpContext.Current.Cache["GetConfigTeam"+id] = "";
				}
			}
			return HttpContext.Current.Cache["GetConfigTeam"+id].ToString();			
		}
		/// <summary>
		/// 获取用户角色中项目的值
		/// </summary>
		/// <param name="user">用户名</param>
		/// <param name="roleitem">项目名</param>
		/// <returns>{0 无权限,1 有权限}</returns>
		public string GetUserRoleItem(string user,string roleitem)
		{
			Webdisk.DAL.User user1=new Webdisk.DAL.User();
			Webdisk.Model.reg m=user1.GetUserInfo(user);		
			/*获取当前用户角色的元素值*/
			for(int t=0;t<Webdisk.DAL.Config.userrole.Tables[0].Rows.Count;t++)
			{
				// roleitem对应的值是其在数据表userrole中的字段名
				if(Webdisk.DAL.Config.userrole.Tables[0].Rows[t]["id"].ToString() == m.role)
					return Webdisk.DAL.Config.userrole.Tables[0].Rows[t][roleitem].ToString() ;
			}	
			// Reached when no role row's id equals the user's role, giving the no-permission
			// value.
			return "0" ;
		}
	}
}

/*
 * Exposes SOAP web methods for remote administration of a disk server: deleting user folders and
 * files, clearing the application cache and temp directory, and pruning team subfolders and path
 * records that no longer match the disk. Each method first calls Admin_Check with an encrypted
 * "name|password" token and does nothing unless it passes, returning 0 where a count is expected.
 * A successful check sets a session flag, so later calls in the same session skip decryption and
 * login.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.IO;

namespace Webdisk
{
	[System.Web.Services.WebService(Namespace="webdisk Service",Description="《星河网络硬盘.Net》 提供分布式服务器通信解决方案。")]
	public class ServiceOut : System.Web.Services.WebService
	{
		#region 组件设计器生成的代码
		
		//Web 服务设计器所必需的
		private System.ComponentModel.IContainer components = null;
                
		public ServiceOut()
		{
		}

		private void InitializeComponent()
		{
		}
		
		//用于清理所使用的资源。
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion

		#region  后台管理
		#region  安全验证
		#region  管理员验证
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public bool Admin_Check(string add)
		{
			 // Once the flag is set, the token is not examined again for the rest of the session.
			 if(Session["admin"]==null)
				{
					add=Webdisk.DBUtility.Tools.Decrypt(add,Webdisk.DBUtility.Tools.Key);
					// The decrypted token must contain "|". It is split at the first one, so
					// "root|a|b" gives admin "root" and pass "a|b".
					string admin=add.Substring(0,add.IndexOf("|"));
					string pass=add.Substring(add.IndexOf("|")+1,(add.Length-(add.IndexOf("|")+1)));
					Webdisk.DAL.Admin sign=new Webdisk.DAL.Admin();
					if(sign.Login(admin,pass))
					{
						Session["admin"]="1";
						return true;
					}
					else
						return false;
				}
				else
					return true;
		}
		#endregion
		#endregion

		#region  用户管理
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public void Admin_DelUser(string str,string add)
		{
			// Deletes the mapped directory recursively. Only IOException is swallowed; other
			// exceptions, such as access errors, reach the caller.
			if(Admin_Check(add))
			{
				try
				{
				 if(Directory.Exists(Webdisk.DAL.Other.GetPath(str)))
				 {
					Directory.Delete(Webdisk.DAL.Other.GetPath(str),true);
				 }
				}
				catch(IOException)
				{

				}
			}
		}
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public void Admin_DelUserDir(string str,string add)
		{
			if(Admin_Check(add))
			{
				try
				{
					if(Directory.Exists(Webdisk.DAL.Other.GetPath(str)))
					{
						Directory.Delete(Webdisk.DAL.Other.GetPath(str),true);
					}
				}
				catch(IOException)
				{
				}
			}
	
		}
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public void Admin_DelUserFile(string str,string add)
		{
			if(Admin_Check(add))
			{
				try
				{
					// File.Delete does not throw for a missing file, so only IO failures such as a
					// locked file reach the empty catch.
					File.Delete(Webdisk.DAL.Other.GetPath(str));
				}
				catch(IOException)
				{	
				}
			}

	
		}

		#endregion
		#region  系统设置
		#region  清除缓存
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public void Admin_UpdateCache(string add)
		{
			if(Admin_Check(add))
			{
				IDictionaryEnumerator entries =HttpContext.Current.Cache.GetEnumerator(); 
				while (entries.MoveNext()) 
				{ 
					String key = entries.Key.ToString(); 
					// Each key is looked up again because an entry may expire between enumeration
					// and lookup.
					if(HttpContext.Current.Cache[key]!=null) 
						HttpContext.Current.Cache.Remove(key); 
				}
			}
		}
		#endregion
		#region  清空临时目录
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public void Admin_ClearTemp(string add)
		{
			if(Admin_Check(add))
			{
				string path=Webdisk.DAL.Config.temppath;
				// A path without ":" is taken as relative to the application root: "temp" maps to
				// "~/temp", while a drive path like "D:\temp" is used as is.
				if(path.IndexOf(":")==-1)
				path=Server.MapPath("~/"+path);
				try
				{
					// Removes the temp directory itself, not just its contents. Any exception is
					// ignored.
					System.IO.Directory.Delete(path,true);
				}
				catch{ }
			}
		}
		#endregion
		#endregion

		#region  文件管理
		#region  文件冗余处理
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public int Admin_ClearDir(int id,string add)
		{
			int n=0;
			if(Admin_Check(add))
			{
				Webdisk.DAL.User user=new Webdisk.DAL.User();
				System.Data.DataRow row=user.GetTeamShow(id);
				// The team root is TeamPath and TeamFolder joined with no separator added.
				if(Directory.Exists(row["TeamPath"].ToString()+row["TeamFolder"].ToString()))
				{
					System.IO.DirectoryInfo source=new DirectoryInfo(row["TeamPath"].ToString()+row["TeamFolder"].ToString());
					System.IO.DirectoryInfo[] dirs=source.GetDirectories();
					for(int i=0;i<dirs.Length;i++)
					{
						System.IO.DirectoryInfo dir=dirs[i];
						// Each subfolder is treated as a user name. Folders for which IsExist1 is
						// false are deleted, and n counts only successful deletions.
						if(!user.IsExist1(dir.Name))
						{
							try
							{
								System.IO.Directory.Delete(dir.FullName,true);
								++n;
							}
							catch
							{ }
						}

					}
				}
				else
				{
					// Ends the HTTP response when the team folder is missing, so the caller
					// receives no count.
					HttpContext.Current.Response.End();
				}
			}
			return n;
		}
		[WebMethod(BufferResponse=true,EnableSession=true)]
		public int Admin_ClearShare(int id, string time1, string time2,string add)
		{
			int num=0;
			if(Admin_Check(add))
			{
				Webdisk.DAL.AllPath path=new Webdisk.DAL.AllPath();
				Webdisk.DAL.User user=new Webdisk.DAL.User();
				System.Data.DataRow team=user.GetTeamShow(id);
				string root =team["TeamPath"].ToString()+team["TeamFolder"].ToString();
				System.Data.DataSet ds=path.GetAllTeamFile(id.ToString(),time1,time2);
				for(int i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					// An empty FileName marks a directory record, checked as
					// root+UserName+postion+DirName. Otherwise FileName is appended and a file is
					// checked.
					if(ds.Tables[0].Rows[i]["FileName"].ToString()=="")
					{
						if(!System.IO.Directory.Exists(root+ds.Tables[0].Rows[i]["UserName"].ToString()+ds.Tables[0].Rows[i]["postion"].ToString()+ds.Tables[0].Rows[i]["DirName"].ToString()))
						{
							// The stale record is removed by its id, and num counts the removed
							// records.
							path.ExeSql("delete from allpath where id="+ds.Tables[0].Rows[i]["id"].ToString());
							num++;
						}
					}
					else
					{
						if(!System.IO.File.Exists(root+ds.Tables[0].Rows[i]["UserName"].ToString()+ds.Tables[0].Rows[i]["postion"].ToString()+ds.Tables[0].Rows[i]["DirName"].ToString()+ds.Tables[0].Rows[i]["FileName"].ToString()))
						{
							path.ExeSql("delete from allpath where id="+ds.Tables[0].Rows[i]["id"].ToString());
							num++;
						}
					}
				}
				ds.Dispose();
		
			}
			return num;
		}
		#endregion
		#endregion
		#endregion
	}
}

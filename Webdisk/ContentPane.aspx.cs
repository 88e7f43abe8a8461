/*
 * Serves one web disk folder listing per request, and on a first GET can instead stream a file
 * download. The download branch checks the referrer against allow and deny lists, level flags, the
 * team host, expiry and a daily quota, then logs the download and sends the file. Every request
 * turns the "cmd" or "Path" value into a storage path (path) and a display path (path1), then
 * checks read rights and any share password. It then builds the breadcrumb and runs the newFolder
 * or Rename command. Fields such as path, path1, limit1, limit2 and __dt are set here before
 * showFiles, searchDir, BindGrid and createDir are called.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using Webdisk.DBUtility;
using Webdisk.DAL;
using Webdisk.Model;
using Level = Webdisk.DAL.Level;

namespace Webdisk
{
	/// <summary>
	/// ContentPane 的摘要说明。
	/// </summary>
	public partial class ContentPane : System.Web.UI.Page
	{
		/// <summary>
		/// The first block runs only on the first GET, while path resolution, permission checks and
		/// commands run on postbacks too. Server.Transfer and Response.Redirect end the request, so
		/// each check that calls them acts as an early exit.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				//默认排版
				if (Request.Cookies["Columns"]==null || Request.Cookies["showtype3"]==null)
				{
					// When either cookie is missing, both defaults are written and copied into
					// Request.Cookies so the reads below find them on this same request; otherwise
					// Request.Cookies["showtype3"] would be null on a first visit.
					Response.Cookies["showtype3"].Value="0";
					Response.Cookies["Columns"].Value="4";
					Request.Cookies.Set(Response.Cookies["showtype3"]);
					Request.Cookies.Set(Response.Cookies["Columns"]);
				}
				// "0" shows the DataGrid; any other value shows the DataList with its column count
				// from the Columns cookie, e.g. showtype3=1 and Columns=4 give a four-column list
				// with sort3 set to "4".
				if (Request.Cookies["showtype3"].Value=="0")
				{
					sltxt.Text=xml.GetStr("ContentPane/smallpic");
					DataGrid.Visible=true;
					DataList.Visible=false;
					Panel1.Visible=false;
				}
				else
				{
					sltxt.Text=xml.GetStr("ContentPane/List");
					DataGrid.Visible=false;
					DataList.Visible=true;
					Panel1.Visible=true;
					DataList.RepeatColumns=int.Parse(Request.Cookies["Columns"].Value);
					sort3.SelectedValue=Request.Cookies["Columns"].Value;
				}
				//管理员以指定用户身份进入
				if (Request.QueryString["admin"]!=null && Session["adminabcd"]!=null && Session["admindcba"]!=null && Request.QueryString["username"]!=null)
				{
					Webdisk.DAL.Admin admin=new Webdisk.DAL.Admin();
					if (admin.Login(Session["adminabcd"].ToString(),Session["admindcba"].ToString()))
					{
						Webdisk.Model.reg userInfo=user.GetUserInfo(Tools.SqlFilter(Request.QueryString["username"].ToString()));
						Session["username"]=userInfo.Name;
					}
				}
				del.Attributes.Add("onClick","javascript:return confirm('"+xml.GetStr("ContentPane/delete")+"')");
				// An empty or "0" usezip setting hides the zip and unzip cells.
				if (Webdisk.DAL.Config.usezip=="" || Webdisk.DAL.Config.usezip=="0")
				{
					tdzip.Attributes.Add("style", "display:none");
					tdzip1.Attributes.Add("style", "display:none");
					tdunzip.Attributes.Add("style", "display:none");
					tdunzip1.Attributes.Add("style", "display:none");
				}
				//下载文件
				if (Request["down"]!=null && Request["down"].ToString()=="ok" && Request["filePath"]!=null && Request["filename"]!=null)
				{
					// The owner is the text before the first slash, e.g. "alice/docs/a.txt" gives
					// fileUser "alice". IndexOf looks only up to the next-to-last character, so a
					// path with no slash there yields -1 and Substring throws.
					string filePath=Tools.SqlFilter(Request["filePath"].ToString());
					filePath=filePath.Replace("..","");
					string fileUser=filePath;
					int slashIndex=fileUser.IndexOf("/",0,fileUser.Length-1);
					fileUser=fileUser.Substring(0,slashIndex);
					DataRow userRow=user.GetUserShow(fileUser);
					//来源网址检查
					if (userRow["allowurl"]!=null && userRow["allowurl"].ToString()!="" && Request.UrlReferrer!=null && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
					{
						bool isAllow=false;
						string[] allowUrls=userRow["allowurl"].ToString().Split(",".ToCharArray());
						for (int k=0;k<allowUrls.Length;k++)
						{
							if (Request.UrlReferrer.ToString().IndexOf(allowUrls[k])!=-1)
							{
								isAllow=true;
								break;
							}
						}
						if (!isAllow)
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"));
						}
					}
					else if (user.GetUserLevelItem(fileUser,"outlink")=="0" && Session["adminabcd"]==null)
					{
						bool isFrom=false;
						if (Request.UrlReferrer!=null && user.GetUserLevelItem(fileUser,"fromurl1")!="" && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
						{
							string[] fromUrls=user.GetUserLevelItem(fileUser,"fromurl1").Split(",".ToCharArray());
							for (int p=0;p<fromUrls.Length;p++)
							{
								if (Request.UrlReferrer.ToString().IndexOf(fromUrls[p])!=-1)
								{
									isFrom=true;
									break;
								}
							}
							if (!isFrom)
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"));
							}
						}
						// Without a fromurl1 match, the referrer must be this site. If a
						// LoginOther cache entry exists for the decrypted GUID, that login row's
						// limit6 must be "1".
						if (!isFrom)
						{
							if (Request.UrlReferrer==null || Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"));
								Response.End();
							}
							string guid=Tools.Decrypt(Request.QueryString["GUID"].ToString(),Tools.Key);
							if (Cache["LoginOther"+guid]!=null)
							{
								Webdisk.DAL.Login login=new Webdisk.DAL.Login();
								DataRow loginRow=login.GetShow2(guid);
								if (loginRow["limit6"].ToString()!="1")
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notauth"));
									Response.End();
								}
							}
						}
					}
					else
					{
						//禁止的来源网址
						if (Request.UrlReferrer!=null && user.GetUserLevelItem(fileUser,"fromurl2")!="" && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
						{
							string[] denyUrls=user.GetUserLevelItem(fileUser,"fromurl2").Split(",".ToCharArray());
							for (int w=0;w<denyUrls.Length;w++)
							{
								if (Request.UrlReferrer.ToString().IndexOf(denyUrls[w])!=-1)
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"));
								}
							}
						}
					}
					// The owner's level rate is used only for large files further down; a zero
					// rate becomes 102400.
					int rate=Convert.ToInt32(user.GetUserLevelItem(fileUser,"rate"));
					if (rate==0)
					{
						rate=102400;
					}
					// Without a session user, the owner's "tools" level item must be "1";
					// otherwise a message is written and the response ends.
					if (user.GetUserLevelItem(fileUser,"tools")!="1" && Session["username"]==null)
					{
						Response.Write(xml.GetStr("ContentPane/notools"));
						Response.End();
					}
					// The order matters. down2 sends the file with no further checks. A different
					// team host gets a redirect with the same parameters. A missing file has its
					// AllPath row deleted, matched on UserName+Postion+FileName joined together.
					// Only then do the full checks run.
					if (Request["down2"]!=null && Tools.SqlFilter(Request["down2"])!="")
					{
						if (System.IO.File.Exists(Other.GetPath(filePath)))
						{
							IOTools.DownFile(Other.GetPath(filePath));
						}
					}
					else if (user.GetUserTeamURL(fileUser)!="" && user.GetUserTeamURL(fileUser)!=Request.Url.Authority)
					{
						Response.Redirect("http://"+user.GetUserTeamURL(fileUser)+"/ContentPane.aspx?down=ok&filename="+Tools.SqlFilter(Request["filename"].ToString())+"&filepath="+Tools.SqlFilter(Request["filepath"].ToString())+"&GUID="+Request["GUID"].ToString());
					}
					else if (!System.IO.File.Exists(Other.GetPath(filePath)))
					{
						user.ExeSql("delete from AllPath where UserName+Postion+FileName='"+Tools.SqlFilter(Request["filepath"].ToString())+"'");
						Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notexistfile"));
					}
					else
					{
						// Blocks physical paths under the application's bin folder or web.config.
						if (Other.GetPath(filePath).StartsWith(Server.MapPath("bin")) || Other.GetPath(filePath).StartsWith(Server.MapPath("web.config")))
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/nodown"));
							Response.End();
						}
						// The decrypted GUID's text before "|" is the downloader name, e.g.
						// "bob|x" gives "bob". A non-empty name needs the owner's limit6 to be
						// "1".
						string downUser=Tools.Decrypt(Request.QueryString["GUID"].ToString(),Tools.Key);
						if (downUser.IndexOf("|")!=-1)
						{
							downUser=downUser.Substring(0,downUser.IndexOf("|"));
						}
						if (downUser!="" && user.GetUserLevelItem(fileUser,"limit6")!="1")
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notauthorized1"));
							Response.End();
						}
						// With "see" present, the file is sent without the expiry, quota and
						// logging steps.
						if (Request.QueryString["see"]!=null)
						{
							IOTools.DownFile(Other.GetPath(filePath));
						}
						else
						{
							//空间是否过期
							if (Convert.ToDateTime(userRow["enddate"].ToString())<DateTime.Now)
							{
								DateTime endDate=Convert.ToDateTime(userRow["enddate"].ToString());
								if (endDate.ToString("yyyy-MM-dd")!="1900-01-01" && endDate.ToString("yyyy-MM-dd")!="0001-01-01")
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("myspace/expired"));
									Response.End();
								}
							}
							// Trim drops leading or trailing spaces from the mapped path before
							// the size is read for the quota and the log.
							FileInfo fileInfo=new FileInfo(Other.GetPath(filePath).Trim());
							//每日下载量限制
							if (user.GetUserLevelItem(fileUser,"maxdown")!="0" && Session["adminabcd"]==null)
							{
								if (Cache["MaxCountDate"+fileUser]==null)
								{
									Cache["MaxCountDate"+fileUser]=userRow["maxcountdate"];
								}
								if (Cache["MaxCount"+fileUser]==null)
								{
									Cache["MaxCount"+fileUser]=userRow["maxcount"];
								}
								if (Cache["MaxCountDate"+fileUser]!=null && Cache["MaxCountDate"+fileUser].ToString()!="" && Convert.ToDateTime(Cache["MaxCountDate"+fileUser].ToString()).ToString("yyyy-MM-dd")==DateTime.Now.ToString("yyyy-MM-dd"))
								{
									// The integer division counts a 1023-byte file as 0 KB.
									if (int.Parse(Cache["MaxCount"+fileUser].ToString())+fileInfo.Length/1024L>int.Parse(user.GetUserLevelItem(fileUser,"maxdown"))*1024)
									{
										Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/Download"));
										return;
									}
									user.ExeSql("update reg set maxcount=maxcount+"+(fileInfo.Length/1024L)+" where uusername='"+fileUser+"'");
									Cache["MaxCount"+fileUser]=int.Parse(Cache["MaxCount"+fileUser].ToString())+fileInfo.Length/1024L;
								}
								else
								{
									user.ExeSql("update reg set maxcountdate='"+DateTime.Now.ToString()+"',maxcount="+Convert.ToString(fileInfo.Length/1024L)+" where uusername='"+fileUser+"'");
									Cache["MaxCountDate"+fileUser]=DateTime.Now.ToString();
									Cache["MaxCount"+fileUser]=fileInfo.Length/1024L;
								}
							}
							// Logs the download with its referrer; a null referrer becomes ""
							// through the concatenation. The next line adds one to the file's
							// DownCount.
							user.ExeSql("insert into DownShow (UserName,FileURL,DownTime,DownUser,DownSize,FromUrl) values ('"+fileUser+"','"+Tools.SqlFilter(Request["filepath"].ToString())+"','"+DateTime.Now+"','"+Tools.SqlFilter(downUser)+"',"+fileInfo.Length+",'"+(Request.UrlReferrer+"").Replace("'","''")+"')");
							user.ExeSql("update AllPath set DownCount=DownCount+1 where UserName+Postion+FileName='"+Tools.SqlFilter(Request["filepath"].ToString())+"'");
							// Files over 5,242,880 bytes (5 MiB) go through ResponseFile with the
							// filename and rate; smaller ones go through DownFile.
							if (fileInfo.Length>5242880L)
							{
								IOTools.ResponseFile(Page.Request,Page.Response,Request["filename"].ToString(),Other.GetPath(filePath),(long)rate);
							}
							else
							{
								IOTools.DownFile(Other.GetPath(filePath));
							}
						}
					}
				}
			}

			// "add" decrypts to "username|password", split at the first "|", e.g. "alice|pw" gives
			// the cookies alice and pw. They are written before Level.GetLoginInfo runs; the
			// redirect to another team host below builds "add" from these same cookies.
			if (Request["add"]!=null && Request["add"].ToString()!="")
			{
				string add=Tools.Decrypt(Request["add"].ToString(),Tools.Key);
				string username=add.Substring(0,add.IndexOf("|"));
				string password=add.Substring(add.IndexOf("|")+1,add.Length-(add.IndexOf("|")+1));
				Response.Cookies["username"].Value=username;
				Response.Cookies["password"].Value=password;
			}
			Level.GetLoginInfo();
			if (Session["username"]==null || Session["username"].ToString()=="")
			{
				// No session user after GetLoginInfo sends the browser to index.aspx.
				Response.Redirect("index.aspx");
				Response.End();
			}
			// ViewState["my"] holds the logged-in name for the rest of the request.
			this.ViewState["my"]=Session["username"].ToString();

			char[] separator="|".ToCharArray();
			// The folder comes from element 2 of the "|"-separated cmd, else from Path. A leading
			// "/" is relative to the user's own root: alice with "/docs" gives path "alice/docs".
			// No leading slash means the value already starts with another user's name, e.g.
			// "bob/pub", and the share and code cells are hidden. path1 keeps the display form.
			if (Request["cmd"]!=null && Request["cmd"].ToString()!="")
			{
				data=Request["cmd"].ToString().Split(separator);
				if (data[2]=="/")
				{
					path=this.ViewState["my"].ToString();
					path1="/";
				}
				else
				{
					if (data[2].StartsWith("/"))
					{
						path=this.ViewState["my"].ToString()+Tools.SqlFilter(data[2]);
					}
					else
					{
						path=Tools.SqlFilter(data[2]);
						tdshare.Attributes.Add("style","display:none");
						tdshare1.Attributes.Add("style","display:none");
						tdcode.Attributes.Add("style","display:none");
						tdcode1.Attributes.Add("style","display:none");
					}
					path1=Tools.SqlFilter(data[2]);
				}
			}
			else if (Request["Path"]==null || Tools.SqlFilter(Request["Path"].ToString())=="" || Tools.SqlFilter(Request["Path"])=="/")
			{
				path=this.ViewState["my"].ToString();
				path1="/";
			}
			else
			{
				if (Request["Path"].StartsWith("/"))
				{
					path=this.ViewState["my"].ToString()+Tools.SqlFilter(Request["Path"].ToString());
				}
				else
				{
					path=Tools.SqlFilter(Request["Path"].ToString());
					tdshare.Attributes.Add("style","display:none");
					tdshare1.Attributes.Add("style","display:none");
					tdcode.Attributes.Add("style","display:none");
					tdcode1.Attributes.Add("style","display:none");
				}
				path1=Tools.SqlFilter(Request["Path"].ToString());
			}
			// Normalises both paths: ".." is removed, a trailing slash is added and "//" is
			// collapsed, e.g. "alice/docs" becomes "alice/docs/".
			path=path.Replace("..","");
			path1=path1.Replace("..","");
			if (!path.EndsWith("/"))
			{
				path+="/";
			}
			path=path.Replace("//","/");
			if (!path1.EndsWith("/"))
			{
				path1+="/";
			}
			path1=path1.Replace("//","/");
			// A display path that starts with the user's own name is made relative, e.g.
			// "alice/docs/" becomes "/docs/".
			if (path1.StartsWith(this.ViewState["my"].ToString()+"/"))
			{
				path1=path1.Remove(0,this.ViewState["my"].ToString().Length);
			}

			if (path1.StartsWith("/"))
			{
				//当前用户自己的目录
				this.ViewState["username"]=this.ViewState["my"].ToString();
				this.ViewState["path1"]=path1;
			}
			else
			{
				//其他用户的目录，路径以用户名开头
				limit1=path1.Substring(path1.IndexOf("/",0));
				limit2=path1.Substring(0,path1.IndexOf("/",0));
				this.ViewState["limit1"]=limit1;
				this.ViewState["limit2"]=limit2;
				// A folder owned by a user on another team host is opened there, carrying the path
				// and the encrypted cookie credentials in "add".
				if (user.GetUserTeamURL(limit2)!="" && user.GetUserTeamURL(limit2)!=Request.Url.Authority)
				{
					Response.Redirect("http://"+user.GetUserTeamURL(limit2)+"/ContentPane.aspx?Path="+Server.UrlEncode(path1)+"&add="+Tools.Encrypt(Request.Cookies["username"].Value+"|"+Request.Cookies["password"].Value,Tools.Key));
				}
				this.ViewState["username"]=limit2;
				this.ViewState["path1"]=limit1;
				// Another user's folder needs read-all on it or an explicit read right for the
				// current user.
				if (!allpath.GetIsReadAll(limit1,limit2) && !allpath.GetRead(this.ViewState["my"].ToString(),limit1,limit2) && this.ViewState["username"].ToString()!=this.ViewState["my"].ToString())
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notauthorized2"));
					Response.End();
				}
			}
			if (allpath.GetIsReadAll(limit1,limit2))
			{
				if (this.ViewState["my"]==null || this.ViewState["my"].ToString()=="")
				{
					Server.Transfer("index.aspx");
				}
			}
			if (this.ViewState["my"].ToString()=="" && path=="/")
			{
				Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notauthorized2"));
			}
			//判断当前路径是否存在
			if (Directory.Exists(Other.GetPath(path)) == false)
			{
				Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notexistdir"));
				Response.End();
			}
			//共享目录的访问密码
			if (path1!="/" && !path1.StartsWith("/"))
			{
				Webdisk.Model.Allpath openshare=allpath.GetPathSharePass(this.ViewState["username"].ToString(),this.ViewState["path1"].ToString());
				if (openshare!=null && openshare.Share!="" && openshare.Share!="0" && openshare.OpenPass!="")
				{
					if (Request.QueryString["pass"]!=null)
					{
						Session[path1]=Tools.SqlFilter(Request.QueryString["pass"].ToString());
					}
					if (Session[path1]==null || Session[path1].ToString()!=openshare.OpenPass)
					{
						Response.Write("<script>var arr = showModalDialog('openpass.aspx?path="+path1+"&dir="+path1+"', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='ContentPane.aspx?Path="+path1+"&pass='+arr;else history.go(-1);</script>");
						Server.Transfer("message_info2.aspx?info="+xml.GetStr("ContentPane/unable"));
						Response.End();
					}
				}
			}

			//面包屑
			string rest=path1;
			string linkHead="";
			string linkPath="";
			if (path1.StartsWith("/"))
			{
				Postion="<a href='ContentPane.aspx?Path=/'>"+this.ViewState["my"].ToString()+"</a>";
				if (path1!="/")
				{
					rest=path1.Remove(0,1);
				}
			}
			else
			{
				Postion=path1.Substring(0,path1.IndexOf("/",0));
				rest=path1.Remove(0,Postion.Length+1);
				linkHead=Postion;
			}
			while (rest.IndexOf("/")!=-1 && rest!="/")
			{
				string folder=rest.Substring(0,rest.IndexOf("/",0,rest.Length));
				Postion=Postion+" -> <a href='ContentPane.aspx?Path="+linkHead+"/"+linkPath+folder+"/'>"+folder+"</a>";
				linkPath=linkPath+folder+"/";
				rest=rest.Remove(0,folder.Length+1);
			}

			// Table for the listing; size is Int64 and every other column is a string.
			__dt=new DataTable("MyDataTable");
			__dc = new DataColumn();
			__dc.ColumnName="checked";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName = "pic";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="name";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="size";
			__dc.DataType=System.Type.GetType("System.Int64");
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="update";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="rename";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="note";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="link";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="newname";
			__dt.Columns.Add(__dc);
			__dc = new DataColumn();
			__dc.ColumnName="copyurl";
			__dt.Columns.Add(__dc);
			// With no copy URL rows, grid column 8 is hidden.
			__ds=tools.GetCopyUrlAll();
			if (__ds.Tables[0].Rows.Count==0)
			{
				DataGrid.Columns[8].Visible=false;
			}

			if (Request["cmd"]!=null && Request["cmd"].ToString()!="")
			{
				data=Request["cmd"].ToString().Split(separator);
				// data[0] names the command; data[1] is the item's name.
				switch (data[0])
				{
					case "newFolder":
						// In another user's folder, a new folder needs the add right and is
						// refused for an empty user on a read-all folder. The owner must also be
						// on the same team host.
						if (!path1.StartsWith("/"))
						{
							if (allpath.GetIsReadAll(this.ViewState["limit1"].ToString(),this.ViewState["limit2"].ToString()) && this.ViewState["my"].ToString()=="")
							{
								Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized3"));
								Response.End();
							}
							else if (!allpath.GetAdd(this.ViewState["my"].ToString(),limit1,limit2) && this.ViewState["username"].ToString()!=this.ViewState["my"].ToString())
							{
								Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized3"));
								Response.End();
							}
							if (user.GetUserTeamURL(this.ViewState["username"].ToString())!=user.GetUserTeamURL(this.ViewState["my"].ToString()))
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/cannotcreate"));
							}
						}
						// The user's own level must have limit1 "1". When a LoginOther cache entry
						// exists, that login row's limit1 must also be "1"; its password comes
						// from the decrypted cookie.
						if (user.GetUserLevelItem(this.ViewState["my"].ToString(),"limit1")!="1")
						{
							Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized3"));
							Response.End();
						}
						if (Cache["LoginOther"+this.ViewState["my"].ToString()]!=null)
						{
							Webdisk.DAL.Login login=new Webdisk.DAL.Login();
							DataRow chrow=login.GetShow(this.ViewState["my"].ToString(),Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key));
							if (chrow["limit1"].ToString()!="1")
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notauthorized4"));
								Response.End();
							}
						}
						createDir(Tools.SqlFilter(data[1]));
						break;
					// Rename uses data[3] "File" or "Folder", data[4] the old path and data[5] the
					// new name of at most 100 characters. Another user's folder needs the edit
					// right; a LoginOther row needs limit2 "1".
					case "Rename":
						if (!path1.StartsWith("/"))
						{
							if (allpath.GetIsReadAll(this.ViewState["limit1"].ToString(),this.ViewState["limit2"].ToString()) && this.ViewState["my"].ToString()=="")
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notauthorized7"));
								Response.End();
							}
							else if (!allpath.GetEdit(this.ViewState["my"].ToString(),limit1,limit2) && this.ViewState["username"].ToString()!=this.ViewState["my"].ToString())
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/notauthorized7"));
								Response.End();
							}
						}
						if (Cache["LoginOther"+Session["username"].ToString()]!=null)
						{
							Webdisk.DAL.Login login=new Webdisk.DAL.Login();
							DataRow chrow=login.GetShow(Session["username"].ToString(),Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key));
							if (chrow["limit2"].ToString()!="1")
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notauth"));
								Response.End();
							}
						}
						if (data[5].Length>100)
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/Namecannotexceed100characters"));
							return;
						}
						if (data[3]!=null && data[4]!=null && data[5]!=null)
						{
							string oldPath;
							// A leading "/" makes the old path relative to the folder owner's
							// root.
							if (Tools.SqlFilter(data[4]).StartsWith("/"))
							{
								oldPath=this.ViewState["username"].ToString()+Tools.SqlFilter(data[4]);
							}
							else
							{
								oldPath=Tools.SqlFilter(data[4]);
							}
							if (Tools.SqlFilter(data[3])=="File")
							{
								// The new name must pass FilterStrFile unchanged.
								if (Tools.FilterStrFile(data[5])!=data[5])
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/illegalcharacterfile"));
									return;
								}
								string oldName=Tools.SqlFilter(data[1]);
								string extension="";
								// The old extension is kept in AllPath: renaming "a.txt" to
								// "report" stores "report.txt".
								if (oldName.LastIndexOf(".")!=-1)
								{
									extension=oldName.Substring(oldName.LastIndexOf("."),oldName.Length-oldName.LastIndexOf("."));
								}
								user.ExeSql("update AllPath set FileName='"+Tools.SqlFilter(data[5]).Trim()+extension+"' where username='"+this.ViewState["username"].ToString()+"' and Postion='"+this.ViewState["path1"].ToString()+"' and FileName='"+oldName+"'");
								IOTools.renameFile(Other.GetPath(oldPath),Other.GetPath(path),Tools.SqlFilter(data[5]).Trim(),path1);
							}
							else if (Tools.SqlFilter(data[3])=="Folder")
							{
								if (Tools.FilterStrDir(data[5])!=data[5])
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/illegalcharacterdir"));
									return;
								}
								// The folder's DirName row is updated first, then RenameDir runs
								// and the folder is renamed on disk. With path1 "/docs/", "img"
								// renamed to "pics" calls RenameDir("/docs/pics", 11, owner,
								// "/docs/img"), since 3+6+2 is 11.
								user.ExeSql("update AllPath set DirName='"+Tools.SqlFilter(data[5]).Trim()+"' where username='"+this.ViewState["username"].ToString()+"' and Postion='"+this.ViewState["path1"].ToString()+"' and DirName='"+Tools.SqlFilter(data[1])+"'");
								Webdisk.DAL.AllPath allPath=new Webdisk.DAL.AllPath();
								allPath.RenameDir(path1+Tools.SqlFilter(data[5]).Trim(),(Tools.SqlFilter(data[1])+path1).Length+2,this.ViewState["username"].ToString(),path1+Tools.SqlFilter(data[1]));
								IOTools.renameFolder(Other.GetPath(oldPath),Other.GetPath(path),Tools.SqlFilter(data[5]).Trim(),path1);
							}
						}
						break;
				}
			}
			// Without a search form, the current folder is listed; a search on first load runs
			// searchDir on Hidpath instead.
			if (Request.Form["toFind"]==null)
			{
				currentPathTxt.Text=path1;
				showFiles();
			}

			if (!Page.IsPostBack)
			{
				if (Request.Form["toFind"]!=null)
				{
					searchDir(Request.Form["Hidpath"].ToString());
				}
				// The Adv4 ad text is cleared when noshow3 is "1" and the user's money is above
				// zero.
				adv4=Webdisk.DAL.Config.Adv4;
				if (Webdisk.DAL.Config.noshow3=="1" && int.Parse(user.GetUserLevelItem(Session["username"].ToString(),"money"))>0)
				{
					adv4="";
				}
				ViewState["Sort"]="";
				// A non-zero GetCount("4") plays a sound; otherwise IMG2 is hidden.
				if (user.GetCount("4",this.ViewState["my"].ToString())!=0)
				{
					Response.Write("<bgsound src='pics/newemail.wma'>");
				}
				else
				{
					IMG2.Visible=false;
				}
				// Search results are unpaged; folder listings use the configured linecount as page
				// size.
				if (Request.Form["toFind"]!=null)
				{
					DataGrid.AllowPaging=false;
				}
				else
				{
					DataGrid.AllowPaging=true;
					DataGrid.PageSize=int.Parse(Webdisk.DAL.Config.linecount);
				}
				BindGrid();
				// After binding, the cache entries "m_"+path and its "tu" and "info" variants are
				// removed.
				if (Cache["m_"+path]!=null)
				{
					Cache.Remove("m_"+path);
				}
				if (Cache["m_"+path+"tu"]!=null)
				{
					Cache.Remove("m_"+path+"tu");
				}
				if (Cache["m_"+path+"info"]!=null)
				{
					Cache.Remove("m_"+path+"info");
				}
			}
		}
	}
}

/*
 * Serves a file-sharing web page that lists one user's shared folders and files, and also acts as
 * the download endpoint for those files. Page_Load works out the owner and folder from the query
 * string, form or cookie. It then either streams a requested file, after referrer, share,
 * password, expiry and daily-quota checks, or builds the listing. The listing is made by
 * BuildDataTable and the two AddNewRow overloads, called from showFiles or from the search branch.
 * The resulting DataTable is kept in the application Cache under "m_"+path, where every visitor
 * shares it, and BindGrid binds a per-request sorted view of it. The "showtype3" cookie picks grid
 * mode ("0") or thumbnail mode, and nearly every method branches on it, so the cookie must exist
 * before any of them runs.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Web;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Drawing;
using Webdisk.DBUtility;
using Webdisk.DAL;
using Scripting;
using Webdisk.Model;

namespace Webdisk
{
	/// <summary>
	/// Page class whose protected fields are the markup controls; plain fields carry the
	/// per-request listing state between Page_Load, showFiles, AddNewRow and BindGrid.
	/// </summary>
	public class mypane : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.ImageButton GoButton;
		protected System.Web.UI.WebControls.TextBox currentPathTxt;
		protected System.Web.UI.WebControls.PlaceHolder imagesHolder;
		protected System.Web.UI.WebControls.Label MessageLbl;
		protected System.Web.UI.WebControls.ImageButton Imagebutton2;
		protected System.Web.UI.WebControls.Label lblsize;
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected System.Web.UI.WebControls.CheckBox CheckBox2;
		protected System.Web.UI.WebControls.Label info;
		/// <summary>
		/// Full folder path including the owner, always ending in "/", e.g. "alice/docs/"; used as
		/// the Cache key suffix and for filesystem paths.
		/// </summary>
		protected string path;
		/// <summary>
		/// Folder path with the owner removed, e.g. "/docs/" for "alice/docs/"; it stays
		/// owner-prefixed when the requested path belongs to someone else, and the breadcrumb and
		/// password checks depend on that difference.
		/// </summary>
		protected string path1;
		protected System.Web.UI.HtmlControls.HtmlImage IMG1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden cmd;
		/// <summary>
		/// Holds the most recent DataSet returned by the data layer, either the folder listing or
		/// the search results.
		/// </summary>
		DataSet dsFiles=null; 
		protected System.Web.UI.HtmlControls.HtmlInputHidden pathurl;
		protected System.Web.UI.HtmlControls.HtmlInputHidden temp;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected System.Web.UI.WebControls.Label labpostion;
		public string adv4;
		/// <summary>
		/// Breadcrumb HTML built in Page_Load: a link to the owner's root followed by " -&gt; "
		/// links for each nested folder.
		/// </summary>
		public	string Postion;
		
		protected System.Web.UI.WebControls.DataGrid DataGrid;

		/// <summary>
		/// Per-request listing table; recreated by BuildDataTable, filled by AddNewRow, and also
		/// stored in Cache, so later requests may bind this very object.
		/// </summary>
		private DataTable dtPath=null; 
		private DataColumn dcPath=null;
		protected System.Web.UI.WebControls.Label lblPageCount;
		protected System.Web.UI.WebControls.Label lblCurrentIndex;

		protected System.Web.UI.WebControls.ImageButton ImageButton3;
		protected System.Web.UI.WebControls.ImageButton ImageButton1;
		protected System.Web.UI.WebControls.ImageButton ImageButton5;
		protected System.Web.UI.WebControls.ImageButton ImageButton4;
		protected System.Web.UI.WebControls.LinkButton Up_btn;
		protected System.Web.UI.WebControls.LinkButton GoRoot;
		protected System.Web.UI.WebControls.LinkButton Refresh;
		protected System.Web.UI.WebControls.LinkButton Search;
		protected System.Web.UI.WebControls.LinkButton imglist;
		protected System.Web.UI.WebControls.DropDownList sort1;
		protected System.Web.UI.WebControls.DropDownList sort2;
		protected System.Web.UI.WebControls.DropDownList sort3;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.DataList DataList;
		protected System.Web.UI.WebControls.Panel Panel3;

		/// <summary>
		/// Scratch row shared by both AddNewRow overloads; each call assigns a new row before
		/// filling it.
		/// </summary>
		private DataRow drPath=null;
		protected int numResults=0;
		protected int alternate=0;
		protected string limit1="";
		protected string limit2="";
			Webdisk.DAL.AllPath  allPath=new Webdisk.DAL.AllPath();
			Webdisk.DAL.User user=new Webdisk.DAL.User();
			Webdisk.DAL.Level level=new Webdisk.DAL.Level();
		   Webdisk.DAL.FileOpr fileOpr = new Webdisk.DAL.FileOpr();
	    /// <summary>
	    /// Folder and file counters reset by showFiles; they drive the thumbnail-mode page window
	    /// and the summary text in info.
	    /// </summary>
	    protected int filecount=0;
		protected int pathcount=0;
		/// <summary>
		/// Advertisement markup copied from Config.Adv6, cleared in Page_Load when noshow5 is "1"
		/// and the owner's "money" level item is above zero.
		/// </summary>
		protected string adv6;

		protected override void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			// Ties view state to the session, so view state posted from a different session fails
			// validation; it has to be set during init, before view state is loaded.
			base.ViewStateUserKey=Session.SessionID;
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Up_btn.Click += new System.EventHandler(this.Up_btn_Click);
			this.GoRoot.Click += new System.EventHandler(this.GoRoot_Click);
			this.Refresh.Click += new System.EventHandler(this.Refresh_Click);
			this.Search.Click += new System.EventHandler(this.Search_Click);
			this.imglist.Click += new System.EventHandler(this.imglist_Click);
			this.DataGrid.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid_PageIndexChanged);
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
			this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
			this.sort1.SelectedIndexChanged += new System.EventHandler(this.Sort_SelectedIndexChanged);
			this.sort2.SelectedIndexChanged += new System.EventHandler(this.Sort_SelectedIndexChanged);
			this.sort3.SelectedIndexChanged += new System.EventHandler(this.sort3_SelectedIndexChanged);
			this.ImageButton1.Click += new System.Web.UI.ImageClickEventHandler(this.OnNextImgClICK);
			this.ImageButton3.Click += new System.Web.UI.ImageClickEventHandler(this.OnNextImgClICK);
			this.ImageButton4.Click += new System.Web.UI.ImageClickEventHandler(this.OnNextImgClICK);
			this.ImageButton5.Click += new System.Web.UI.ImageClickEventHandler(this.OnNextImgClICK);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		#region 建数据表.

		/// <summary>
		/// Seven columns named to match the DataGrid and DataList bindings; every column except
		/// size is a string, and AddNewRow writes HTML fragments into most of them. Must run before
		/// any AddNewRow call, since those write into dtPath.
		/// </summary>
		private void BuildDataTable()
		{
			dtPath=new DataTable("MyDataTable");

			dcPath=new DataColumn();
			dcPath.ColumnName="pic";
			dtPath.Columns.Add(dcPath);

			dcPath=new DataColumn();
			dcPath.ColumnName="name";
			dtPath.Columns.Add(dcPath);

			dcPath=new DataColumn();
			dcPath.ColumnName="size";
			// Typing size as Int64 makes sorting numeric, so 9 comes before 10 instead of after it
			// as a string sort would place it.
			dcPath.DataType=System.Type.GetType("System.Int64");
			dtPath.Columns.Add(dcPath);

			dcPath=new DataColumn();
			dcPath.ColumnName="update";
			dtPath.Columns.Add(dcPath);

			dcPath=new DataColumn();
			dcPath.ColumnName="downcount";
			dtPath.Columns.Add(dcPath);

			dcPath=new DataColumn();
			dcPath.ColumnName="link";
			dtPath.Columns.Add(dcPath);

			dcPath=new DataColumn();
			dcPath.ColumnName="newname";
			dtPath.Columns.Add(dcPath);
		}
		#endregion

		#region 添加数据行.
		/// <summary>
		/// Adds one file row. pic gets a type icon, name gets the link plus media or image helper
		/// links and the note, and in thumbnail mode link and newname get a sized preview; other
		/// file rows leave link and newname empty.
		/// </summary>
		private void AddNewRow(string FileName,string FilePath,int FileSize,string FileExt,string LastTime,string DownCount,string usertop,string usergood)
		{
			string topimg="";
			string nameHtml="";
			string showname="";
			string tips="";
			string extra="";
			string ext;
			bool makeLink=true;
			drPath=dtPath.NewRow();
			// The name is HTML-encoded once here; every later wrapper embeds this encoded text
			// rather than the raw name.
			showname=HttpUtility.HtmlEncode(FileName.Trim());

			// A "good" file gets a red name and the highlight icon; if usertop is also "1", the
			// top icon below replaces that icon but the red name stays.
			switch(usergood)
			{
				case "1":
					topimg="<img src='pics/jhinfo.gif' border=0>&nbsp";
					nameHtml="<font color=red>"+showname+"</font>";
					break;
				default:
					break;
			}
			if(nameHtml=="")
			{
				nameHtml=showname;
			}
			switch(usertop)
			{
				case "1":
					topimg="<img src='pics/top.gif' border=0>&nbsp";
					break;
				default:
					break;
			}
			showname=nameHtml;
			ext=FileExt.ToLower().Trim();

			// Membership is a substring test on the configured type list; the ext!="" guard
			// matters because IndexOf of an empty string returns 0 and would always match.
			if (ext!="" && Webdisk.DAL.Config.Filetype.IndexOf(ext,0,Webdisk.DAL.Config.Filetype.Length)>=0)
			{
				drPath["pic"]="<img src=filetype/"+ext+".gif>";
			}
			else
			{
				drPath["pic"]="<img src=filetype/unknown.gif>";
			}

			drPath["size"]=FileSize;
			drPath["update"]=LastTime;
			drPath["DownCount"]=DownCount;

			if (Webdisk.DAL.Config.Playfiletype.IndexOf(ext,0,Webdisk.DAL.Config.Playfiletype.Length)>=0)
			{
				string showtype;
				// Media viewer type: "swf" gives 3, any extension starting with "rm" gives 5, and
				// everything else in the play list gives 2.
				if(FileExt=="swf")
				{
					showtype="3";
				}
				else if(FileExt.StartsWith("rm"))
				{
					showtype="5";
				}
				else
				{
					showtype="2";
				}
				extra="<a href='show.aspx?type="+showtype+"&filename="+Server.UrlEncode(FileName)+"&filepath="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+FileName)+"' title='"+xml.GetStr("mypane/multimedia")+" "+HttpUtility.HtmlEncode(FileName)+" ' target='_blank'><img src='pics/music.gif' border=0></a>";
			}

			// Checked after the media test, so an extension in both lists ends up with the image
			// viewer link in extra.
			if (Webdisk.DAL.Config.Picfiletype.IndexOf(ext,0,Webdisk.DAL.Config.Picfiletype.Length)>=0)
			{
				extra="<a href='show.aspx?type=1&filename="+Server.UrlEncode(FileName)+"&filepath="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+FileName)+"' target='_blank' title='"+xml.GetStr("mypane/seeimage")+" "+HttpUtility.HtmlEncode(FileName)+" '><img src='pics/gif.gif' border=0></a>";
				// Only grid mode gets the hover preview, which loads the image back through this
				// page with see=1; thumbnail mode shows the picture itself.
				if (Request.Cookies["showtype3"].Value=="0")
				{
					tips=" onmousemove=show(this.tips,1,'mypane.aspx?see=1&down=ok&filename="+Server.UrlEncode(FileName)+"&filepath="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+FileName)+"') onmouseout=show(this.tips,0) tips='"+HttpUtility.HtmlEncode(FileName)+"'";
				}
			}

			// For a .url shortcut file, the file is read and, if a target URL is found, the name
			// links straight to that target and no download link is made.
			if (ext=="url" && File.Exists(Webdisk.DAL.Other.GetPath(ViewState["username"].ToString()+FilePath+"/"+FileName)))
			{
				StreamReader reader=new StreamReader(Webdisk.DAL.Other.GetPath(ViewState["username"].ToString()+FilePath+"/"+FileName),Encoding.GetEncoding(xml.GetCode()));
				string content=reader.ReadToEnd();
				if (content.IndexOf("URL=")>0 && ContentPane.ShortcutUrl(content)!=null)
				{
					showname="<a href=\""+HttpUtility.HtmlAttributeEncode(ContentPane.ShortcutUrl(content))+"\" target=_blank>"+showname+"</a>";
					makeLink=false;
				}
				reader.Close();
			}

			if (makeLink)
			{
				// Downmode "1" sends downloads back through this page's down=ok branch, so
				// referrer, share and quota checks apply; otherwise the link points directly at
				// the file under Config.Userpath.
				if (Webdisk.DAL.Config.Downmode=="1")
				{
					showname="<a"+tips+" href='mypane.aspx?down=ok&filename="+Server.UrlEncode(FileName)+"&filepath="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+FileName)+"'>"+showname+"</a>";
				}
				else
				{
					showname="<a"+tips+" href=\""+Webdisk.DAL.Config.Userpath+ViewState["username"].ToString()+FilePath+HttpUtility.HtmlEncode(FileName)+"\" target=_blank>"+showname+"</a>";
				}
			}

			// Thumbnail mode only: the image is opened to size a preview whose longer side is
			// capped at 100 pixels. For example, 400x300 gives width=100, 80x120 gives height=100,
			// and 50x60 gives height=60.
			if (Request.Cookies["showtype3"].Value=="1" && ext!="" && Webdisk.DAL.Config.Picfiletype.IndexOf(ext,0,Webdisk.DAL.Config.Picfiletype.Length)>=0 && File.Exists(Webdisk.DAL.Other.GetPath(ViewState["username"].ToString()+FilePath+"\\"+FileName)))
			{
				System.Drawing.Image img=System.Drawing.Image.FromFile(Webdisk.DAL.Other.GetPath(ViewState["username"].ToString()+FilePath+"\\"+FileName));
				string imgwidth="";
				string imgheight="";
				if (img.Width>img.Height)
				{
					if(img.Width>100)
					{
						imgwidth=" width=100";
					}
					else
					{
						imgwidth=" width="+img.Width.ToString();
					}
				}
				else
				{
					if(img.Height>100)
					{
						imgheight=" height=100";
					}
					else
					{
						imgheight=" height="+img.Height.ToString();
					}
				}
				// Releases the image file handle before the row is built.
				img.Dispose();

				if (Webdisk.DAL.Config.Downmode=="1")
				{
					drPath["link"]="<a href='show.aspx?type=1&filename="+Server.UrlEncode(FileName)+"&filepath="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+FileName)+"' target=_blank><img src='mypane.aspx?down=ok&see=1&filename="+Server.UrlEncode(FileName)+"&filepath="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+FileName)+"'"+imgwidth+imgheight+" border=0></a>";
				}
				else
				{
					drPath["link"]="<a href='show.aspx?type=1&filename="+Server.UrlEncode(FileName)+"&filepath="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+"/"+FileName)+"' target=_blank><img src=\""+Webdisk.DAL.Config.Userpath+ViewState["username"].ToString()+FilePath+HttpUtility.HtmlEncode(FileName)+"\""+imgwidth+imgheight+" border=0></a>";
				}
				// newname, the caption under a thumbnail, is only set here for files, so non-image
				// files in thumbnail mode carry no caption.
				drPath["newname"]=topimg+showname;
			}

			// The trailing note comes from GetFileNoteInfo with "2"; the folder overload passes
			// "1" for the same column.
			drPath["name"]=topimg+showname+extra+allPath.GetFileNoteInfo(ViewState["username"].ToString(),ViewState["path1"].ToString(),FileName,"2");
			dtPath.Rows.Add(drPath);
		}
		#endregion

		#region 把路径链接地址加入连接对象集合. 
		/// <summary>
		/// Adds one folder row. It shows a lock icon when the folder is shared with an open
		/// password, and builds either a password-dialog link or a plain navigation link back to
		/// this page.
		/// </summary>
		private void AddNewRow(string DirName,string FilePath,string LastTime,string DownCount,string usertop,string usergood)
		{
			drPath=dtPath.NewRow();
			string topimg="";
			string nameHtml="";
			switch(usergood)
			{
				case "1":
					topimg="<img src='pics/jhinfo.gif' border=0>&nbsp";
					nameHtml="<font color=red>"+DirName+"</font>";
					break;
				default:
					break;
			}
			if(nameHtml=="")
			{
				nameHtml=DirName;
			}
			switch(usertop)
			{
				case "1":
					topimg="<img src='pics/top.gif' border=0>&nbsp";
					break;
				default:
					break;
			}

			allPath.GetDirShareInfo(ViewState["username"].ToString(),ViewState["path1"].ToString(),DirName,"");
			Webdisk.Model.Allpath share=allPath.GetPathSharePass(ViewState["username"].ToString(),ViewState["path1"].ToString()+DirName+"/");
			// A folder counts as locked when Share is non-empty and not "0" and OpenPass is set; a
			// null share record shows the plain folder icon.
			if(share!=null && share.Share!="" && share.Share!="0" && share.OpenPass!="")
			{
				drPath["pic"]="<img src=pics/lock3.gif>";
			}
			else
			{
				drPath["pic"]="<img src=pics/folder.gif>";
			}

			// The dialog link is only used when path1 does not start with "/"; for the
			// owner-relative path the plain link is used, and the password is then demanded by
			// Page_Load when the folder opens.
			if(share!=null && share.OpenPass!="" && share.Share!="0" && share.Share!="" && !path1.StartsWith("/"))
			{
				// The dialog returns the typed password, and the page is reloaded with &pass=,
				// which Page_Load stores in Session under the folder path for later comparison.
				drPath["name"]=topimg+"<a href='#' onClick=javascript:var arr = showModalDialog('openpass.aspx?path="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+DirName)+"/&dir="+Server.UrlEncode(DirName)+"', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='mypane.aspx?Path="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+DirName)+"/&pass='+arr;>"+nameHtml+"</a>"+allPath.GetFileNoteInfo(ViewState["username"].ToString(),ViewState["path1"].ToString(),DirName,"1");
				if(Request.Cookies["showtype3"].Value=="1")
				{
					drPath["link"]="<a href='#' onClick=javascript:var arr = showModalDialog('openpass.aspx?path="+Server.UrlEncode(FilePath+DirName)+"/&dir="+Server.UrlEncode(DirName)+"', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='myPane.aspx?Path="+Server.UrlEncode(FilePath+DirName)+"/&pass='+arr;><img src='pics/folderother.gif' border=0></a>";
					drPath["newname"]=topimg+"<a href='#' onClick=javascript:var arr = showModalDialog('openpass.aspx?path="+Server.UrlEncode(FilePath+DirName)+"/&dir="+Server.UrlEncode(DirName)+"', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='myPane.aspx?Path="+Server.UrlEncode(FilePath+DirName)+"/&pass='+arr;>"+nameHtml+"</a>";
				}
			}
			else
			{
				drPath["name"]=topimg+"<a href='mypane.aspx?Path="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+DirName)+"/'>"+nameHtml+"</a>"+allPath.GetFileNoteInfo(ViewState["username"].ToString(),ViewState["path1"].ToString(),DirName,"1");
				if(Request.Cookies["showtype3"].Value=="1")
				{
					drPath["link"]="<a href='myPane.aspx?Path="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+DirName)+"/'><img src='pics/folderother.gif' border=0></a>";
					drPath["newname"]=topimg+"<a href='myPane.aspx?Path="+Server.UrlEncode(ViewState["username"].ToString()+FilePath+DirName)+"/'>"+nameHtml+"</a>";
				}
			}

			// Folders get the size 1111111111, which ShowSize renders as blank; as an Int64, it
			// also makes folders sort after ordinary files in an ascending size sort.
			drPath["size"]="1111111111";
			drPath["update"]=LastTime;
			drPath["DownCount"]="0";
			dtPath.Rows.Add(drPath);
		}
		#endregion

		#region 加载 Page 时进行响应
		/// <summary>
		/// Handles the first GET (defaults and downloads), then on every request resolves owner and
		/// folder, handles new-folder creation and folder passwords, and builds the breadcrumb. On
		/// the first GET only, it then fills and binds the listing.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			bool chk=false;
			string[] allowurl;
			string[] allowfromurl;

			if(!Page.IsPostBack)
			{
				#region 设置默认值
				// If either cookie is missing, both are reset; copying them into Request.Cookies
				// makes them readable for the rest of this request, because later code reads
				// Request.Cookies["showtype3"].Value without a null check.
				if(Request.Cookies["Columns"]==null || Request.Cookies["showtype3"]==null)
				{
					Response.Cookies["showtype3"].Value="0";
					Response.Cookies["Columns"].Value="4";
					Request.Cookies.Set(Response.Cookies["showtype3"]);
					Request.Cookies.Set(Response.Cookies["Columns"]);
				}

				// "0" shows the DataGrid; any other value shows the DataList thumbnails, with the
				// column count taken from the Columns cookie.
				if(Request.Cookies["showtype3"].Value=="0")
				{
					imglist.Text=xml.GetStr("mypane/Briefview");
					DataGrid.Visible=true;
					DataList.Visible=false;
					Panel1.Visible=false;
				}
				else
				{
					imglist.Text=xml.GetStr("mypane/List");
					DataGrid.Visible=false;
					DataList.Visible=true;
					Panel1.Visible=true;
					//调整每页条数
					DataList.RepeatColumns=int.Parse(Request.Cookies["Columns"].Value);
					sort3.SelectedValue=Request.Cookies["Columns"].Value;
				}
				#endregion

				// Download branch: it needs down=ok plus filePath and filename, where filePath is
				// "owner/folder/file".
				if(Request["down"]!=null && Request["down"].ToString()=="ok" && Request["filePath"]!=null && Request["filename"]!=null)
				{
					string downfile=Webdisk.DBUtility.Tools.SqlFilter(Request["filePath"].ToString());
					downfile=downfile.Replace("..","");
					string owner=downfile;
					// The owner is the first path segment, e.g. "alice/docs/a.txt" gives "alice";
					// the search count of Length-1 skips a trailing slash.
					owner=owner.Substring(0,owner.IndexOf("/",0,owner.Length-1));
					int rate=System.Convert.ToInt32(user.GetUserLevelItem(owner,"rate"));
					// A rate of 0 from the owner's level falls back to 102400, which is passed to
					// ResponseFile as its rate argument.
					if(rate==0)
					{
						rate=102400;
					}
					DataRow userShow=user.GetUserShow(owner);

					// If the owner has an allowurl list and the referrer is from another host, the
					// referrer must contain one of the listed entries, or the request is
					// transferred to the error page.
					if(userShow["allowurl"]!=null && userShow["allowurl"].ToString()!="" && Request.UrlReferrer!=null && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
					{
						allowurl=userShow["allowurl"].ToString().Split(',');
						for(int i=0;i<allowurl.Length;i++)
						{
							if(Request.UrlReferrer.ToString().IndexOf(allowurl[i])!=-1)
							{
								chk=true;
								break;
							}
						}
						if(!chk)
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"),true);
						}
					}
					else if(user.GetUserLevelItem(owner,"outlink")=="0")
					{
						chk=false;
						if(Request.UrlReferrer!=null && user.GetUserLevelItem(owner,"fromurl1")!="" && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
						{
							allowfromurl=user.GetUserLevelItem(owner,"fromurl1").Split(',');
							for(int i=0;i<allowfromurl.Length;i++)
							{
								if(Request.UrlReferrer.ToString().IndexOf(allowfromurl[i])!=-1)
								{
									chk=true;
									break;
								}
							}
							if(!chk)
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"),true);
							}
						}
						if(!chk)
						{
							if(Request.UrlReferrer==null || Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"),true);
								Response.End();
							}
							if(user.GetUserLevelItem(owner,"tools")!="1" && Request.Cookies["myusername"]==null)
							{
								Response.Write(xml.GetStr("ContentPane/notools"));
								Response.End();
							}
						}
					}
					else
					{
						// If outside links are allowed, fromurl2 acts as a deny list: an external
						// referrer containing any entry is refused.
						if(Request.UrlReferrer!=null && user.GetUserLevelItem(owner,"fromurl2")!="" && Request.UrlReferrer.ToString().IndexOf(Request.Url.Authority)==-1)
						{
							string[] denyurl=user.GetUserLevelItem(owner,"fromurl2").Split(',');
							for(int i=0;i<denyurl.Length;i++)
							{
								if(Request.UrlReferrer.ToString().IndexOf(denyurl[i])!=-1)
								{
									Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/noout"),true);
								}
							}
						}
					}

					// Extracts the folder between the owner and the file name. For
					// "alice/docs/a.txt", the owner length is 5 and the last "/" is at 10, so
					// Substring(5,6) gives "/docs/" and the file name is "a.txt".
					string shareFolder=downfile.Substring(owner.Length,downfile.LastIndexOf("/")+1-owner.Length);
					Webdisk.Model.Allpath fileShare=allPath.GetDirShareInfo(owner,shareFolder,"",downfile.Substring(downfile.LastIndexOf("/")+1));
					// The file must exist in the share table with Share "2". If it has an open
					// password, Session[shareFolder] must hold it; that entry is set by the
					// folder-password step below, which uses the same "/docs/"-style key.
					if(fileShare==null || fileShare.Share!="2" || (fileShare.OpenPass!="" && (Session[shareFolder]==null || Session[shareFolder].ToString()!=fileShare.OpenPass)))
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("allshare/notview"),true);
						return;
					}

					// A down2 request skips the expiry, team, quota and logging steps and streams
					// the file under the stored path name.
					if(Request["down2"]!=null && Request["down2"].ToString()!="")
					{
						if(File.Exists(Webdisk.DAL.Other.GetPath(downfile)))
						{
							if(IsApplicationFile(Webdisk.DAL.Other.GetPath(downfile)))
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/nodown"),true);
								Response.End();
							}
							Webdisk.DBUtility.IOTools.ResponseFile(Page.Request,Page.Response,downfile,Webdisk.DAL.Other.GetPath(downfile),(long)rate);
						}
					}
					else
					{
						// An end date in the past blocks downloads, except the placeholder dates
						// 1900-01-01 and 0001-01-01, which are treated as no expiry.
						if(System.Convert.ToDateTime(userShow["enddate"].ToString())<DateTime.Now)
						{
							DateTime enddate=System.Convert.ToDateTime(userShow["enddate"].ToString());
							if(enddate.ToString("yyyy-MM-dd")!="1900-01-01" && enddate.ToString("yyyy-MM-dd")!="0001-01-01")
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("myspace/expired"),true);
								Response.End();
							}
						}

						// An owner assigned to another host is redirected there with the same
						// download query.
						if(user.GetUserTeamURL(owner)!="" && user.GetUserTeamURL(owner)!=Request.Url.Authority)
						{
							Response.Redirect("http://"+user.GetUserTeamURL(owner)+"/mypane.aspx?down=ok&filename="+Request["filename"].ToString()+"&filepath="+Request["filepath"].ToString()+"&GUID="+Request["GUID"]);
						}
						else if(File.Exists(Webdisk.DAL.Other.GetPath(downfile)))
						{
							if(IsApplicationFile(Webdisk.DAL.Other.GetPath(downfile)))
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/nodown"),true);
								Response.End();
							}

							FileInfo fileInfo=new FileInfo(Webdisk.DAL.Other.GetPath(downfile).Trim());
							// Daily quota: the counter is in KB (length/1024) and the limit is
							// maxdown*1024. For example, maxdown "10" gives 10240; a counter of
							// 10000 plus a 500 KB file makes 10500, so the download is refused.
							if(user.GetUserLevelItem(owner,"maxdown")!="0")
							{
								// The Cache entries are seeded from the user record once and
								// afterwards updated alongside the database, so they stay in step
								// across requests.
								if(Cache["MaxCountDate"+owner]==null)
								{
									Cache["MaxCountDate"+owner]=userShow["maxcountdate"];
								}
								if(Cache["MaxCount"+owner]==null)
								{
									Cache["MaxCount"+owner]=userShow["maxcount"];
								}
								if(Cache["MaxCountDate"+owner]!=null && Cache["MaxCountDate"+owner].ToString()!="" && System.Convert.ToDateTime(Cache["MaxCountDate"+owner].ToString()).ToString("yyyy-MM-dd")==DateTime.Now.ToString("yyyy-MM-dd"))
								{
									if(int.Parse(Cache["MaxCount"+owner].ToString())+fileInfo.Length/1024L>int.Parse(user.GetUserLevelItem(owner,"maxdown"))*1024)
									{
										Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/Download"),true);
										return;
									}
									user.ExeSql("update reg set maxcount=maxcount+"+(fileInfo.Length/1024L)+" where uusername='"+owner+"'");
									Cache["MaxCount"+owner]=int.Parse(Cache["MaxCount"+owner].ToString())+fileInfo.Length/1024L;
								}
								else
								{
									user.ExeSql("update reg set maxcountdate='"+DateTime.Now.ToString()+"',maxcount="+System.Convert.ToString(fileInfo.Length/1024L)+" where uusername='"+owner+"'");
									Cache["MaxCountDate"+owner]=DateTime.Now.ToString();
									Cache["MaxCount"+owner]=fileInfo.Length/1024L;
								}
							}

							// see=1 (image preview) sends the file without a log row, download
							// count or rate limit; a normal download logs the request, increments
							// DownCount and streams at the owner's rate.
							if(Request.QueryString["see"]!=null)
							{
								Webdisk.DBUtility.IOTools.DownFile(Webdisk.DAL.Other.GetPath(downfile));
							}
							else
							{
								user.ExeSql("insert into DownShow (UserName,FileURL,DownTime,DownUser,DownSize,FromUrl) values ('"+owner+"','"+Webdisk.DBUtility.Tools.SqlFilter(Request["filepath"].ToString())+"','"+DateTime.Now+"','',"+fileInfo.Length+",'"+Webdisk.DBUtility.Tools.SqlFilter(System.Convert.ToString(Request.UrlReferrer))+"')");
								user.ExeSql("update AllPath set DownCount=DownCount+1 where UserName+Postion+FileName='"+Webdisk.DBUtility.Tools.SqlFilter(Request["filepath"].ToString())+"'");
								Webdisk.DBUtility.IOTools.ResponseFile(Page.Request,Page.Response,Request["filename"].ToString(),Webdisk.DAL.Other.GetPath(downfile),(long)rate);
							}
						}
						else
						{
							// A record whose file is gone from disk is deleted from AllPath before
							// the not-found message is shown.
							user.ExeSql("delete from AllPath where UserName+Postion+FileName='"+Webdisk.DBUtility.Tools.SqlFilter(Request["filepath"].ToString())+"'");
							Webdisk.DBUtility.Tools.info(xml.GetStr("mypane/notexist"),0,"");
						}
					}
				}
			}

			// Owner resolution order: the username query value (also saved to the myusername
			// cookie), then the first segment of path, then the first segment of the posted
			// Hidpath, then the cookie; with none of these, the visitor is sent to index.aspx.
			if(Request.QueryString["username"]!=null && Request.QueryString["username"].ToString()!="")
            {
				Response.Cookies["myusername"].Value=Server.UrlEncode(Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString()));	
				ViewState["username"]=Server.UrlDecode(Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["username"].ToString()));
			}
			else if(Request["path"]!=null && Request["path"].ToString()!="")
			{
				ViewState["username"]=Webdisk.DBUtility.Tools.SqlFilter(Request["path"].ToString().Substring(0,Request["path"].ToString().IndexOf("/")));
			}
			else if(Request.Form["Hidpath"]!=null && Request.Form["Hidpath"].ToString()!="")
			{
				ViewState["username"]=Webdisk.DBUtility.Tools.SqlFilter(Request.Form["Hidpath"].ToString().Substring(0,Request.Form["Hidpath"].ToString().IndexOf("/")));
			}
			else
			{
				if(Request.Cookies["myusername"]==null)
				{
				    Response.Redirect("index.aspx");
				}
				ViewState["username"]=Server.UrlDecode(Webdisk.DBUtility.Tools.SqlFilter(Request.Cookies["myusername"].Value));
			}

			// Example: Path="alice/docs" gives path "alice/docs/", and path1 "/docs/" after the
			// owner prefix is stripped; with no Path, path is "alice/" and path1 is "/".
			if(Request["Path"]==null || Request["Path"].ToString()=="")
			{
				path=ViewState["username"].ToString();
				path1="/";
			}
			else
			{
				path=Webdisk.DBUtility.Tools.SqlFilter( Request["Path"].ToString());
				path1=path;
			}

			path=path.Replace("..","");
			path1=path1.Replace("..","");
			if(!path.EndsWith("/"))
			{
				path+="/";
			}
			path=path.Replace("//","/");
			if(!path1.EndsWith("/"))
			{
				path1+="/";
			}
			path1=path1.Replace("//","/");
			if(path1.StartsWith(ViewState["username"].ToString()))
			{
				path1=path1.Remove(0,ViewState["username"].ToString().Length);
			}
			// Stored so that postback handlers and AddNewRow read the same relative folder.
			ViewState["path1"]=path1;

			// New-folder request: it needs add permission, no characters changed by FilterStrDir
			// and none of the Config.filter strings. It then creates the folder on disk, records
			// it with AddDirShare and drops both cached tables for this path so the next view
			// rebuilds them.
			if(Request["newdir"]!=null && Request["newdir"].ToString()!="")
			{
				if(!allPath.GetAdd(ViewState["username"].ToString(),path1,ViewState["username"].ToString()))
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("mypane/Notallow"),true);
					Response.End();
				}
				string newdir=Request["newdir"].ToString();
				if(Webdisk.DBUtility.Tools.FilterStrDir(newdir)!=newdir)
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/illegalcharacterdir"),true);
					return;
				}
				if(Webdisk.DAL.Config.filter!="")
				{
					string[] filterChars=Webdisk.DAL.Config.filter.Split(',');
					for(int x=0;x<filterChars.Length;x++)
					{
						if(newdir.IndexOf(filterChars[x])!=-1)
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("ContentPane/nostr"),true);
						}
					}
				}
				try
				{
					if (!Directory.Exists(Webdisk.DAL.Other.GetPath(path+newdir)))
					{
						FileSystemObjectClass fso = new FileSystemObjectClass();
						fso.CreateFolder(Webdisk.DAL.Other.GetPath(ViewState["username"].ToString()+ViewState["path1"].ToString()+newdir));
						fso=null;

						allPath.AddDirShare(ViewState["username"].ToString(),ViewState["path1"].ToString(),newdir);

						if(Cache["m_"+path]!=null)
						{
							Cache.Remove("m_"+path);
						}

						if(Cache["m_"+path+"tu"]!=null)
						{
						  Cache.Remove("m_"+path+"tu");
						}
					}
				} 
				catch(System.UnauthorizedAccessException ex)
				{
					Webdisk.DBUtility.Tools.ReportError(xml.GetStr("mypane/failed"),ex.Message,"");
				}
				catch(Exception ex)
				{
					Webdisk.DBUtility.Tools.ReportError(xml.GetStr("mypane/Unable")+Request["newdir"].ToString(),ex.Message,xml.GetStr("mypane/excluded"));
				}
			}

			if(path1!="/")
			{
				// For a password-protected subfolder, a pass query value is stored in Session
				// under path1; if the stored value does not match, the dialog script is written
				// and the response ends before any listing.
				Webdisk.Model.Allpath share=allPath.GetPathSharePass(ViewState["username"].ToString(),ViewState["path1"].ToString());
				if(share!=null && share.Share!="" && share.Share!="0" && share.OpenPass!="")
				{
					if (Request.QueryString["pass"]!=null)
					{
						Session[path1]=Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["pass"].ToString());
					}
					if (Session[path1]==null || Session[path1].ToString()!=share.OpenPass)
					{
						Response.Write("<script>var arr = showModalDialog('openpass.aspx?path="+path+"&dir="+path+"', '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='mypane.aspx?Path="+path+"&pass='+arr;else history.go(-1);</script>");
						Response.Write(xml.GetStr("mypane/unabletovisit"));
						Response.End();
					}
				}
			}

			// Breadcrumb example for path1 "/docs/pics/": the owner link, then "docs" linking to
			// "alice/docs/", then "pics" linking to "alice/docs/pics/". The walked variable
			// accumulates the folders already linked.
			string rest=path1;
			string prefix="";
			string walked="";
			if(path1.StartsWith("/"))
			{
				Postion="<a href='mypane.aspx?Path="+HttpUtility.HtmlEncode(ViewState["username"].ToString())+"/'>"+HttpUtility.HtmlEncode(ViewState["username"].ToString())+"</a>";
				if(path1 != "/")
				{
					rest=path1.Remove(0,1);
				}
			}
			else
			{
				// For a path1 that does not start with "/", its first segment is shown as plain
				// text and used as the prefix in every link.
				Postion=path1.Substring(0,path1.IndexOf("/",0,path1.Length-1));
				rest=path1.Remove(0,Postion.Length+1);
				prefix=Postion;
			}
			while(rest.IndexOf("/")!=-1 && rest!="/")
			{
				string dir=rest.Substring(0,rest.IndexOf("/",0,rest.Length));
				Postion=Postion+" -> <a href='mypane.aspx?Path="+HttpUtility.HtmlEncode(ViewState["username"].ToString()+prefix+"/"+walked+dir+"/")+"'>"+HttpUtility.HtmlEncode(dir)+"</a>";
				walked=walked+dir+"/";
				rest=rest.Remove(0,dir.Length+1);
			}

			// Runs on every request, so on postbacks dtPath starts empty; handlers either refill
			// it through showFiles or BindGrid falls back to the cached table.
			BuildDataTable();

			if(!Page.IsPostBack)
			{
				// Without a search form, the folder is read only when this mode's cache entry is
				// missing; the table and its summary text are cached together, per mode, under
				// keys derived from path.
				if(Request.Form["toFind"]==null)
				{
					currentPathTxt.Text=path1;
					if(Request.Cookies["showtype3"].Value=="1")
					{
						if(Cache["m_"+path+"tu"]==null || Cache["m_"+path+"tu"].ToString()=="")
						{
							showFiles();
							Cache["m_"+path+"tu"]=dtPath;
							Cache["m_"+path+"tuinfo"]=info.Text;
						}
					}
					else
					{
						if(Cache["m_"+path]==null || Cache["m_"+path].ToString()=="")
						{
							showFiles();
							Cache["m_"+path]=dtPath;
							Cache["m_"+path+"info"]=info.Text;
						}
					}
				}
				else
				{
					string sql;
					string searchUser;
					string searchPath;
					// Hidpath is either "owner/folder/", giving both the owner and the folder, or
					// "/folder/" for the current owner.
					string hidpath=Webdisk.DBUtility.Tools.SqlFilter(Request.Form["Hidpath"].ToString());
					if(hidpath.Substring(0,1)!="/")
					{
						searchPath=hidpath.Substring(hidpath.IndexOf("/"));
						searchUser=hidpath.Substring(0,hidpath.IndexOf("/"));
					}
					else
					{
						searchUser=ViewState["username"].ToString();
						searchPath=Webdisk.DBUtility.Tools.SqlFilter(Request["Hidpath"].ToString());
					}

					string txtname=Webdisk.DBUtility.Tools.SqlFilter(Request.Form["txtname"].ToString());
					// Search only covers shared entries (Share='2'); each optional bound below is
					// appended only when the field is present and parses, e.g. a time that
					// DateTime cannot parse is ignored.
					sql="select * from AllPath where Share='2' and ((DirName like '%"+txtname+"%') or (FileName like '%"+txtname+"%'))";

					DateTime parsedTime;
					long parsedSize;
					if(Request.Form["txttime1"]!=null)
					{
						string time1=Webdisk.DBUtility.Tools.SqlFilter(Request.Form["txttime1"].ToString());
						if(time1!="" && DateTime.TryParse(time1,out parsedTime))
						{
							// Dates are inserted between # marks as date literals.
							sql+=" and (LastTime>=#"+time1+"#)";
						}
					}
					if(Request.Form["txttime2"]!=null)
					{
						string time2=Webdisk.DBUtility.Tools.SqlFilter(Request.Form["txttime2"].ToString());
						if(time2!="" && DateTime.TryParse(time2,out parsedTime))
						{
							sql+=" and (LastTime<=#"+time2+"#)";
						}
					}
					if(Request.Form["txtsize1"]!=null)
					{
						string size1=Webdisk.DBUtility.Tools.SqlFilter(Request.Form["txtsize1"].ToString());
						if(size1!="" && long.TryParse(size1,out parsedSize))
						{
							sql+=" and (FileSize>="+size1+")";
						}
					}
					if(Request.Form["txtsize2"]!=null)
					{
						string size2=Webdisk.DBUtility.Tools.SqlFilter(Request.Form["txtsize2"].ToString());
						if(size2!="" && long.TryParse(size2,out parsedSize))
						{
							sql+=" and (FileSize<="+size2+")";
						}
					}
					if(Request.Form["txttype"]!=null && Webdisk.DBUtility.Tools.SqlFilter(Request.Form["txttype"].ToString())!="")
					{
						sql+=" and (FileExt in ('"+Webdisk.DBUtility.Tools.SqlFilter(Request.Form["txttype"].ToString())+"'))";
					}
					// zi "1" searches the folder and everything below it by prefix match;
					// otherwise only the exact folder is searched.
					if(Request.Form["zi"]!=null && Webdisk.DBUtility.Tools.SqlFilter(Request.Form["zi"].ToString())=="1")
					{
						sql+=" and (Postion like'"+searchPath+"%')";
					}
					else
					{
						sql+=" and (Postion='"+searchPath+"')";
					}
					sql+=" and (username='"+searchUser+"')";

					dsFiles=fileOpr.SearchFiles(sql);
					for (int x1=0;x1<dsFiles.Tables[0].Rows.Count;x1++)
					{
						DataRow row=dsFiles.Tables[0].Rows[x1];
						// Result rows with a DirName become folder rows; all others become file
						// rows.
						if(row["DirName"]!=null && row["DirName"].ToString()!="")
						{
							AddNewRow(row["DirName"].ToString(),row["postion"].ToString(),row["LastTime"].ToString(),row["DownCount"].ToString(),row["usertop"].ToString(),row["usergood"].ToString());
						}
						else
						{
							AddNewRow(row["FileName"].ToString(),row["postion"].ToString(),System.Convert.ToInt32(row["FileSize"].ToString()),row["FileExt"].ToString(),row["LastTime"].ToString(),row["DownCount"].ToString(),row["usertop"].ToString(),row["usergood"].ToString());
						}
					}
				}

				adv6=Webdisk.DAL.Config.Adv6;
				if(Webdisk.DAL.Config.noshow5=="1")
				{
					if(int.Parse(user.GetUserLevelItem(ViewState["username"].ToString(),"money"))>0)
					{
						adv6="";
					}
				}
				// An empty sort leaves the view in table order on the first load.
				this.ViewState["Sort"]="";

				// Search results show all rows on one page; folder listings page by
				// Config.linecount rows.
				if(Request.Form["toFind"]!=null)
				{
					DataGrid.AllowPaging=false;
				}
				else
				{
					DataGrid.AllowPaging=true;
					DataGrid.PageSize=int.Parse(Webdisk.DAL.Config.linecount);
				}
				BindGrid();
			}

			// Runs on every request: it copies the current owner and folder into the parent
			// frame's hidden fields, if that frame has them, with JavaScript string encoding.
			Response.Write("<script>if (parent.document.getElementById('hidpath')) {parent.document.form1.hidpath.value='"+HttpUtility.JavaScriptStringEncode(ViewState["username"].ToString()+ViewState["path1"].ToString())+"';parent.document.form1.hiduser.value='"+HttpUtility.JavaScriptStringEncode(ViewState["username"].ToString())+"'};</script>");
		}
		#endregion

		/// <summary>
		/// Fills dtPath for the current folder: folders first, then files. In thumbnail mode it
		/// keeps only the current page's slice and only picture files. Finally it writes a
		/// count-and-size summary into info.
		/// </summary>
		public void showFiles()
		{
			pathcount=0;
			filecount=0;

			if(Request.Cookies["showtype3"].Value!="0")
			{
				// A thumbnail page is five rows of the chosen column count. For example, 4 columns
				// gives 20 per page; 45 entries give 45/20=2 with a remainder, so 3 pages. The
				// total is cached per path for BindIndexValue and the pager.
				this.ViewState["MaxPerPage"]=int.Parse(sort3.SelectedValue)*5;
				this.ViewState["FileCount"]=user.GetAllCount("select count(id) from AllPath where UserName='"+ViewState["username"].ToString()+"' and Postion='"+ViewState["path1"].ToString()+"' and Share='2'");
				if(this.ViewState["CurrentPage"]==null || this.ViewState["CurrentPage"].ToString()=="")
				{
					this.ViewState["CurrentPage"]="1";
				}
				if(int.Parse(this.ViewState["FileCount"].ToString())%int.Parse(this.ViewState["MaxPerPage"].ToString())!=0)
				{
					Cache["m_"+path+"TotalPage"]=int.Parse(this.ViewState["FileCount"].ToString())/int.Parse(this.ViewState["MaxPerPage"].ToString())+1;
				}
				else
				{
					Cache["m_"+path+"TotalPage"]=int.Parse(this.ViewState["FileCount"].ToString())/int.Parse(this.ViewState["MaxPerPage"].ToString());
				}
			}

			pathcount=0;
			filecount=0;

			// Folders and files share one running index (pathcount, then pathcount+filecount), so
			// page 2 with 20 per page keeps entries 20 to 39 across both loops.
			dsFiles=fileOpr.GetUserAllFilesShare(ViewState["username"].ToString(),ViewState["path1"].ToString(),"1");
			for(int x=0;x<dsFiles.Tables[0].Rows.Count;x++)
			{
				DataRow row=dsFiles.Tables[0].Rows[x];
				if(Request.Cookies["showtype3"].Value!="0")
				{
					int maxPerPage=int.Parse(this.ViewState["MaxPerPage"].ToString());
					int currentPage=int.Parse(this.ViewState["CurrentPage"].ToString());
					if(pathcount<maxPerPage*currentPage && pathcount>=maxPerPage*(currentPage-1))
					{
						AddNewRow(row["DirName"].ToString(),path1,row["LastTime"].ToString(),row["DownCount"].ToString(),row["usertop"].ToString(),row["usergood"].ToString());
					}
				}
				else
				{
					AddNewRow(row["DirName"].ToString(),path1,row["LastTime"].ToString(),row["DownCount"].ToString(),row["usertop"].ToString(),row["usergood"].ToString());
				}
				pathcount++;
			}

			dsFiles=fileOpr.GetUserAllFilesShare(ViewState["username"].ToString(),ViewState["path1"].ToString(),"2");
			for(int x=0;x<dsFiles.Tables[0].Rows.Count;x++)
			{
				DataRow row=dsFiles.Tables[0].Rows[x];
				if(Request.Cookies["showtype3"].Value=="0")
				{
					AddNewRow(row["FileName"].ToString(),path1,System.Convert.ToInt32(row["FileSize"].ToString()),row["FileExt"].ToString(),row["LastTime"].ToString(),row["DownCount"].ToString(),row["usertop"].ToString(),row["usergood"].ToString());
					filecount++;
				}
				else if(row["FileExt"].ToString()!="" && Webdisk.DAL.Config.Picfiletype.IndexOf(row["FileExt"].ToString().ToLower().Trim(),0,Webdisk.DAL.Config.Picfiletype.Length)>=0 && Request.Cookies["showtype3"].Value=="1")
				{
					int maxPerPage=int.Parse(this.ViewState["MaxPerPage"].ToString());
					int currentPage=int.Parse(this.ViewState["CurrentPage"].ToString());
					if(pathcount+filecount<maxPerPage*currentPage && pathcount+filecount>=maxPerPage*(currentPage-1))
					{
						AddNewRow(row["FileName"].ToString(),path1,System.Convert.ToInt32(row["FileSize"].ToString()),row["FileExt"].ToString(),row["LastTime"].ToString(),row["DownCount"].ToString(),row["usertop"].ToString(),row["usergood"].ToString());
					}
					filecount++;
				}
			}

			// Summary units: above 1048576 bytes in M, at most 1024 in b, otherwise in K; e.g.
			// 1536 bytes shows 1.5 K.
			long totalSize=user.GetCountLength(ViewState["username"].ToString(),ViewState["path1"].ToString());
			if(totalSize>1048576L)
			{
				info.Text=xml.GetStr("mypane/Total")+pathcount.ToString()+xml.GetStr("mypane/folders")+filecount.ToString()+xml.GetStr("mypane/file")+"  "+Math.Round(totalSize/1048576d,2)+" M";
			}
			else if(totalSize<=1024L)
			{
				info.Text=xml.GetStr("mypane/Total")+pathcount.ToString()+xml.GetStr("mypane/folders")+filecount.ToString()+xml.GetStr("mypane/file")+"  "+totalSize.ToString()+" b";
			}
			else
			{
				info.Text=xml.GetStr("mypane/Total")+pathcount.ToString()+xml.GetStr("mypane/folders")+filecount.ToString()+xml.GetStr("mypane/file")+"  "+Math.Round(totalSize/1024d,2)+" K";
			}
		}

		/// <summary>
		/// Flips the view-mode cookie and reloads the same folder, so Page_Load rebuilds the page
		/// in the other mode.
		/// </summary>
		private void imglist_Click(object sender, System.EventArgs e)
		{
			if(Request.Cookies["showtype3"].Value=="0")
			{
				Response.Cookies["showtype3"].Value="1";
				Response.Redirect("myPane.aspx?path="+ViewState["username"].ToString()+currentPathTxt.Text+"/",true);
				return;
			}
			Response.Cookies["showtype3"].Value="0";
			Response.Redirect("myPane.aspx?path="+ViewState["username"].ToString()+currentPathTxt.Text+"/",true);
		}

		private void Search_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("searchfile.aspx?Path="+ViewState["username"].ToString()+path1+"&action=mypane");
		}

		private void Up_btn_Click(object sender, System.EventArgs e)
		{
			// Goes to the parent of the relative folder, computed by getParentDirectory, prefixed
			// with the owner.
			Response.Redirect("mypane.aspx?Path="+ViewState["username"].ToString()+Webdisk.DBUtility.IOTools.getParentDirectory(ViewState["path1"].ToString()));
		}

		private void GoRoot_Click(object sender, System.EventArgs e)
		{
			// Transfers to the owner's root folder within the same request.
			Server.Transfer("mypane.aspx?Path="+ViewState["username"].ToString()+"/");
		}

		/// <summary>
		/// Rebuilds the folder from the database and overwrites the shared cached table for this
		/// mode before binding.
		/// </summary>
		private void Refresh_Click(object sender, System.EventArgs e)
		{
			showFiles();
			if(Request.Cookies["showtype3"].Value=="0")
			{
				Cache["m_"+path]=dtPath;
			}
			else
			{
				Cache["m_"+path+"tu"]=dtPath;
			}
			BindGrid();
		}

		private void sort3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Stores the new column count and reloads via ContentPane.aspx with the current
			// folder.
			Response.Cookies["Columns"].Value=sort3.SelectedValue;
			Response.Redirect("ContentPane.aspx?path="+currentPathTxt.Text,true);
		}

		private void Sort_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The sort expression is "column direction" from the two drop-downs, e.g. "name desc".
			this.ViewState["Sort"]=sort1.SelectedValue+" "+sort2.SelectedValue;
			BindGrid();
		}

		/// <summary>
		/// Binds the active control. A folder listing binds a sorted view of the cached table;
		/// search results bind dtPath directly. Panel3 is shown when the thumbnail list is empty,
		/// and the cached summary text replaces info when present.
		/// </summary>
		public void BindGrid()
		{
		
			dtPath.DefaultView.Sort=this.ViewState["Sort"].ToString();

			if(Request.Cookies["showtype3"].Value!="0")
			{
				if (Request.Form["toFind"]==null)
				{
					DataList.DataSource=SortedView(Cache["m_"+path+"tu"]);
				}
				else
				{
					DataList.DataSource=dtPath;
				}
				DataList.DataBind();
				if(DataList.Items.Count==0)
				{
					Panel3.Visible=true;
				}
					
				if(Cache["m_"+path+"tuinfo"]!=null)
				{
					info.Text=Cache["m_"+path+"tuinfo"].ToString();
				}
			}
			else
			{
				if(Request.Form["toFind"]==null)
				{
					DataGrid.DataSource=SortedView(Cache["m_"+path]);
				}
				else
				{
					DataGrid.DataSource=dtPath;
				}
				DataGrid.DataBind();
				
				if(Cache["m_"+path+"info"]!=null)
				{
					info.Text=Cache["m_"+path+"info"].ToString();
				}
			}

			// dtPath is disposed after binding, but a cached reference to it still serves later
			// requests.
			dtPath.Dispose();
			BindIndexValue();
		}
		//缓存的表供所有访问者共用，按本次请求的排序另建视图
		private DataView SortedView(object table)
		{
			// A missing or non-DataTable cache entry falls back to the current dtPath.
			DataView view=new DataView(table as DataTable ?? dtPath);
			view.Sort=this.ViewState["Sort"].ToString();
			return view;
		}

		#region DataGrid_SortCommand

		/// <summary>
		/// Rebuilds and re-caches the folder, then toggles direction: clicking "name" gives "name",
		/// and clicking it again gives "name desc"; a further click compares "name desc" with
		/// "name", so it goes back to ascending.
		/// </summary>
		private void DataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			showFiles();
			if(Request.Cookies["showtype3"].Value=="0")
			{
				Cache["m_"+path]=dtPath;
			}
			else
			{
				Cache["m_"+path+"tu"]=dtPath;
			}

			if (this.ViewState["Sort"].ToString()==e.SortExpression)
			{
				this.ViewState["Sort"]+=" desc";
			}
			else
			{
				this.ViewState["Sort"]=e.SortExpression;
			}
			BindGrid();
		}
		#endregion

		/// <summary>
		/// True when the resolved path lies under the application's bin folder or is web.config,
		/// compared case-insensitively after full-path normalization; downloads of such paths are
		/// refused.
		/// </summary>
		private bool IsApplicationFile(string filePath)
		{
			string fullPath=Path.GetFullPath(filePath.Trim());
			return fullPath.StartsWith(Path.GetFullPath(Server.MapPath("bin")),StringComparison.OrdinalIgnoreCase) || fullPath.StartsWith(Path.GetFullPath(Server.MapPath("web.config")),StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Used by the bindings to format the size column. For example, 1024 gives "1024 Byte",
		/// 1536 gives "1.5 KB" and 1572864 gives "1.5 MB"; the folder size 1111111111 gives an
		/// empty string.
		/// </summary>
		public string ShowSize(long FileSize)
		{   
			if(FileSize==1111111111)
			{
				return "";
			}
			long fileSizeConvert =Convert.ToInt32(FileSize);
			if(fileSizeConvert > 1073741824)
			{
				return Math.Round(((double)fileSizeConvert/1073741824),2) + " GB";
			}
			if(fileSizeConvert > 1048576)
			{
				return Math.Round(((double)fileSizeConvert/1048576),2) + " MB";
			}
			if(fileSizeConvert <= 1024)
			{
				return fileSizeConvert + " Byte"; 
			}
			else
			{
				return Math.Round(((double)fileSizeConvert/1024),2) + " KB";
			}
		}
		#region 绑定PageIndex值
		/// <summary>
		/// Grid mode reads the pager state from the DataGrid; thumbnail mode reads CurrentPage from
		/// view state and the cached total, and defaults both to 1 when they are absent.
		/// </summary>
		private void BindIndexValue()
		{
			if(Request.Cookies["showtype3"].Value=="0")
			{
				lblCurrentIndex.Text=xml.GetStr("mypane/Currentpage")+" "+(DataGrid.CurrentPageIndex+1)+" "+xml.GetStr("mypane/page");
				lblPageCount.Text=xml.GetStr("mypane/Total")+" "+DataGrid.PageCount+" "+xml.GetStr("mypane/page");
			}
			else
			{
				if(this.ViewState["CurrentPage"]==null)
				{
					this.ViewState["CurrentPage"]=1;
				}
				if(Cache["m_"+path+"TotalPage"]==null)
				{
					Cache["m_"+path+"TotalPage"]=1;
				}
				lblCurrentIndex.Text=xml.GetStr("ContentPane/Currentpage")+" "+this.ViewState["CurrentPage"].ToString()+" "+xml.GetStr("ContentPane/page");
				lblPageCount.Text=xml.GetStr("ContentPane/Intotal")+" "+Cache["m_"+path+"TotalPage"].ToString()+" "+xml.GetStr("ContentPane/page");
			}

		}
		#endregion

		#region 页面导航(上一页、下一页、首页、尾页)
		private void DataGrid_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
		{
			// The DataGrid pages the bound data itself, so only the index is changed before
			// rebinding.
			DataGrid.CurrentPageIndex=e.NewPageIndex;
			BindGrid();
			BindIndexValue();
		}
		#endregion

		/// <summary>
		/// CommandArgument is "next", "prev", "last" or a page index. Grid mode moves
		/// DataGrid.CurrentPageIndex within its page count; thumbnail mode moves the 1-based
		/// CurrentPage in view state, and any numeric argument returns it to page 1.
		/// </summary>
		private void OnNextImgClICK(object sender, ImageClickEventArgs e)
		{
			string x=((ImageButton)sender).CommandArgument.ToString();
			switch(x)
			{
				case "next":
					if(Request.Cookies["showtype3"].Value=="0")
					{

						if(DataGrid.CurrentPageIndex<DataGrid.PageCount-1)
						{
							DataGrid.CurrentPageIndex+=1;
						}
					}
					else
					{
						if(int.Parse(this.ViewState["CurrentPage"].ToString())<int.Parse(Cache["m_"+path+"TotalPage"].ToString()))
						{
							this.ViewState["CurrentPage"]=int.Parse(this.ViewState["CurrentPage"].ToString())+1;
						}
					}

					break;
				case "prev":
					if(Request.Cookies["showtype3"].Value=="0")
					{
						if(DataGrid.CurrentPageIndex>0)
						{
							DataGrid.CurrentPageIndex-=1;
						}
					}
					else
					{
						if(int.Parse(this.ViewState["CurrentPage"].ToString())>0)
						{
							this.ViewState["CurrentPage"]=int.Parse(this.ViewState["CurrentPage"].ToString())-1;
						}
					}

					break;
				case "last":
					if(Request.Cookies["showtype3"].Value=="0")
					{
						DataGrid.CurrentPageIndex=DataGrid.PageCount-1;
					}
					else
					{
						this.ViewState["CurrentPage"]=Cache["m_"+path+"TotalPage"].ToString();
					}

					break;

				default:
					if(Request.Cookies["showtype3"].Value=="0")
					{
						// In grid mode, a numeric argument is a 0-based index, so "0" shows the
						// first page.
						DataGrid.CurrentPageIndex=System.Convert.ToInt32(x);
					}
					else
					{
						this.ViewState["CurrentPage"]=1;
					}
					break;

			}
			// The cached thumbnail table holds only one page's rows, so after the page number
			// changes it is rebuilt and re-cached before binding.
			if(Request.Cookies["showtype3"].Value!="0")
			{
				showFiles();
				Cache["m_"+path+"tu"]=dtPath;
				Cache["m_"+path+"tuinfo"]=info.Text;
			}
			BindGrid();
			BindIndexValue();

		}

		#region 鼠标经过时，进行表格背景处理. 
		/// <summary>
		/// Runs once per bound item and adds the client-side over(this) hover handlers to every row
		/// bound so far.
		/// </summary>
		private void DataGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			foreach(DataGridItem Item in DataGrid.Items)
			{
				Item.Attributes.Add("onmouseover", "over(this)");
				Item.Attributes.Add("onmouseout", "over(this)");
			}
		}
		#endregion
	}
}

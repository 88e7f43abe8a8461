/*
 * Code-behind for a page that lists files other users have shared and that the current viewer may
 * see, with filters for a friend, two linked category lists and a file-name keyword. Page_Load
 * fills the drop-downs on the first request and keeps the user name, sort column, sort direction,
 * page size and page number in ViewState so they survive postbacks. Each event handler updates
 * that state and calls BindGrid, which rebuilds the SQL filter and hands it to
 * StoreProcedure.PageNation to fill the grid and pager. The grid's markup calls the public Show*
 * helpers to turn each row's fields into HTML.
 */
using System.IO;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Wuqi.Webdiyer;
using Webdisk.Model;
using Level = Webdisk.DAL.Level;

namespace Webdisk
{
	public class allshare : System.Web.UI.Page
	{
		#region 页面及控件初始化
		protected void Page_Load(object sender, System.EventArgs e)
		{
			#region 权限验证
			// Level.GetLoginInfo runs on every request except those that carry a "trans"
			// parameter.
			if(Request["trans"]==null)
			{
				Level.GetLoginInfo();
			}
			#endregion
			if(!Page.IsPostBack)
			{
				if(Session["username"]==null)
				{
					// An empty name marks an anonymous visitor: the friend list stays unfilled and
					// grid column 5 is hidden further down.
					ViewState["username"]="";
				}
				else
				{
					ViewState["username"]=Session["username"].ToString();
					DataSet ds=usd.MyFriendAll(ViewState["username"].ToString());
					friend.DataSource = ds.Tables[0].DefaultView;
					friend.DataTextField = "friendname";
					friend.DataValueField = "friendname";
					friend.DataBind();
					// The entry inserted at index 0 is the one BindGrid treats as "no friend
					// filter".
					friend.Items.Insert(0,xml.GetStr("allfolder/Notspecified"));
				}
				//把附加信息存入ViewState,以防跳页
				ViewState["Sort1"] = "id";
				ViewState["Sort2"] = "DESC";
				ViewState["where"]="";
				// Config.linecount must parse as an int, or int.Parse throws here.
				ViewState["pagesize"] = int.Parse(Config.linecount);
				ViewState["pageno"] = 1;
				//绑定下拉菜单中的数据
				DataSet ds1=kd.Kind1All();
				kind1.DataSource=ds1.Tables[0].DefaultView;
				kind1.DataTextField="kind";
				kind1.DataValueField="id";
				kind1.DataBind();
				kind1.Items.Insert(0,xml.GetStr("allfolder/All"));
				ds1.Dispose();
				//显示下拉菜单中相应值
				if(Request.QueryString["friend"]!=null)
				{
					if(Tools.SqlFilter(Request.QueryString["friend"].ToString())!="")
					{
						try
						{
							// Assigning a value that is not in the list throws, so the catch
							// reports that this friend's files can't be viewed instead of failing
							// the page.
							this.friend.SelectedValue=Tools.SqlFilter(Request.QueryString["friend"].ToString());
						}
						catch
						{
							Tools.info(Tools.SqlFilter(Request.QueryString["friend"].ToString())+xml.GetStr("allshare/notview"),0,"");
						}
					}
				}
				if(Request["kind1"]!=null)
				{
					if(Request["kind1"].ToString()!="")
					{
						kind1.SelectedValue=Request["kind1"].ToString();
						// kind2 must be refilled for the chosen kind1 before kind2.SelectedValue
						// can be set from the request below.
						kind2.Items.Clear();
						DataSet ds2=kd.Kind2All(kind1.SelectedValue);
						kind2.DataSource = ds2.Tables[0].DefaultView;
						kind2.DataTextField = "rootkind1";
                        kind2.DataValueField = "rootkind3";
						kind2.DataBind();
						kind2.Items.Insert(0,xml.GetStr("allfolder/All"));
						ds2.Dispose();
						BindGrid();
						if(Request["kind2"]!=null)
						{
							if(Request["kind2"].ToString()!="")
							{
								kind2.SelectedValue=Request["kind2"].ToString();
							}
						}
					}
				}
				// Binds again, this time with any kind2 selection from the request applied.
				BindGrid();
				if(ViewState["username"].ToString()=="")
				{
					this.DataGrid.Columns[5].Visible=false;
				}
			}
		}
		#endregion

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);			
		}		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.friend.SelectedIndexChanged += new System.EventHandler(this.Pager_SelectedIndexChanged);
			this.kind1.SelectedIndexChanged += new System.EventHandler(this.kind1_SelectedIndexChanged);
			this.kind2.SelectedIndexChanged += new System.EventHandler(this.kind2_SelectedIndexChanged);
			this.DataGrid.SortCommand+=new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
			this.DataGrid.ItemDataBound+=new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
			this.Submit2.ServerClick += new System.EventHandler(this.kind2_SelectedIndexChanged);
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region 排序
		private void DataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			// The first else pairs with the inner if, so clicking the current column toggles ASC
			// and DESC, while a new column starts at ASC.
			if(ViewState["Sort1"].ToString() == e.SortExpression)
				if(ViewState["Sort2"].ToString() == "ASC")
				{
					ViewState["Sort2"] = "DESC";
				}
			else
			{
				ViewState["Sort2"] = "ASC";
			}
			else
			{
				ViewState["Sort1"] = e.SortExpression;
				ViewState["Sort2"] = "ASC";
			}
			BindGrid();
		}
		#endregion

		#region 显示文件类型的图标
		/// <summary>
		/// Returns an img tag for the extension: "pdf" gives filetype/pdf.gif if "pdf" occurs
		/// anywhere in Config.Filetype; an empty or unlisted extension gives unknown.gif.
		/// </summary>
		public string ShowType(string ext)
		{
			ext=ext.Trim();
			switch(ext)
			{
				case "":
					return "<img src=filetype/unknown.gif>";
				default:
					if(Config.Filetype.IndexOf(ext.ToLower(),0,Config.Filetype.Length)>=0)
						return "<img src=filetype/"+ext+".gif>";
					else
						return "<img src=filetype/unknown.gif>";
			}
		}
		#endregion

		#region 文件名转换字符
		/// <summary>
		/// Builds the HTML for the file-name cell: a featured or pinned icon, the name as a
		/// download or shortcut link, an optional viewer link, and the note in grey.
		/// </summary>
		public string ShowFileName(string str,string path,string top,string good,string note)
		{
			string sz = "";
			string s="";
			str=str.Trim();
			string h=HttpUtility.HtmlEncode(str);
			switch(good)
			{
				case "1":
					sz = "<img src='pics/jhinfo.gif' border=0>&nbsp";
					s="<font color=red>"+h+"</font>";
					break;
			}
			if(s=="")
			{
				s=h;
			}
			if(top=="1")
			{
				// Runs after the good check, so the top icon replaces the featured icon, while the
				// red name is kept.
				sz = "<img src='pics/top.gif' border=0>&nbsp";
			}
			string ss=s;
			string t="";
			bool link=true;
			// Takes the lower-cased text after the last dot: "Report.TXT" gives "txt". With no dot
			// LastIndexOf is -1, so the whole lower-cased name becomes ext.
			string ext=str.ToLower().Substring(str.LastIndexOf(".")+1,str.Length-(str.LastIndexOf(".")+1));
			string ff="";
            // Each later matching type check overwrites ff, so picture beats media, which beats
            // edit.
            if(ext!="" && -1 < Config.Editfiletype.IndexOf(ext, 0, Config.Editfiletype.Length))
			{
				ff="<a href='show.aspx?type=4&filename="+Server.UrlEncode(str)+"&filepath="+Server.UrlEncode(path+"/"+str)+"&GUID="+Tools.Encrypt(ViewState["username"].ToString(),Tools.Key)+"' title='"+xml.GetStr("allshare/View")+" "+h+" ' target='_blank'><img src='pics/edit.gif' border=0></a>";
			}
            if (-1 < Config.Playfiletype.IndexOf(ext, 0, Config.Playfiletype.Length))
            {//输出为多媒体的链接
                // show.aspx gets type 3 for swf, 5 for extensions starting with "rm" and 2 for
                // other media.
                if (ext == "swf")
                {
                    ff = "<a href='show.aspx?type=3&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path + "/" + str) + "&GUID=" + Tools.Encrypt(ViewState["username"].ToString(), Tools.Key) + "' title='" + xml.GetStr("allshare/multimedias") + " " + h + " ' target='_blank'><img src='pics/music.gif' border=0></a>";
                }
                else if (ext.StartsWith("rm"))
                {
                    ff = "<a href='show.aspx?type=5&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path + "/" + str) + "&GUID=" + Tools.Encrypt(ViewState["username"].ToString(), Tools.Key) + "' title='" + xml.GetStr("allshare/multimedias") + " " + h + " ' target='_blank'><img src='pics/music.gif' border=0></a>";
                }
                else
                {
                    ff = "<a href='show.aspx?type=2&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path + "/" + str) + "&GUID=" + Tools.Encrypt(ViewState["username"].ToString(), Tools.Key) + "' title='" + xml.GetStr("allshare/multimedias") + " " + h + " ' target='_blank'><img src='pics/music.gif' border=0></a>";
                }
            }
            if (-1 < Config.Picfiletype.IndexOf(ext, 0, Config.Picfiletype.Length))
            {//输出为图片的链接
                ff = "<a href='show.aspx?type=1&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path + "/" + str) + "&GUID=" + Tools.Encrypt(ViewState["username"].ToString(), Tools.Key) + "' target='_blank' title='" + xml.GetStr("allshare/seeimages") + " " + h + " '><img src='pics/gif.gif' border=0></a>";
                // Picture files also get hover handlers on the name link that call the client
                // show() with a ContentPane.aspx preview address.
                t = " onmousemove=show(this.tips,1,'ContentPane.aspx?see=1&down=ok&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path + str) + "&GUID=" + Tools.Encrypt(ViewState["username"].ToString(), Tools.Key) + "') onmouseout=show(this.tips,0) tips='" + h + "'";
            }
			switch(ext)
			{
				case "url":
					if(File.Exists( Other.GetPath(path+"/"+str))==true)
					{
						StreamReader reader = new StreamReader(Other.GetPath(path+"/"+str),System.Text.Encoding.GetEncoding(xml.GetCode()));
						string content=reader.ReadToEnd();
						// Only a .url file whose content has "URL=" after position 0, and whose
						// target ContentPane.ShortcutUrl can read, links to that target;
						// link=false then skips the download link.
						if(content.IndexOf("URL=")>0 && ContentPane.ShortcutUrl(content)!=null)
						{
							ss="<a href=\""+HttpUtility.HtmlAttributeEncode(ContentPane.ShortcutUrl(content))+"\" target=_blank>"+ss+"</a>";
							link=false;
						}
						reader.Close();
					}
					break;
			}
			if(link)
			{
				// Downmode "1" routes downloads through ContentPane.aspx; otherwise the link
				// points straight at Config.Userpath plus the path.
				if(Config.Downmode == "1")
				{
					ss="<a"+t+" href='ContentPane.aspx?down=ok&filename="+Server.UrlEncode(str)+"&filepath="+Server.UrlEncode(path+str)+"&GUID="+Tools.Encrypt(ViewState["username"].ToString(),Tools.Key)+"'>"+ss+"</a>";
				}
				else
				{
					ss="<a"+t+" href=\""+HttpUtility.HtmlAttributeEncode(Config.Userpath+path+str)+"\" target=_blank>"+ss+"</a>";
				}
			}
			return sz+ss+ff+"&nbsp;<font color=#7F7F7F>"+HttpUtility.HtmlEncode(note)+"</font>";
		}
		#endregion

		#region 显示文件大小
		/// <summary>
		/// Chooses the unit by thresholds: 1024 stays "1024 Byte", 1536 gives 1536/1024.0 = "1.5
		/// KB", and values above 1073741824 are shown in GB. Convert.ToInt32 throws on text that is
		/// not a number.
		/// </summary>
		public string ShowSize(string FileSize)
		{
			int FileBytes=Convert.ToInt32(FileSize);
			if (FileBytes <= 1024)
			{
				return FileBytes +" Byte";
			}
			else if (FileBytes > 1024 && FileBytes <= 1048576)
			{
				return System.Math.Round(FileBytes/1024.0,2) +" KB";
			}
			else if (FileBytes > 1048576 && FileBytes <= 1073741824)
			{
				return System.Math.Round(FileBytes/1048576.0,2) +" MB";
			}
			else 
			{
				return System.Math.Round(FileBytes/1073741824.0,2) +" GB";
			}
		}
		#endregion

		#region 显示所在目录
		public string ShowOther(string other)
		{
			// Returns a folder link only if the path holds at least two slashes: "/a/b" has first
			// and last slash at 0 and 2, while "/a" and "a" return "".
			if(other.IndexOf("/")!=other.LastIndexOf("/"))
			{
				return "<a href='ContentPane.aspx?Path="+HttpUtility.HtmlAttributeEncode(other)+"' target=_blank>"+xml.GetStr("allshare/directories")+"</a>";
			}
			return "";
		}
		#endregion

		
		#region 翻页
		private void Pager_PageChanged(Object Sender,PageChangedEventArgs e)
		{
			ViewState["pageno"] = e.NewPageIndex;
			BindGrid();		
		}
		#endregion

		#region 数据绑定
		/// <summary>
		/// Rebuilds the filter each time from the controls and request, stores it in
		/// ViewState["where"] and passes it to PageNation together with a matching count(id) query
		/// on the same filter.
		/// </summary>
		public void BindGrid()
		{
			string friendWhere="";
			string searchWhere="";
			// The index-0 entry, "0" and the "All" string all leave friendWhere empty; any other
			// value limits rows to that owner.
			if(friend.SelectedValue==xml.GetStr("allfolder/Notspecified"))
			{
				friendWhere="";
			}
			else if(friend.SelectedValue=="0")
			{
				
			}
			else if(friend.SelectedValue==xml.GetStr("allfolder/All"))
			{

			}
			else
			{
				friendWhere=" and username='"+friend.SelectedValue.Replace("'","''")+"'";
			}
			if(key.Value!="")
			{
				searchWhere=" and filename like '%"+Tools.SqlFilter(key.Value)+"%'";
			}
			if(Request["user"]!=null)
			{
				if(Request["user"].ToString()!="")
				{
					searchWhere+=" and username='"+Tools.SqlFilter(Request["user"].ToString())+"'";
				}
			}
            // Rows with an OpenPass or with no FileName are left out. share '2' is visible to all;
            // '3' only when ShareSee contains the viewer's name followed by a comma; '1' only when
            // the owner's Friend table lists the viewer.
            ViewState["where"] = "((OpenPass is null) or (OpenPass='')) and  (FileName<>'') and (not FileName is null)" + friendWhere + searchWhere + " and ((share='2') or ((share='3') and (ShareSee like '%" + ViewState["username"].ToString().Replace("'", "''") + ",%')) or ((share='1') and (select count(id) from Friend where Friend.UserName=AllPath.UserName and FriendName='" + ViewState["username"].ToString().Replace("'", "''") + "')>0))";
			
			if(kind1.SelectedValue==xml.GetStr("allfolder/All"))
			{//没选
				
			}
			else
			{
				if(kind1.SelectedValue!="")
				{
					long kind2ID;
					// If kind2 is "All", empty or not a number, every subcategory of kind1 is
					// matched through GetKind2ID; otherwise only the parsed id is.
					if(kind2.SelectedValue==xml.GetStr("allfolder/All") || kind2.SelectedValue=="" || !long.TryParse(kind2.SelectedValue.Trim(),out kind2ID))
					{//全分类
						ViewState["where"]=ViewState["where"]+" and kind in ("+kd.GetKind2ID(kind1.SelectedValue)+")";
					}
					else
					{
						ViewState["where"]=ViewState["where"]+" and kind="+kind2ID.ToString();
					}
				}
			}
			// Rows are ordered by [top] and good descending first, then by the ViewState sort
			// column and direction.
			Webdisk.DAL.StoreProcedure.PageNation(DataGrid,Pager,"AllPath",(int)ViewState["pagesize"],(int)ViewState["pageno"],ViewState["where"].ToString(),usd.GetAllCount("select count(id) from allpath where "+ViewState["where"].ToString()),(string)ViewState["Sort1"],(string)ViewState["Sort2"],"order by [top] desc,good desc,","FileName,UserName,FileSize,FileExt,LastTime,Postion,[top],good,note");
		}
		#endregion

		#region 类型1和类型2联动的响应
		/// <summary>
		/// Refills kind2 with the subcategories of the new kind1, puts "All" first and rebinds the
		/// grid.
		/// </summary>
		private void kind1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			kind2.Items.Clear();
			DataSet ds=kd.Kind2All(kind1.SelectedValue);
			kind2.DataSource = ds.Tables[0].DefaultView;
			kind2.DataTextField = "rootkind1";
            kind2.DataValueField = "rootkind3";
			kind2.DataBind();
			kind2.Items.Insert(0,xml.GetStr("allfolder/All"));
			ds.Dispose();
			BindGrid();
		}
		#endregion

		/// <summary>
		/// Changing the friend filter returns to page 1 before rebinding, so the page number stays
		/// within the new result set.
		/// </summary>
		private void Pager_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ViewState["pageno"]=1;
			BindGrid();
		}

		/// <summary>
		/// Shared by kind2 changes and the Submit2 button, so a keyword search also starts from
		/// page 1.
		/// </summary>
		private void kind2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ViewState["pageno"]=1;
			BindGrid();
		}

		/// <summary>
		/// Provides the friend list and the row count used by BindGrid.
		/// </summary>
		private Webdisk.DAL.User usd=new Webdisk.DAL.User();
		
		#region 鼠标变色
		/// <summary>
		/// Gives every row already in DataGrid.Items mouseover and mouseout handlers that both call
		/// the client function over(this).
		/// </summary>
		private void DataGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			foreach (DataGridItem ctr in DataGrid.Items)
			{
				ctr.Attributes.Add("onmouseover","over(this)");
				ctr.Attributes.Add("onmouseout","over(this)");
			}
		}
		#endregion

		/// <summary>
		/// Provides the category lists and the kind2 ids that BindGrid filters on.
		/// </summary>
		private Webdisk.DAL.Kind kd=new Webdisk.DAL.Kind();
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.HtmlControls.HtmlInputText key;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.DropDownList friend;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		protected System.Web.UI.WebControls.DropDownList kind2;
		protected System.Web.UI.WebControls.DropDownList kind1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
		
		
	}
}

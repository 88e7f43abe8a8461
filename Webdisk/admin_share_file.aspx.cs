/*
 * Lists every shared file record from the allpath table in an admin grid, with paging, sorting, a
 * filename search and bulk actions on the checked rows. The query filter, sort column, sort
 * direction, page size and page number are kept in ViewState, and each handler changes one of them
 * and then calls BindGrid to rebuild the filter and reload the grid. The bulk buttons read row ids
 * from the HdnSelectedValues hidden field, run one SQL statement per id, rebind and write an admin
 * log entry. The same page also serves file downloads when it is requested with down=ok, and
 * ShowFileName produces the per-row links that point back to that path.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using Webdisk.DAL;

namespace Webdisk
{
	/// <summary>
	/// admin_share_file 的摘要说明。
	/// </summary>
	public class admin_share_file : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.TextBox key;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		protected System.Web.UI.WebControls.Button btnlock;
		protected System.Web.UI.WebControls.Button btnunlock;
		protected System.Web.UI.WebControls.Button btnmark;
		protected System.Web.UI.WebControls.Button btnunmark;
		protected System.Web.UI.WebControls.Button btndelete;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected System.Web.UI.WebControls.Button btndel;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The permission check runs only when the session value is non-empty, and it ends the
			// response when "c2" is absent from that value.
			if (Session["adminabcdflag"]!=null && Session["adminabcdflag"].ToString()!="")
			{
				if (Session["adminabcdflag"].ToString().IndexOf("c2")==-1)
				{
					Response.Write(xml.GetStr("admin/notauthorized"));
					Response.End();
				}
			}

			if (!IsPostBack)
			{
				ViewState["Sort1"]="id";
				ViewState["Sort2"]="DESC";
				ViewState["where"]="";
				// int.Parse throws if Config.linecount is not a whole number, so the first load of
				// the page fails on a bad setting.
				ViewState["pagesize"]=int.Parse(Config.linecount);
				ViewState["pageno"]=1;
				BindGrid();
			}

			// This branch sits outside the IsPostBack test, so a download runs on any request that
			// carries down=ok.
			if (DBUtility.Tools.SqlFilter(Request["down"])=="ok")
			{
				// Removing ".." from the request path happens before Other.GetPath maps it to a
				// disk location.
				string filePath=DBUtility.Tools.SqlFilter(Request["filePath"].ToString()).Replace("..","");
				if(false==File.Exists(Other.GetPath(filePath)))
				{
					DBUtility.Tools.info(xml.GetStr("admin_share_file/notexist"),0,"");
				}
				else
				{
					// With see present the file goes through DownFile, which the image hover
					// preview uses; otherwise ResponseFile is passed 1024*100 = 102400 as its last
					// argument.
					if (Request.QueryString["see"]!=null)
					{
						DBUtility.IOTools.DownFile(Other.GetPath(filePath));
					}
					else
					{							
						DBUtility.IOTools.ResponseFile(this.Page.Request, this.Page.Response,filePath,Other.GetPath(filePath), 1024*100);
					}
				}
			}
		}

		/// <summary>
		/// Maps the share code "1", "2" or "3" to its localized label, and returns an empty string
		/// for any other value.
		/// </summary>
		public string showtype(string str)
		{
			switch (str)
			{
				case "1":
					return xml.GetStr("admin_share_file/Visibletobuddies");
				case "2":
					return xml.GetStr("admin_share_file/all");
				case "3":
					return xml.GetStr("admin_share_file/specified");
			}
			return "";
		}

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
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_Sort);
			this.Pager.PageChanged+=new Wuqi.Webdiyer.PageChangedEventHandler(Pager_PageChanged);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.btnlock.Click += new System.EventHandler(this.btnlock_Click);
			this.btnunlock.Click += new System.EventHandler(this.btnunlock_Click);
			this.btnmark.Click += new System.EventHandler(this.btnmark_Click);
			this.btnunmark.Click += new System.EventHandler(this.btnunmark_Click);
			this.btndelete.Click += new System.EventHandler(this.btndelete_Click);
			this.btndel.Click += new System.EventHandler(this.btndel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Clicking the column that is already sorted flips the direction, and clicking a new
		/// column starts at ASC. For example, id DESC followed by a click on id gives id ASC, and a
		/// later click on FileName gives FileName ASC.
		/// </summary>
		private void DataGrid_Sort(object sender, DataGridSortCommandEventArgs e)
		{
			if (ViewState["Sort1"].ToString()==e.SortExpression)
			{
				if (ViewState["Sort2"].ToString()=="ASC")
				{
					ViewState["Sort2"]="DESC";
				}
				else
				{
					ViewState["Sort2"]="ASC";
				}
			}
			else
			{
				ViewState["Sort1"]=e.SortExpression;
				ViewState["Sort2"]="ASC";
			}
			BindGrid();
		}

		private void Pager_PageChanged(object src,Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			ViewState["pageno"]=e.NewPageIndex;
			BindGrid();
		}

		
		/// <summary>
		/// The search goes back to page 1 so that a smaller result set is not asked for a page past
		/// its end.
		/// </summary>
		private void Button2_Click(object sender, System.EventArgs e)
		{
			ViewState["pageno"]=1;
			BindGrid();
		}

		Webdisk.DAL.Admin admin=new Webdisk.DAL.Admin();
        Webdisk.DAL.User user = new Webdisk.DAL.User();
		/// <summary>
		/// The filter is rebuilt from scratch on every call, so the request path and the search box
		/// decide it each time. The base condition keeps rows whose share value is non-null, not
		/// '0' and not empty, and whose FileName is non-empty. For example, key "rep" with path
		/// "/docs" gives the base condition and filename like '%rep%' and username='…' and postion
		/// like '/docs%'.
		/// </summary>
		public void BindGrid()
		{
			ViewState["where"]="";
			if (Request["path"]!=null) //用户模式
			{
				if (Request["path"].ToString()!="")
				{
					ViewState["where"]=" and username='" + Request["username"].ToString().Replace("'","''") + "' and postion like'" +Request["path"].ToString().Replace("'","''")+"%'";
				}
			}

			if (this.key.Text!="")
			{
				ViewState["where"]="((not share is null) and (share<>'0') and (share<>''))" + " and FileName<>'' and filename like '%" + this.key.Text.Replace("'","''") + "%' and not FileName is null" +ViewState["where"].ToString();
			}
			else
			{
				ViewState["where"]="((not share is null) and (share<>'0') and (share<>''))" + " and FileName<>'' and not FileName is null" + ViewState["where"].ToString();
			}
			
			// The count query uses the same filter as the page query, so the pager's total matches
			// the rows it pages through.
			Webdisk.DAL.StoreProcedure.PageNation(DataGrid, Pager, "AllPath", int.Parse(ViewState["pagesize"].ToString()), int.Parse(ViewState["pageno"].ToString()), ViewState["where"].ToString(),user.GetAllCount("select count(id) from allpath where " + ViewState["where"].ToString()), ViewState["Sort1"].ToString(), ViewState["Sort2"].ToString(), "order by ", "Postion,FileName,Share,username,id,[top],good,note");
			// The selection is cleared after each rebind because the ids it held may no longer be
			// on the page.
			HdnSelectedValues.Value="";
		}

		public string showtop(string str)
		{ 
			if (str=="1")
			{
				return "√";
			}
			return "";
		
		}

		private void btnlock_Click(object sender, System.EventArgs e)
		{
			// Counting starts at index 1, so the first element of the split is skipped. For
			// example, ",12,15" splits into "", "12" and "15", and only 12 and 15 are updated.
			// Only entries made up entirely of digits reach the SQL.
			string []s=HdnSelectedValues.Value.Split(',');

			for(int i=1; i<s.Length; i++)
			{
				if(Regex.IsMatch(s[i], @"^\d+$"))
				{
					user.ExeSql("update allpath set [top]='1' where id=" + s[i]);
				}
			}

		BindGrid();
		admin.WriteLog(xml.GetStr("admin_share_file/Allsharing"),xml.GetStr("admin_share_file/Makelock"));
		}
		

		private void btnunlock_Click(object sender, System.EventArgs e)
		{
			// An empty field splits into a single element, so the loop below would not run even
			// without this test.
			if(HdnSelectedValues.Value!="")
			{
			string []s=HdnSelectedValues.Value.Split(',');

			for(int i=1; i<s.Length; i++)
			{
				if(Regex.IsMatch(s[i], @"^\d+$"))
				{

					user.ExeSql("update allpath set [top]='0' where id=" + s[i]);
				}
						
			}
			}

		BindGrid();
		admin.WriteLog(xml.GetStr("admin_share_file/Allsharing"),xml.GetStr("admin_share_file/Removelock"));
		}

		
	
		private void btnmark_Click(object sender, System.EventArgs e)
		{
			string []s=HdnSelectedValues.Value.Split(',');

			for(int i=1; i<s.Length; i++)
			{
				if(Regex.IsMatch(s[i], @"^\d+$"))
				{
					user.ExeSql("update allpath set good='1' where id=" + s[i]);
				}
			}


		BindGrid();
		admin.WriteLog(xml.GetStr("admin_share_file/Allsharing"),xml.GetStr("admin_share_file/Make"));
		}

		private void btnunmark_Click(object sender, System.EventArgs e)
		{
			string []s=HdnSelectedValues.Value.Split(',');

			for(int i=1; i<s.Length; i++)
			{
				if(Regex.IsMatch(s[i], @"^\d+$"))
				{

					user.ExeSql("update allpath set good='' where id=" + s[i]);
				}
			}

		BindGrid();
		admin.WriteLog(xml.GetStr("admin_share_file/Allsharing"),xml.GetStr("admin_share_file/Remove"));
		}

		private void btndelete_Click(object sender, System.EventArgs e)
		{
			string []s=HdnSelectedValues.Value.Split(',');

			for(int i=1; i<s.Length; i++)
			{
				if(Regex.IsMatch(s[i], @"^\d+$"))
				{
					user.ExeSql("delete from allpath where id=" + s[i]);
				}
			}

			BindGrid();
			admin.WriteLog(xml.GetStr("admin_share_file/Allsharing"),xml.GetStr("admin_share_file/Cancel"));
		}

		private void btndel_Click(object sender, System.EventArgs e)
		{
			string []s=HdnSelectedValues.Value.Split(',');

			Webdisk.DAL.AllPath ss=new Webdisk.DAL.AllPath();

			for(int i=1; i<s.Length; i++)
			{
				if(Regex.IsMatch(s[i], @"^\d+$"))
				{
				// ss.DelFile is called with the id before that id's row is deleted.
				ss.DelFile(s[i]);
				user.ExeSql("delete from allpath where id=" + s[i]);
				}
				}
                
			BindGrid();
			admin.WriteLog(xml.GetStr("admin_share_file/Allsharing"),xml.GetStr("admin_share_file/Delete"));
		}

		/// <summary>
		/// Returns a name link, an optional preview icon link and the HTML-encoded note in grey.
		/// The extension is the lowercased text after the last dot. For example, "Report.PDF" gives
		/// "pdf", and a name without a dot gives the whole name.
		/// </summary>
		public string ShowFileName(string str,string path,string note)
		{
			string filetype=""; string nameLink=""; string viewLink=""; string tips="";

			str=str.Trim();
			nameLink=HttpUtility.HtmlEncode(str);

			//取文件名
			filetype=str.ToLower().Substring(str.LastIndexOf(".")+1,str.Length-(str.LastIndexOf(".")+1));

			//文档
			if (Config.Editfiletype.IndexOf(filetype)>=0 && filetype!="")
			{
				viewLink="<a href='../show.aspx?type=4&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path+"/"+str) + "' title='" + xml.GetStr("admin_share_file/View") + " " + nameLink + " ' target='_blank'><img src='../pics/edit.gif' border=0></a>";
			}

			//音乐
			if (Config.Playfiletype.IndexOf(filetype)>=0)
			{
				// The show.aspx type is 3 for swf, 5 for any extension beginning with "rm", and 2
				// for other playable types.
				switch (filetype)
				{
					case"swf":
						viewLink="<a href='../show.aspx?type=3&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path+"/"+str) + "' title='" + xml.GetStr("admin_share_file/Viewmultimedias") +" " + nameLink + " ' target='_blank'><img src='../pics/music.gif' border=0></a>";
						break;
					default:
						if (filetype.StartsWith("rm"))
						{
							viewLink="<a href='../show.aspx?type=5&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path+"/"+str) + "' title='" + xml.GetStr("admin_share_file/Viewmultimedias") + " " + nameLink + " ' target='_blank'><img src='../pics/music.gif' border=0></a>";
						}
						else
						{
							viewLink="<a href='../show.aspx?type=2&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path+"/"+str) + "' title='" + xml.GetStr("admin_share_file/Viewmultimedias") +" "+ nameLink + " ' target='_blank'><img src='../pics/music.gif' border=0></a>";
						}
						break;

				}
			}

			//图片
			if (Config.Picfiletype.IndexOf(filetype)>=0)
			{
				viewLink="<a href='../show.aspx?type=1&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path+"/"+str) + "' target='_blank' title='" + xml.GetStr("admin_share_file/images") + " " + nameLink + " '><img src='../pics/gif.gif' border=0></a>";
				// The hover tip loads the image through this page's down=ok and see=1 branch in
				// Page_Load.
				tips=" onmousemove=show(this.tips,1,'admin_share_file.aspx?see=1&down=ok&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path+str) + "') onmouseout=show(this.tips,0) tips='" + nameLink + "'";
			}

			//网址
			if (filetype=="url" && File.Exists(Other.GetPath(path+"/"+str)))
			{
				System.IO.StreamReader sr=null;
				string readcontent=null;
				sr=new System.IO.StreamReader(Other.GetPath(path+"/"+str),System.Text.Encoding.GetEncoding(xml.GetCode()));

				readcontent=sr.ReadToEnd();
			
				// The link is built only when "URL=" is found after the first character of the
				// file.
				if (readcontent.IndexOf("URL=")>0)
				{
					//只链接 http、https、ftp、mailto 地址
					string url=ContentPane.ShortcutUrl(readcontent);
					if (url!=null)
					{
						nameLink="<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" target=_blank>"+nameLink+"</a>";
					}
				}
				sr.Close();
			}

			// Download mode "1" sends the link through this page's download branch. Any other mode
			// links straight to the file under Config.Userpath.
			if (Config.Downmode=="1")
			{
				nameLink="<a" + tips + " href='admin_share_file.aspx?down=ok&filename=" + Server.UrlEncode(str) + "&filepath=" + Server.UrlEncode(path+str) + "'>" + nameLink + "</a>";
			}
			else
			{
				nameLink="<a" + tips + " href=\"" + HttpUtility.HtmlAttributeEncode(Config.Userpath + path + str) + "\" target=_blank>" + nameLink + "</a>";
			}

			return nameLink+viewLink+"&nbsp;<font color=#7F7F7F>"+HttpUtility.HtmlEncode(note)+"</font>";
		}

		
	}
}

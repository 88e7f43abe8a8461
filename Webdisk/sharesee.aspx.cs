/*
 * Shows the signed-in user's shared entries from the AllPath table in a paged, sortable grid, and
 * lets the user re-share them, remove them, or set the usertop and usergood marks on them. View
 * state holds the page's state between postbacks: type (directory rows when "1", file rows
 * otherwise), sort column and direction, page size, page number and the filter. Every handler
 * changes the table or view state and then calls BindGrid to rebuild the grid. Selections come
 * from HdnSelectedValues as a comma-separated list of full paths. The re-share actions put paths
 * in Session under "sharecount" and "s1".."sN", then Server.Transfer to share.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Timers;
using Microsoft.Win32;
using Scripting;
using Webdisk.DAL;
using Webdisk.Model;
using Webdisk.DBUtility;
using Level = Webdisk.DAL.Level;


namespace Webdisk
{
	/// <summary>
	/// sharesee 的摘要说明。
	/// </summary>
	public class sharesee : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button3;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		User u=new User();
		protected System.Web.UI.HtmlControls.HtmlInputButton top;
		protected System.Web.UI.HtmlControls.HtmlInputButton untop;
		protected System.Web.UI.HtmlControls.HtmlInputButton good;
		protected System.Web.UI.HtmlControls.HtmlInputButton ungood;

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
			ViewStateUserKey = Session.SessionID;//防止CSRF攻击
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.DataGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_Edit);
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_Sort);
			this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_Delete);
			this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Submit1.ServerClick += new System.EventHandler(this.Button1_Click);
			this.Button3.ServerClick += new System.EventHandler(this.Button3_Click);
			this.top.ServerClick += new System.EventHandler(this.top_ServerClick);
			this.untop.ServerClick += new System.EventHandler(this.untop_ServerClick);
			this.good.ServerClick += new System.EventHandler(this.good_ServerClick);
			this.ungood.ServerClick += new System.EventHandler(this.ungood_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Doubles each single quote so the value can sit inside a single-quoted SQL literal, e.g.
		/// O'Neil becomes O''Neil; null is returned unchanged.
		/// </summary>
		private static string SqlText(string value)
		{
			if(value==null)
			{
				return value;
			}
			return value.Replace("'","''");
		}

		/// <summary>
		/// Level.GetLoginInfo runs on every request. View state is seeded only on the first load;
		/// postbacks rely on the values it carried over.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			if(Page.IsPostBack==false)
			{
				if(Request["type"]!=null&&Request["type"].ToString()!="")
				{
					this.ViewState["type"]=Request["type"].ToString();
				}
				else
				{
					// With no type in the request, the page defaults to directory rows.
					this.ViewState["type"]="1";
				}
				this.ViewState["Sort1"]="id";
				this.ViewState["Sort2"]="DESC";
				this.ViewState["where"]="";
				// Config.linecount must parse as an integer, or int.Parse throws here.
				this.ViewState["pagesize"]=int.Parse(Config.linecount);
				this.ViewState["pageno"]=1;
				BindGrid();
			}
		}
		public void BindGrid()
		{
			if(this.ViewState["type"].ToString()=="1")
			{
				// The filter is rebuilt on each bind, so the empty "where" set at load never
				// reaches a query. Share must be non-null and neither '0' nor ''. Type "1" keeps
				// rows with no FileName, which are directory shares.
				this.ViewState["where"]="username='"+SqlText(Session["username"].ToString())+"' and ((not share is null) and (share<>'0') and (share<>'') and FileName is null)";
			}
			else
			{
				// Any type other than "1" keeps rows that have a FileName, which are file shares.
				this.ViewState["where"]="username='"+SqlText(Session["username"].ToString())+"' and ((not share is null) and (share<>'0') and (share<>'') and not FileName is null)";
			}
			// The total row count is queried separately with the same filter so the pager can size
			// itself. Sort column and direction come from view state.
			StoreProcedure.PageNation(DataGrid,Pager,"AllPath",int.Parse(this.ViewState["pagesize"].ToString()),int.Parse(this.ViewState["pageno"].ToString()),this.ViewState["where"].ToString(),u.GetAllCount("select count(id) from AllPath where " + this.ViewState["where"].ToString()),this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","Postion,DirName,FileName,OpenPass,Share,AddFile,EditFile,DelFile,UserTop,UserGood");
			// Clears the selection so a later postback does not act on rows picked before this
			// rebind.
			HdnSelectedValues.Value="";
		}
		//排序
		private void DataGrid_Sort(Object sender,DataGridSortCommandEventArgs e) 
		{
			// Clicking the current sort column toggles its direction, and any other column starts
			// ascending. Example: id DESC, then click id, gives id ASC; click DirName next and it
			// becomes DirName ASC.
			if(this.ViewState["Sort1"].ToString()==e.SortExpression)
			{
				if(this.ViewState["Sort2"].ToString()=="ASC")
				{
					this.ViewState["Sort2"]="DESC";
				}
				else
				{
					this.ViewState["Sort2"]="ASC";
				}
			}
			else
			{
				this.ViewState["Sort1"]=e.SortExpression;
				this.ViewState["Sort2"]="ASC";
			}
			BindGrid();
		}
		private void DataGrid_Delete(Object sender,DataGridCommandEventArgs e)
		{
			// Cells 1, 2 and 3 hold Postion, DirName and FileName, and an empty cell renders as
			// "&nbsp;". A row with a file name is a file share.
			if(e.Item.Cells[3].Text!="&nbsp;")
			{
				u.ExeSql("delete from AllPath where username='"+SqlText(Session["username"].ToString())+"' and Postion='"+SqlText(e.Item.Cells[1].Text)+"' and DirName='"+SqlText(e.Item.Cells[2].Text)+"' and FileName='"+SqlText(e.Item.Cells[3].Text)+"'");
				// A second pass deletes every row for that file name under the same Postion,
				// whatever its DirName.
				u.ExeSql("delete from AllPath where username='"+SqlText(Session["username"].ToString())+"' and Postion='"+SqlText(e.Item.Cells[1].Text)+"' and FileName='"+SqlText(e.Item.Cells[3].Text)+"'");
			}
			else
			{
				if(e.Item.Cells[2].Text!="&nbsp;")
				{
					// Deletes the directory row and every row beneath it, where Postion starts
					// with Postion+DirName+"/". The mid length adds 1 for that slash: Postion
					// "/a/" with DirName "b" checks the first 5 characters against "/a/b/".
					u.ExeSql("delete from AllPath where username='"+SqlText(Session["username"].ToString())+"' and ((Postion='"+SqlText(e.Item.Cells[1].Text)+"' and DirName='"+SqlText(e.Item.Cells[2].Text)+"') or (mid(Postion,1,"+((e.Item.Cells[1].Text+e.Item.Cells[2].Text).Length+1)+")='"+SqlText(e.Item.Cells[1].Text+e.Item.Cells[2].Text)+"/'))");
				}
				else
				{
					// A row with neither DirName nor FileName is the root share, so every AllPath
					// row of the user is deleted.
					u.ExeSql("delete from AllPath where username='"+SqlText(Session["username"].ToString())+"'");
				}
			}
			// Cache entries keyed by username+Postion, and the same key with "tu", are dropped so
			// they are rebuilt after the change.
			if(Cache[Session["username"].ToString()+e.Item.Cells[1].Text]!=null)
			{
				Cache.Remove(Session["username"].ToString()+e.Item.Cells[1].Text);
			}
			if(Cache[Session["username"].ToString()+e.Item.Cells[1].Text+"tu"]!=null)
			{
				Cache.Remove(Session["username"].ToString()+e.Item.Cells[1].Text+"tu");
			}
			BindGrid();
		}
		public void DataGrid_Edit(object sender,DataGridCommandEventArgs e)
		{
			// ItemCommand fires for every grid command, so only "Edit" is handled here. Deletes go
			// to DataGrid_Delete.
			if(e.CommandName=="Edit")
			{
				if(Cache[Session["username"].ToString()+e.Item.Cells[1].Text]!=null)
				{
					Cache.Remove(Session["username"].ToString()+e.Item.Cells[1].Text);
				}
				if(Cache[Session["username"].ToString()+e.Item.Cells[1].Text+"tu"]!=null)
				{
					Cache.Remove(Session["username"].ToString()+e.Item.Cells[1].Text+"tu");
				}
				if(e.Item.Cells[3].Text.Trim()!="&nbsp;")
				{
					Session["sharecount"]="1";
					// For a file, s1 is its full path, and share.aspx gets the containing folder
					// with a trailing slash.
					Session["s1"]=e.Item.Cells[1].Text+e.Item.Cells[2].Text.Replace("&nbsp;","")+e.Item.Cells[3].Text;
					Server.Transfer("share.aspx?path="+e.Item.Cells[1].Text+e.Item.Cells[2].Text.Replace("&nbsp;","")+"/");
				}
				else
				{
					if(e.Item.Cells[2].Text.Trim()!="&nbsp;")
					{
						Session["sharecount"]="1";
						// A directory gets a trailing slash in both s1 and the path query.
						Session["s1"]=e.Item.Cells[1].Text+e.Item.Cells[2].Text+"/";
						Server.Transfer("share.aspx?path="+e.Item.Cells[1].Text+e.Item.Cells[2].Text+"/");
					}
					else
					{
						Session["sharecount"]="1";
						Session["s1"]="/";
						Server.Transfer("share.aspx?path=/");
					}
				}
			}
		}
		/// <summary>
		/// Any non-empty value returns the localized "Have" text, and an empty value returns
		/// nothing.
		/// </summary>
		public string showpass(string str)
		{
			if(str!="")
			{
				return xml.GetStr("sharesee/Have");
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// Only "1" yields a check mark.
		/// </summary>
		public string show(string str)
		{
			if(str=="1")
			{
				return "√";
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// Maps share codes 1, 2 and 3 to localized labels. Any other code returns an empty string.
		/// </summary>
		public string showtype(string str)
		{
			if(str=="1")
			{
				return xml.GetStr("sharesee/buddies");
			}
			else
			{
				if(str=="2")
				{
					return xml.GetStr("sharesee/everyone");
				}
				else
				{
					if(str=="3")
					{
						return xml.GetStr("sharesee/specifiedpersons");
					}
				}
			}
			return "";
		}
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			// Only the page number changes, so type and sort carry over to the new page.
			this.ViewState["pageno"]=e.NewPageIndex;
			BindGrid();
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			string[] MultiIDs;
			if(HdnSelectedValues.Value!="")
			{
				// The loop starts at index 1, so the first split element is never used and
				// sharecount is Length-1. Example: ",/a,/b.txt" gives 2.
				MultiIDs=HdnSelectedValues.Value.Split(','); 
				Session["sharecount"]=Convert.ToString(MultiIDs.Length-1);
				int i;string dirpath;string filepath;
				for(i=1;i<MultiIDs.Length;i++)
				{
					// An entry with no "." is treated as a directory, and one with a "." as a
					// file. A folder whose name contains a dot therefore takes the file branch.
					if(MultiIDs[i].IndexOf(".")==-1)
					{
						dirpath=MultiIDs[i].Trim();
						// Cuts everything after the last '/', leaving the parent folder with its
						// slash. "/a/b" becomes "/a/", and that folder's cache entries are
						// dropped.
						dirpath=dirpath.Remove(dirpath.LastIndexOf("/")+1,dirpath.Length-dirpath.LastIndexOf("/")-1);
						if(Cache[Session["username"].ToString()+dirpath]!=null)
						{
							Cache.Remove(Session["username"].ToString()+dirpath);
						}
						if(Cache[Session["username"].ToString()+dirpath+"tu"]!=null)
						{
							Cache.Remove(Session["username"].ToString()+dirpath+"tu");
						}
						// Directories are passed on with a trailing slash.
						MultiIDs[i]=MultiIDs[i]+"/";
					}
					else
					{
						filepath=MultiIDs[i].Trim();
						filepath=filepath.Remove(filepath.LastIndexOf("/")+1,filepath.Length-filepath.LastIndexOf("/")-1);
						if(Cache[Session["username"].ToString()+filepath]!=null)
						{
							Cache.Remove(Session["username"].ToString()+filepath);
						}
						if(Cache[Session["username"].ToString()+filepath+"tu"]!=null)
						{
							Cache.Remove(Session["username"].ToString()+filepath+"tu");
						}
					}
					// The root "/" became "//" after the slash was appended, so it is set back.
					if(MultiIDs[i]=="//")
					{
						MultiIDs[i]="/";
					}
					Session["s"+i.ToString()]=MultiIDs[i];
				}
			}
			// The transfer happens even when nothing is selected. The Session values then remain
			// as an earlier request left them.
			Server.Transfer("share.aspx?path=/");
		}

		private void Button3_Click(object sender, System.EventArgs e)
		{
			string[] MultiIDs=null;
			int i;
			if(HdnSelectedValues.Value!="")
			{
				// Refreshes the login info before the deletes, which read the username from
				// Session.
				Level.GetLoginInfo();
				MultiIDs=HdnSelectedValues.Value.Split(','); 
				Session["sharecount"]=Convert.ToString(MultiIDs.Length-1);
				string dirpath;string filepath;
				for(i=1;i<MultiIDs.Length;i++)
				{
					if(MultiIDs[i].IndexOf(".")==-1)
					{
						dirpath=MultiIDs[i].Trim();
						dirpath=dirpath.Remove(dirpath.LastIndexOf("/")+1,dirpath.Length-dirpath.LastIndexOf("/")-1);
						if(Cache[Session["username"].ToString()+dirpath]!=null)
						{
							Cache.Remove(Session["username"].ToString()+dirpath);
						}
						if(Cache[Session["username"].ToString()+dirpath+"tu"]!=null)
						{
							Cache.Remove(Session["username"].ToString()+dirpath+"tu");
						}
						// The root entry removes all of the user's rows.
						if(MultiIDs[i]!="/")
						{
							// Matches the directory row by Postion+DirName, plus any row whose
							// Postion starts with the path and "/". For "/a/b" the first 5
							// characters are compared with "/a/b/".
							u.ExeSql("delete from AllPath where username='"+SqlText(Session["username"].ToString())+"' and ((Postion+DirName='"+SqlText(MultiIDs[i])+"') or (mid(Postion,1,"+(MultiIDs[i].Trim().Length+1)+")='"+SqlText(MultiIDs[i].Trim())+"/'))");
						}
						else
						{
							u.ExeSql("delete from AllPath where username='"+SqlText(Session["username"].ToString())+"'");
						}
					}
					else
					{
						filepath=MultiIDs[i].Trim();
						filepath=filepath.Remove(filepath.LastIndexOf("/")+1,filepath.Length-filepath.LastIndexOf("/")-1);
						if(Cache[Session["username"].ToString()+filepath]!=null)
						{
							Cache.Remove(Session["username"].ToString()+filepath);
						}
						if(Cache[Session["username"].ToString()+filepath+"tu"]!=null)
						{
							Cache.Remove(Session["username"].ToString()+filepath+"tu");
						}
						// A file is matched either by Postion+DirName+FileName or by
						// Postion+FileName, so rows stored either way are removed.
						u.ExeSql("delete from AllPath where username='"+SqlText(Session["username"].ToString())+"' and ((Postion+DirName+FileName='"+SqlText(MultiIDs[i].Trim())+"') or (Postion+FileName='"+SqlText(MultiIDs[i].Trim())+"'))");
					}
				}
			}
			BindGrid();
		}

		private void DataGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Walks every item already in the grid each time one item binds. Both mouse events
			// call the same over(this) script.
			foreach (DataGridItem dgItem in DataGrid.Items) 
			{
				dgItem.Attributes.Add("onmouseover", "over(this)");
				dgItem.Attributes.Add("onmouseout", "over(this)");
			}
		}

		private void top_ServerClick(object sender, System.EventArgs e)
		{
			string[] MultiIDs=null;
			int i,j;
			if(HdnSelectedValues.Value!="")
			{
				MultiIDs=HdnSelectedValues.Value.Split(','); 
				// For directory rows the selected path is matched against postion+dirname, and for
				// file rows against postion+filename.
				if(this.ViewState["type"].ToString()=="1")
				{
					for(j=1;j<MultiIDs.Length;j++)
					{
						// Sets usertop to '1' for each selected path, skipping index 0 as the
						// other handlers do.
						u.ExeSql("update allpath set usertop='1' where username='"+SqlText(Session["username"].ToString())+"' and postion+dirname='"+SqlText(MultiIDs[j])+"'");
					}
				}
				else
				{
					for(i=1;i<MultiIDs.Length;i++)
					{
						u.ExeSql("update allpath set usertop='1' where username='"+SqlText(Session["username"].ToString())+"' and postion+filename='"+SqlText(MultiIDs[i])+"'");
					}
				}
			}
			BindGrid();
		}

		private void untop_ServerClick(object sender, System.EventArgs e)
		{
			string[] MultiIDs=null;

			if(HdnSelectedValues.Value!="")
			{
				MultiIDs=HdnSelectedValues.Value.Split(','); 
			}
			else
			{
				// With nothing selected the grid is only rebound.
				BindGrid();
				return;
			}
			int i,j;
			if(this.ViewState["type"].ToString()=="1")
			{
				for(j=1;j<MultiIDs.Length;j++)
				{
					// Clearing the top mark writes an empty string, not null.
					u.ExeSql("update allpath set usertop='' where username='"+SqlText(Session["username"].ToString())+"' and postion+dirname='"+SqlText(MultiIDs[j])+"'");
				}
			}
			else
			{
				for(i=1;i<MultiIDs.Length;i++)
				{
					u.ExeSql("update allpath set usertop='' where username='"+SqlText(Session["username"].ToString())+"' and postion+filename='"+SqlText(MultiIDs[i])+"'");
				}
			}
			BindGrid();
		}

		private void good_ServerClick(object sender, System.EventArgs e)
		{
			string[] MultiIDs=null;

			if(HdnSelectedValues.Value!="")
			{
				MultiIDs=HdnSelectedValues.Value.Split(','); 
			}
			else
			{
				BindGrid();
				return;
			}
			if(this.ViewState["type"].ToString()=="1")
			{
				for(int j=1;j<MultiIDs.Length;j++)
				{
					// usergood is set to '1', matching on the same columns as the top handlers.
					u.ExeSql("update allpath set usergood='1' where username='"+SqlText(Session["username"].ToString())+"' and postion+dirname='"+SqlText(MultiIDs[j])+"'");
				}
			}
			else
			{
				for(int i=1;i<MultiIDs.Length;i++)
				{
					u.ExeSql("update allpath set usergood='1' where username='"+SqlText(Session["username"].ToString())+"' and postion+filename='"+SqlText(MultiIDs[i])+"'");
				}
			}
			BindGrid();
		}

		private void ungood_ServerClick(object sender, System.EventArgs e)
		{
			string[] MultiIDs=null;

			if(HdnSelectedValues.Value!="")
			{
				MultiIDs=HdnSelectedValues.Value.Split(','); 
			}
			else
			{
				BindGrid();
				return;
			}
			if(this.ViewState["type"].ToString()=="1")
			{
				for(int j=1;j<MultiIDs.Length;j++)
				{
					// Clearing the good mark writes an empty string, as untop does.
					u.ExeSql("update allpath set usergood='' where username='"+SqlText(Session["username"].ToString())+"' and postion+dirname='"+SqlText(MultiIDs[j])+"'");
				}
			}
			else
			{
				for(int i=1;i<MultiIDs.Length;i++)
				{
					u.ExeSql("update allpath set usergood='' where username='"+SqlText(Session["username"].ToString())+"' and postion+filename='"+SqlText(MultiIDs[i])+"'");
				}
			}
			BindGrid();
		}
	}
}

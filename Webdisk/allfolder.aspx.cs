/*
 * Shows other users' shared root folders in a paged, sortable grid, filtered by friend, name
 * keyword, an optional "user" request value and a two-level category. On first load the page fills
 * the friend and category lists, seeds the sort and paging state in ViewState, and then binds the
 * grid. Later, dropdown changes, the search button, sort clicks and pager moves update that state
 * and call BindGrid again. BindGrid rebuilds the where clause from the current controls on every
 * call. A row's "see" command transfers to ContentPane.aspx with a path built from the row's
 * cells.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Wuqi.Webdiyer;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class allfolder : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList friend;
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.HtmlControls.HtmlInputText key;
		protected System.Web.UI.WebControls.Button Button2;
		protected Wuqi.Webdiyer.AspNetPager Pager;
		protected System.Web.UI.WebControls.DropDownList kind1;
		protected System.Web.UI.WebControls.DropDownList kind2;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit2;
		DAL.User user=new Webdisk.DAL.User();
		DAL.Kind kind=new Webdisk.DAL.Kind();
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			DataSet ds;
			// This runs on every request, whether or not it is a postback.
			Webdisk.DAL.Level.GetLoginInfo();
			if(!Page.IsPostBack)
			{
				if(Request.QueryString["friend"]!=null)
				{ 
					if(Tools.SqlFilter(Request.QueryString["friend"].ToString())!="")
					{
						friend.SelectedValue=Tools.SqlFilter(Request.QueryString["friend"].ToString());
					}
				}
				ds=user.MyFriendAll(Session["username"].ToString());
				friend.DataSource=ds.Tables[0].DefaultView;
				friend.DataTextField="friendname";
				friend.DataValueField="friendname";
				friend.DataBind();
				// The placeholder is inserted after binding so that it is the first item. Its text
				// is also its value, which lets BindGrid compare SelectedValue against it.
				friend.Items.Insert(0,xml.GetStr("allfolder/Notspecified"));//"--不指定好友--");
				// These are the defaults: rows sorted by allpath.id descending, starting on page
				// 1. BindGrid overwrites "where" straight away.
				ViewState["Sort1"]="allpath.id";
				ViewState["Sort2"]="DESC";
				ViewState["where"]="root='1'";
				ViewState["pagesize"]=int.Parse(Webdisk.DAL.Config.linecount);
				ViewState["pageno"]=1;				
				// kind1 is still empty at this point, so its SelectedValue is "" and BindGrid
				// skips the category filter.
				BindGrid();
				ds=kind.Kind1All();
				kind1.DataSource=ds.Tables[0].DefaultView;
				kind1.DataTextField="kind";
				kind1.DataValueField="id";
				kind1.DataBind();
				kind1.Items.Insert(0,xml.GetStr("allfolder/All"));//"--全部--");
				ds.Dispose();
			}			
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
			this.friend.SelectedIndexChanged += new System.EventHandler(this.ChangeFriend);
			this.kind1.SelectedIndexChanged += new System.EventHandler(this.ChangeKind1);
			this.kind2.SelectedIndexChanged += new System.EventHandler(this.ChangeFriend);
			this.DataGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGridAction);
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGridSort);
			this.DataGrid.ItemDataBound+=new DataGridItemEventHandler(DataGrid_ItemDataBound);
			this.Pager.PageChanged+=new PageChangedEventHandler(On_PageChange);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Submit2.ServerClick+=new System.EventHandler(this.ChangeFriend);
		}
		#endregion
		private void DataGridSort(object sender, DataGridSortCommandEventArgs e)
		{
			// Clicking the current sort column flips its direction, for example DESC to ASC.
			// Clicking a new column always starts at ASC. The page number is kept either way.
			if(ViewState["Sort1"].ToString()==e.SortExpression)
			{
				if(ViewState["Sort2"].ToString()=="ASC" )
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

		private void DataGridAction(object sender, DataGridCommandEventArgs e)
		{
			string action=e.CommandName;
			switch(action)
			{
				case "see":
				// A bound cell with no text renders as "&nbsp;". In that case only cell 0 plus "/"
				// forms the path, and it is not URL-encoded.
				if(e.Item.Cells[2].Text!="&nbsp;")
				{
					Server.Transfer("ContentPane.aspx?Path="+Server.UrlEncode(e.Item.Cells[0].Text+e.Item.Cells[1].Text+e.Item.Cells[2].Text+"/"));
				}
				else
				{
					Server.Transfer("ContentPane.aspx?Path="+e.Item.Cells[0].Text+"/");
				}
				break;
			}

		}

		private void On_PageChange(object sender, PageChangedEventArgs e)
		{
			ViewState["pageno"]=e.NewPageIndex;						
			BindGrid();
		}

		/// <summary>
		/// Each later switch overwrites icon, so the lock icon beats the top icon, which beats the
		/// good icon. For example, top="1" with locked="1" shows only the lock. A good item keeps
		/// its red name whatever icon wins.
		/// </summary>
		public string showdir(string dirname, string top, string good, string note, string locked)
		{
		string icon="",nameHtml="";
			if(dirname=="")
			{
				dirname="/";
			}
			dirname=HttpUtility.HtmlEncode(dirname.Trim());
			switch (good)
			{
				case "1":
					icon="<img src='pics/jhinfo.gif' border=0>&nbsp";
					nameHtml="<font color=red>"+dirname+"</font>";
					break;
			}
			if(nameHtml=="")
			{
				nameHtml=dirname;
			}
			switch (top)
			{
				case "1":
					icon="<img src='pics/top.gif' border=0>&nbsp";
					break;
			}
			switch (locked)
			{
				case "1":
					icon="<img src='pics/lock2.gif' border=0>&nbsp";
					break;
			}
		return icon+nameHtml+"&nbsp;<font color=#7F7F7F>"+HttpUtility.HtmlEncode(note)+"</font>";
		}

		public void BindGrid()
		{
			string friendWhere="",searchWhere="";
			
			// The friend filter applies only when the selection is not the placeholder, not All
			// and not "0".
			if(friend.SelectedValue!=xml.GetStr("allfolder/Notspecified"))//"--不指定好友--")
			{
				if(friend.SelectedValue!=xml.GetStr("allfolder/All"))//"--全部--")
				{
					if(friend.SelectedValue!="0")
					{
						friendWhere=" and username='"+Tools.SqlFilter(friend.SelectedValue)+"'";
					}
				}
			}
			if(key.Value!="")
			{
				searchWhere=" and dirname like '%"+Tools.SqlFilter(key.Value)+"%'";
			}
			if(Request["user"]!=null)
			{
				if (Request["user"].ToString()!="") searchWhere=searchWhere+" and username='"+Tools.SqlFilter(Request["user"].ToString())+"'";
			}
			// Single quotes are doubled because the name is placed inside SQL string literals
			// below.
			string userName=Session["username"].ToString().Replace("'","''");
			// A row is visible when it is a root entry that has a DirName or is the "/" entry. Its
			// share must also allow the viewer: share 2 for everyone, share 3 when ShareSee
			// contains "name,", or share 1 when the owner lists the viewer as a friend.
			ViewState["where"]="(root='1') and (((DirName<>'') and (not DirName is null)) or (dirname is null and filename is null and postion='/'))"+
				friendWhere+searchWhere+" and ((share='2') or ((share='3') and (ShareSee like '%"+
				userName+",%')) or ((share='1') and (select count(id) from Friend where Friend.UserName=AllPath.UserName and FriendName='"+
				userName+"')>0))";
			if(kind1.SelectedValue!=xml.GetStr("allfolder/All"))//"--全部--")
			{
				if(kind1.SelectedValue!="")
				{
					// kind2 is appended without quotes, so it is used only when it is all digits.
					// Otherwise every second-level id under kind1 is taken from GetKind2ID.
					if(kind2.SelectedValue!=xml.GetStr("allfolder/All") && IsDigits(kind2.SelectedValue))//"--全部--")
					{
						ViewState["where"]=ViewState["where"]+" and kind="+kind2.SelectedValue;
					}
					else
					{
						ViewState["where"]=ViewState["where"]+" and kind in ("+kind.GetKind2ID(kind1.SelectedValue)+")";
					}
				}
			}
				// The count query uses the same where clause, so the pager's total matches the
				// rows being paged.
				StoreProcedure.PageNation(DataGrid,Pager,"AllPath",int.Parse(ViewState["pagesize"].ToString()),int.Parse(ViewState["pageno"].ToString()),
				ViewState["where"].ToString(),user.GetAllCount("select count(id) from allpath where "+ViewState["where"].ToString()),
				ViewState["Sort1"].ToString(),ViewState["Sort2"].ToString(),"order by [top] desc,good desc,",
				"DirName,UserName,LastTime,Postion,[top],good,note,OpenPass");
		}

		/// <summary>
		/// Null or empty input gives false, and only ASCII 0-9 passes. For example, "12" gives true
		/// and "-1" gives false.
		/// </summary>
		private static bool IsDigits(string s)
		{
			if(s==null || s.Length==0)
			{
				return false;
			}
			foreach(char c in s)
			{
				if(c<'0' || c>'9')
				{
					return false;
				}
			}
			return true;
		}

		private void ChangeKind1(object sender, System.EventArgs e)
		{
			DataSet ds;
			// The list is cleared first so that the old subcategories do not pile up. After
			// rebinding, kind2 sits on All, so BindGrid filters by every subcategory of kind1.
			kind2.Items.Clear();
			ds=kind.Kind2All(kind1.SelectedValue);
			kind2.DataSource=ds.Tables[0].DefaultView;
			kind2.DataTextField="rootkind1";
			kind2.DataValueField="rootkind3";
			kind2.DataBind();
			kind2.Items.Insert(0,xml.GetStr("allfolder/All"));//"--全部--");
			BindGrid();
			ds.Dispose();
		}

		private void ChangeFriend(object sender, System.EventArgs e)
		{
			// Filters change the row count, so paging restarts at 1. The kind2 change and Submit2
			// also route here.
			ViewState["pageno"]=1;
			BindGrid();
		}
		private void DataGrid_ItemDataBound(object sender,DataGridItemEventArgs e)
		{
			// Each call walks every row already in DataGrid.Items rather than e.Item alone. Both
			// mouse events call the client-side over(this).
			foreach(DataGridItem EachItem in DataGrid.Items)
			{
				EachItem.Attributes.Add("onmouseover","over(this)");
				EachItem.Attributes.Add("onmouseout","over(this)");
			}
		}
	}
}

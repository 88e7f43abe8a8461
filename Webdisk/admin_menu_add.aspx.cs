/*
 * Adds or edits one row of the Menu table, a tree linked through ParentNodeId with a stored Depth.
 * On first load Page_Load fills the parent drop-down in tree order, recursing through
 * BindParentNodeIdDropDownList, and when the request carries an id it preloads that row.
 * Submit1_Click then inserts or updates the row, pushes the Show flag down the chain of menus
 * below the edited one, drops the GetMenu cache entry and logs the change.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace Webdisk
{
	public class admin_menu_add : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Button Submit1;
		protected System.Web.UI.WebControls.DropDownList ParentNodeId;
		protected System.Web.UI.WebControls.TextBox Text;
		protected System.Web.UI.WebControls.TextBox ImageUrl;
		protected System.Web.UI.WebControls.RadioButtonList Target;
		protected System.Web.UI.WebControls.TextBox OrderID;
		protected System.Web.UI.WebControls.CheckBox Show;
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator2;
		protected System.Web.UI.WebControls.Label add;
		protected System.Web.UI.WebControls.CheckBox Expand;
		protected System.Web.UI.WebControls.TextBox Url;

	
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Access is refused only when the session flag is present, non-empty and lacks the f1
			// right; a missing or empty flag lets the page run.
			if((Session["adminabcdflag"]!=null)			
				&&(Session["adminabcdflag"].ToString()!="")
				&&(Session["adminabcdflag"].ToString().IndexOf("f1")==-1))	
			{
				Response.Write(Webdisk.xml.GetStr("admin/notauthorized"));
				Response.End();				
			}
			if(!IsPostBack)
			{
				Webdisk.DAL.Other obj=new Webdisk.DAL.Other();
				DataSet ds=obj.GetMenuALL();
				// The relation links each row's ParentNodeId to its parent's Id so GetChildRows
				// can walk the tree; the Contains check avoids adding the same name twice.
				if(!ds.Relations.Contains("NodeRelation"))
				{
					ds.Relations.Add("NodeRelation",ds.Tables[0].Columns["Id"],ds.Tables[0].Columns["ParentNodeId"]);
				}

				foreach(DataRow dbRow in ds.Tables[0].Rows)
				{
					if(dbRow.IsNull("ParentNodeId"))
					{
						System.Web.UI.WebControls.ListItem li=new ListItem();
						li.Value=dbRow["Id"].ToString();
						li.Text=dbRow["text"].ToString();
						ParentNodeId.Items.Add(li);
						BindParentNodeIdDropDownList(dbRow);
					}
				}
				ds.Dispose();

				// The top-level entry goes in at index 0 after the tree is built, and its text
				// doubles as its value, which Submit1_Click compares against.
				ParentNodeId.Items.Insert(0,Webdisk.xml.GetStr("admin_menu_add/Asbigcategory"));

				// An id in the request switches the page to edit mode, and an empty stored
				// ParentNodeId selects the top-level entry.
				if(Request["id"]!=null)
				{
					add.Text=Webdisk.xml.GetStr("admin_menu_add/Modify");
					Submit1.Text=Webdisk.xml.GetStr("admin_menu_add/Modify");
					DataRow dr=obj.GetMenuShow(Request["id"].ToString());
					if(dr["ParentNodeId"].ToString()=="")
					{
						ParentNodeId.SelectedIndex=0;
					}
					else
					{
						ParentNodeId.SelectedValue=dr["ParentNodeId"].ToString();
					}
					Text.Text=dr["Text"].ToString();
					ImageUrl.Text=dr["ImageUrl"].ToString();
					Url.Text=dr["Url"].ToString();
					Target.SelectedValue=dr["Target"].ToString();
					OrderID.Text=dr["OrderID"].ToString();
					if(dr["Show"].ToString()=="1")
					{
						Show.Checked=true;
					}
					if(dr["Expand"].ToString().Trim()=="1")
					{
						Expand.Checked=true;
					}
				}
			}
		}

		/// <summary>
		/// Adds each descendant of the given row right below it, indented by one full-width space
		/// per unit of the child's Depth; a child with Depth 2 gets two spaces then the branch
		/// mark. Recursing after each Add keeps every subtree directly under its parent, so the
		/// list is in pre-order.
		/// </summary>
		private void BindParentNodeIdDropDownList(DataRow childRow)   
		{
			DataRow[] childrows;
			int loopCounter;
			string sPrefix;

			childrows = childRow.GetChildRows("NodeRelation");

            int i;
			for(i=0;i<childrows.Length;i++)
			{
				DataRow child=childrows[i];
				sPrefix="";
				for(loopCounter=1;loopCounter<=int.Parse(child["depth"].ToString());loopCounter++) 
				{
					sPrefix=sPrefix+"　";
				}

					System.Web.UI.WebControls.ListItem li=new ListItem();
					li.Value=child["Id"].ToString();
					li.Text=sPrefix + "├ " + child["text"].ToString();
                    
					ParentNodeId.Items.Add(li);
				
					BindParentNodeIdDropDownList(child);
			}
		}

		/// <summary>
		/// Doubles single quotes so text can sit inside a quoted SQL literal, e.g. O'Neil becomes
		/// O''Neil; null becomes an empty string.
		/// </summary>
		private static string SqlText(string value)
		{
			if(value==null)
			{
				return "";
			}
			return value.Replace("'","''");
		}

		/// <summary>
		/// Returns the parsed integer as text, or "0" when the input is not a valid Int32; "12"
		/// stays "12", while "abc" or an out-of-range value gives "0".
		/// </summary>
		private static string SqlNumber(string value)
		{
			int number;
			if(int.TryParse(value,out number))
			{
				return number.ToString();
			}
			return "0";
		}

		#region Web Form 設計工具產生的程式碼
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 此為 ASP.NET Web Form 設計工具所需的呼叫。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
		/// 這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Submit1.Click += new System.EventHandler(this.Submit1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		

		protected void Submit1_Click(object sender, System.EventArgs e) 
		{
			string show="0";
			string expand="0";
			if(Show.Checked)
			{
				show="1";
			}
			if(Expand.Checked)
			{
				expand="1";
			}
			Webdisk.DAL.Other db=new Webdisk.DAL.Other();
			string id;
			string childId;
			// Matching the top-level entry's text means the menu has no parent, so it is written
			// with no ParentNodeId and Depth 0.
			if(ParentNodeId.SelectedValue==Webdisk.xml.GetStr("admin_menu_add/Asbigcategory"))
			{
				if(Request["id"]!=null)
				{
					db.ExeSql("update Menu set ParentNodeId=null,[Text]='"+SqlText(Text.Text)+"',ImageUrl='"+SqlText(ImageUrl.Text)+"',[Url]='"+
						SqlText(Url.Text)+"',[Target]='"+SqlText(Target.SelectedValue)+"',[Show]='"+show+"',OrderID="+SqlNumber(OrderID.Text)+",Depth=0,Expand='"+expand+"' where id="+SqlNumber(Request["id"].ToString()));
					id=SqlNumber(Request["id"].ToString());
					// Starting at the edited id, each pass sets Show on rows whose parent is the
					// current id, then moves to the id GetSmallMenu returns; the loop stops when
					// that is empty, and the last id's children are updated after it.
					while(db.GetSmallMenu(id)!="")
					{
						childId=db.GetSmallMenu(id);
						db.ExeSql("update Menu set [Show]='"+show+"' where ParentNodeId="+id);
						id=childId;
					}
					db.ExeSql("update Menu set [Show]='"+show+"' where ParentNodeId="+id);
				}
				else
				{
					db.ExeSql("insert into Menu ([Text],ImageUrl,[Url],Target,[Show],OrderID,[Sys],Depth,Expand) values ('"+SqlText(Text.Text)+"','"+SqlText(ImageUrl.Text)+"','"+
						SqlText(Url.Text)+"','"+SqlText(Target.SelectedValue)+"','"+show+"',"+SqlNumber(OrderID.Text)+",'',0,'"+expand+"')");
				}

			}
			else
			{
				if(Request["id"]!=null)
				{
					// Depth is the parent's depth from GetMenuDepth plus one, so a parent at Depth
					// 1 puts this menu at Depth 2.
					db.ExeSql("update Menu set ParentNodeId="+SqlNumber(ParentNodeId.SelectedValue)+",[Text]='"+SqlText(Text.Text)+"',ImageUrl='"+SqlText(ImageUrl.Text)+"',[Url]='"+
						SqlText(Url.Text)+"',[Target]='"+SqlText(Target.SelectedValue)+"',[Show]='"+show+"',OrderID="+SqlNumber(OrderID.Text)+",Depth="+Convert.ToString(int.Parse(db.GetMenuDepth(ParentNodeId.SelectedValue))+1)+",Expand='"+expand+"' where id="+SqlNumber(Request["id"].ToString()));
					
					id=SqlNumber(Request["id"].ToString());
					while(db.GetSmallMenu(id)!="")
					{
						childId=db.GetSmallMenu(id);
						db.ExeSql("update Menu set [Show]='"+show+"' where ParentNodeId="+id);
						id=childId;
					}
					db.ExeSql("update Menu set [Show]='"+show+"' where ParentNodeId="+id);
			
				}
				else
				{
					db.ExeSql("insert into Menu (ParentNodeId,[Text],ImageUrl,[Url],[Target],[Show],OrderID,[Sys],Depth,Expand) values ("+SqlNumber(ParentNodeId.SelectedValue)+",'"+SqlText(Text.Text)+"','"+SqlText(ImageUrl.Text)+"','"+
						SqlText(Url.Text)+"','"+SqlText(Target.SelectedValue)+"','"+show+"',"+SqlNumber(OrderID.Text)+",'',"+Convert.ToString(int.Parse(db.GetMenuDepth(ParentNodeId.SelectedValue))+1)+",'"+expand+"')");
				}
			}

			// Removing the cached GetMenu entry after the write means a later lookup of that key
			// no longer finds the copy taken before this change.
			if(Cache["GetMenu"] !=null)
			{
				Cache.Remove("GetMenu");
					
			}

			if(Request["id"]!=null)
			{
				Webdisk.DAL.Admin admin1=new Webdisk.DAL.Admin();
				admin1.WriteLog(Webdisk.xml.GetStr("admin_menu_add/Administrationonmenus"),Webdisk.xml.GetStr("admin_menu_add/Modifymenu")+Text.Text);
				Webdisk.DBUtility.Tools.info(Webdisk.xml.GetStr("admin_level_add/Successfullymodified"), 2, "admin_menu.aspx");
				return;
			}
			else
			{
				Webdisk.DAL.Admin admin1=new Webdisk.DAL.Admin();
				admin1.WriteLog(Webdisk.xml.GetStr("admin_menu_add/Administrationonmenus"),Webdisk.xml.GetStr("admin_menu_add/Addmenu")+Text.Text);

                Webdisk.DBUtility.Tools.info(Webdisk.xml.GetStr("admin_menu_add/added"), 2, "admin_menu.aspx");
				return;
				
			}
		}
	}
}

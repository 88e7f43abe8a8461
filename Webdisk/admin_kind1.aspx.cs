/*
 * Manages top-level categories, which are rows of the kind table inserted with root 0. Every
 * request binds Kind1All to the grid and then checks the session flag; an empty flag or one
 * containing "c3" passes. On a first load with an id query string, the edit panel is filled from
 * GetKindShow. Create and update write SQL through Kind.ExeSql, clear the "Kind1" cache entries,
 * log and redirect back here. Delete also detaches files and subcategories and then rebinds in
 * place.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;

namespace Webdisk
{
	public class admin_kind1 : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnlock;
		protected System.Web.UI.HtmlControls.HtmlInputText kind1;
		protected System.Web.UI.HtmlControls.HtmlInputText korder1;
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlInputText kind2;
		protected System.Web.UI.HtmlControls.HtmlInputText korder2;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidid;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;

	
		Kind K=new Kind();
		Admin A=new Admin();

		#region 绑定函数

		private void Page_Load(object sender, System.EventArgs e)
		{
			DataSet ds;

			// The grid is bound on every request, postbacks included, and before the permission
			// check below.
			ds=K.Kind1All();
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();

			if((Session["adminabcdflag"]==null)||(Session["adminabcdflag"].ToString()==""))
				;
			else if(Session["adminabcdflag"].ToString().IndexOf("c3")!=-1)
				;
			else
			{
				Response.Write(xml.GetStr("admin/notauthorized"));
				Response.End();
			}
			if(!IsPostBack)
			{
				#region 首次编辑判断
				if(!(Request.QueryString["id"]==null))
					if(!(Request.QueryString["id"]==""))
					{
						DataRow d;
						// The id is placed in hidid, where Button1_Click reads it back as the row
						// to update.
						d=K.GetKindShow(Request["id"].ToString());
						kind2.Value=d["kind"].ToString();
						korder2.Value=d["korder"].ToString();
						hidid.Value=d["id"].ToString();
						Panel1.Visible=true;
					}
				#endregion



			}
		}
	

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_DeleteCommand);
			this.btnlock.Click += new System.EventHandler(this.btnlock_Click);
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion		


		#endregion


		#region   页面事件	

		#region 页面删除
		private void DataGrid_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			//这些方法持续执行单独语句，更新语句到数据库。
			K.ExeSql("delete from kind where id="+e.Item.Cells[0].Text);
			// The order matters here. Files in allpath that point at this category, or at any kind
			// row whose root is this id, are reset to kind 0 before those child rows are deleted.
			// If the subquery ran after the last delete, it would match nothing.
			K.ExeSql("update allpath set kind=0 where kind="+e.Item.Cells[0].Text);
			K.ExeSql("update allpath set kind=0 where kind IN (SELECT id FROM kind WHERE (root = "+e.Item.Cells[0].Text+"))");
			K.ExeSql("delete from kind where root="+e.Item.Cells[0].Text);

			#region 删除缓存
			// Both the category list key and the per-id key are dropped, so later reads fetch
			// fresh data.
			if(Cache["Kind1"]!=null)
			Cache.Remove("Kind1");
			if(Cache["Kind1ID"+e.Item.Cells[0].Text]!=null)
				Cache.Remove("Kind1ID"+e.Item.Cells[0].Text);
			#endregion
			
			//重新加载页面
			DataSet ds;
			ds=K.Kind1All();
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
			A.WriteLog(xml.GetStr("admin_kind1/sharing"),xml.GetStr("admin_kind1/ID")+e.Item.Cells[0].Text+xml.GetStr("admin_kind1/Type"));	
		}
		#endregion	

		#region 修改
		private void Button1_Click(object sender, System.EventArgs e)
		{
			int order,id;
			// The name must be non-empty, and both korder and hidid must parse as ints; otherwise
			// Tools.info shows the name-and-order message. Example: korder "3" and hidid "12" give
			// korder=3 where id=12, and any single quotes in the name are doubled.
			if(!(kind2.Value==""))
			if(int.TryParse(korder2.Value,out order)&&int.TryParse(hidid.Value,out id))
			{
				K.ExeSql("update kind set kind='"+kind2.Value.Replace("'","''")+"',korder="+order+" where id="+id);

				#region 删除缓存
				if(Cache["Kind1"]!=null)
				Cache.Remove("Kind1");
				if(Cache["Kind1ID"+hidid.Value]!=null)
					Cache.Remove("Kind1ID"+hidid.Value);
				#endregion
	
				A.WriteLog(xml.GetStr("admin_kind1/sharing"),xml.GetStr("admin_kind2/ID")+hidid.Value+xml.GetStr("admin_kind2/categoryname")+kind2.Value);	
				// Redirecting reloads the page without the id query string, so the edit fields are
				// no longer prefilled.
				Response.Redirect("admin_kind1.aspx");
				return;
			}
			Tools.info(xml.GetStr("admin_kind1/nameandorder"),0);	
		}
		#endregion

		#region 建立
		private void btnlock_Click(object sender, System.EventArgs e)
		{
			int order;
			if(!(kind1.Value==""))
			if(int.TryParse(korder1.Value,out order))
			{
				// A root of 0 is what marks the new row as top-level; the subcategory page picks
				// parents from this list.
				K.ExeSql("insert into kind (kind,korder,root) values ('"+kind1.Value.Replace("'","''")+"',"+order+",0)");

				#region 删除缓存
				if(Cache["Kind1"]!=null)
				{
					Cache.Remove("Kind1");
				}
				#endregion

				A.WriteLog(xml.GetStr("admin_kind1/sharing"),xml.GetStr("admin_kind1/Add")+kind1.Value);	
				Response.Redirect("admin_kind1.aspx");
				return;
			}
			Tools.info(xml.GetStr("admin_kind1/nameandorder"),0);	
		}
		#endregion

		#endregion
	}
}

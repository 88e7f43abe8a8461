/*
 * Manages subcategories, which are kind rows whose root points to a top-level category. On the
 * first load, the grid gets Kind2All(""). Three dropdowns get the Kind1All list: root1 picks the
 * parent for new rows, root2 the parent while editing, and root3 filters the grid. A grid "edit"
 * command fills the edit panel from the row's cells. Create, update and delete run SQL through
 * Kind.ExeSql, clear "Kind2" cache keys, rebind the grid for the current root3 choice and log
 * through Admin.WriteLog. Access needs an empty flag or one containing "c4".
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
	public class admin_kind2 : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.Button btnlock;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlInputText kind1;
		protected System.Web.UI.HtmlControls.HtmlInputText korder1;
		protected System.Web.UI.HtmlControls.HtmlInputText kind2;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidid;
		protected System.Web.UI.WebControls.DropDownList root1;
		protected System.Web.UI.WebControls.DropDownList root2;
		protected System.Web.UI.HtmlControls.HtmlInputText korder2;
		protected System.Web.UI.WebControls.DropDownList root3;

	
		Kind K=new Kind();
		Admin A=new Admin();
	

		#region 绑定函数

		private void Page_Load(object sender, System.EventArgs e)
		{
			DataSet ds;

			if((Session["adminabcdflag"]==null)||(Session["adminabcdflag"].ToString()==""))
				;
			else if(Session["adminabcdflag"].ToString().IndexOf("c4")!=-1)
				;
			else
			{
				Response.Write(xml.GetStr("admin/notauthorized"));
				Response.End();
			}
			if(!IsPostBack)
			{
				ds=K.Kind1All();


				ds=K.Kind2All("");
				DataGrid.DataSource=ds.Tables[0].DefaultView;
				DataGrid.DataBind();

				ds=K.Kind1All();
				root1.DataSource=ds.Tables[0].DefaultView;
				root1.DataTextField="kind";
				root1.DataValueField="id";
				root1.DataBind();
				
				// root2 and root3 reuse root1's view, so all three dropdowns list the same
				// categories with id values.
				root2.DataSource=root1.DataSource;
				root2.DataTextField=root1.DataTextField;
				root2.DataValueField=root1.DataValueField;
				root2.DataBind();

				root3.DataSource=root1.DataSource;
				root3.DataTextField=root1.DataTextField;
				root3.DataValueField=root1.DataValueField;
				root3.DataBind();
				// The inserted item's text and value are both the "All" string. That string is
				// passed to Kind2All when selected, and root3_SelectedIndexChanged compares
				// against it.
				root3.Items.Insert(0,xml.GetStr("admin_kind2/All"));

				ds.Dispose();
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
			this.root3.SelectedIndexChanged += new System.EventHandler(this.root3_SelectedIndexChanged);
			this.DataGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_ItemCommand);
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
			// Files in allpath that used this subcategory fall back to kind 0.
			K.ExeSql("update allpath set kind=0 where kind="+e.Item.Cells[0].Text);

			#region 删除缓存
			if(Cache["Kind2"]!=null)
			Cache.Remove("Kind2");
			// Three keys are cleared: the general list, the list for the current root3 filter, and
			// the entry for this id.
			if(Cache["Kind2"+root3.SelectedValue]!=null)
				Cache.Remove("Kind2"+root3.SelectedValue);
			if(Cache["Kind2ID"+e.Item.Cells[0].Text]!=null)
				Cache.Remove("Kind2ID"+e.Item.Cells[0].Text);
			#endregion
			
			//重新加载页面
			DataSet ds;
			// Rebinding with root3's value keeps the grid on the filter the user chose.
			ds=K.Kind2All(root3.SelectedValue);
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();

			A.WriteLog(xml.GetStr("admin_kind2/sharing"),xml.GetStr("admin_kind1/ID")+e.Item.Cells[0].Text+xml.GetStr("admin_kind1/Type"));	
		}
		#endregion	

		#region 修改
		private void Button1_Click(object sender, System.EventArgs e)
		{
			int order,id;
			if(!(kind2.Value==""))
			if(int.TryParse(korder2.Value,out order)&&int.TryParse(hidid.Value,out id))
			{
				// root2's value is inserted into the SQL unquoted, so it relies on the numeric ids
				// bound from Kind1All.
				K.ExeSql("update kind set root="+root2.SelectedValue+",kind='"+kind2.Value.Replace("'","''")+"',korder="+order+" where id="+id);

				#region 删除缓存
				if(Cache["Kind2"]!=null)
					Cache.Remove("Kind2");

				if(Cache["Kind2"+root3.SelectedValue]!=null)
					Cache.Remove("Kind2"+root3.SelectedValue);
				if(Cache["Kind2ID"+hidid.Value]!=null)
					Cache.Remove("Kind2ID"+hidid.Value);
				#endregion

				//重新加载页面
				DataSet ds;
				ds=K.Kind2All(root3.SelectedValue);
				DataGrid.DataSource=ds.Tables[0].DefaultView;
				DataGrid.DataBind();
				ds.Dispose();

				A.WriteLog(xml.GetStr("admin_kind2/sharing"),xml.GetStr("admin_kind2/ID")+hidid.Value+xml.GetStr("admin_kind2/categoryname")+kind2.Value);	

				// There is no redirect here: the grid is rebound in place for the current filter.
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
				// The new row's parent comes from root1, which follows root3 whenever a specific
				// category is chosen.
				K.ExeSql("insert into kind (root,kind,korder) values ("+root1.SelectedValue+",'"+kind1.Value.Replace("'","''")+"',"+order+")");

				#region 删除缓存
				if(Cache["Kind2"]!=null)
				{
					Cache.Remove("Kind2");
				}
				if(Cache["Kind2"+root3.SelectedValue]!=null)
				{
					Cache.Remove("Kind2"+root3.SelectedValue);
				}
				// hidid still holds the id of the last row opened for editing, if any.
				if(Cache["Kind2ID"+hidid.Value]!=null)
				{
					Cache.Remove("Kind2ID"+hidid.Value);
				}
				#endregion

				Panel1.Visible=false;

				//重新加载页面
				DataSet ds;
				ds=K.Kind2All(root3.SelectedValue);
				DataGrid.DataSource=ds.Tables[0].DefaultView;
				DataGrid.DataBind();
				ds.Dispose();

				A.WriteLog(xml.GetStr("admin_kind2/sharing"),xml.GetStr("admin_kind2/Add")+kind1.Value);	

				return;
			}
			Tools.info(xml.GetStr("admin_kind1/nameandorder"),0);	
		}
		#endregion

		#region 切换类别
		private void root3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DataSet ds;
			ds=K.Kind2All(root3.SelectedValue);
			DataGrid.DataSource=ds.Tables[0].DefaultView;
			DataGrid.DataBind();
			ds.Dispose();
			// When "All" is chosen, root1 is left as it was. Otherwise root1 follows the filter,
			// so a new subcategory defaults to the parent being shown.
			if(root3.SelectedValue==xml.GetStr("admin_kind2/All"))
				return;
			root1.SelectedValue=root3.SelectedValue;
		}
		#endregion

		#region DataGrid响应选中
		private void DataGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The handler reads cell 0 for the id, cell 1 for the parent, cell 3 for the name and
			// cell 4 for the order. Setting root2.SelectedValue to a value that is not in the list
			// throws.
			if(e.CommandName.ToString()=="edit")
			{
				Panel1.Visible=true;
				kind2.Value=e.Item.Cells[3].Text;
				korder2.Value=e.Item.Cells[4].Text;
				hidid.Value=e.Item.Cells[0].Text;
				root2.SelectedValue=e.Item.Cells[1].Text;
				return;
			}
		}

		#endregion
		#endregion
	}
}

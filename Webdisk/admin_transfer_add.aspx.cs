/*
 * Adds or edits one transfer record, whose type 1 to 4 decides which inputs apply. Page_Load fills
 * the form from the stored row when an id is given. Submit1_Click builds an update or insert
 * statement from the inputs of the selected type, logs the action and reports success. Text values
 * go through Quote and numbers through int.Parse before being concatenated into the SQL. After an
 * edit, the cached entry for the transfer name is removed.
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
	/// <summary>
	/// admin_transfer_add 的摘要说明。
	/// </summary>
	public class admin_transfer_add : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlSelect Select1;
		protected System.Web.UI.HtmlControls.HtmlSelect Select2;
		protected System.Web.UI.HtmlControls.HtmlSelect Select3;
		protected System.Web.UI.HtmlControls.HtmlTextArea Skin_Head;
		protected System.Web.UI.HtmlControls.HtmlTextArea Skin_Main;
		protected System.Web.UI.HtmlControls.HtmlTextArea Skin_Footer;
		protected System.Web.UI.HtmlControls.HtmlSelect T_type;
		protected System.Web.UI.HtmlControls.HtmlSelect T_order1;
		protected System.Web.UI.HtmlControls.HtmlSelect T_filter1;
		protected System.Web.UI.HtmlControls.HtmlInputText T_count1;
		protected System.Web.UI.HtmlControls.HtmlInputText T_user1;
		protected System.Web.UI.HtmlControls.HtmlInputText T_kind1;
		protected System.Web.UI.HtmlControls.HtmlSelect T_order2;
		protected System.Web.UI.HtmlControls.HtmlSelect T_filter2;
		protected System.Web.UI.HtmlControls.HtmlInputText T_count2;
		protected System.Web.UI.HtmlControls.HtmlInputText T_user2;
		protected System.Web.UI.HtmlControls.HtmlInputText T_kind2;
		protected System.Web.UI.HtmlControls.HtmlSelect T_order3;
		protected System.Web.UI.HtmlControls.HtmlInputText T_count3;
		protected System.Web.UI.HtmlControls.HtmlInputText T_level;
		protected System.Web.UI.WebControls.Button Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputText T_name;
		protected System.Web.UI.HtmlControls.HtmlInputText T_sm;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.HtmlControls.HtmlInputText T_len1;
		protected System.Web.UI.HtmlControls.HtmlInputText T_len2;
		protected System.Web.UI.HtmlControls.HtmlInputText T_count4;
		protected System.Web.UI.WebControls.Label add;
		protected System.Web.UI.HtmlControls.HtmlInputText T_len4;

		/// <summary>
		/// Data access object shared by loading and submitting, used to read the record and run
		/// SQL.
		/// </summary>
		Webdisk.DAL.Other mytf=new Webdisk.DAL.Other();

		/// <summary>
		/// Doubles each single quote so the value fits inside a quoted SQL literal, e.g. O'Neil
		/// becomes O''Neil; null becomes an empty string.
		/// </summary>
		private static string Quote(string s)
		{
			return s==null ? "" : s.Replace("'","''");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (Session["adminabcdflag"]!=null)
			{
				if(Session["adminabcdflag"].ToString()!="")
				{
					// A non-empty session flag without f3 stops the page with the not-authorized
					// text; a missing or empty flag skips this check.
					if(Session["adminabcdflag"].ToString().IndexOf("f3")==-1)
					{
						Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}
			// Values load only on the first request, so a postback keeps what the user typed.
			if(!IsPostBack)
			{
				if(Request["id"]!=null)
				{
					add.Text=xml.GetStr("admin_transfer/edit");
					Submit1.Text=xml.GetStr("admin_transfer/edit");
					System.Data.DataRow dr=mytf.GetGGTransfer(Request["id"].ToString());
					// Type codes 1 to 4 map to list indexes 0 to 3; an unexpected code leaves the
					// selection unchanged.
					switch(dr["T_type"].ToString())
					{
						case "1":
							T_type.SelectedIndex=0;
							break;
						case "2":
							T_type.SelectedIndex=1;
							break;
						case "3":
							T_type.SelectedIndex=2;
							break;
						case "4":
							T_type.SelectedIndex=3;
							break;				
					}
					T_name.Value=dr["T_name"].ToString();
					T_sm.Value=dr["T_sm"].ToString();
					Skin_Head.Value=dr["Skin_Head"].ToString();
					Skin_Main.Value=dr["Skin_Main"].ToString();
					Skin_Footer.Value=dr["Skin_Footer"].ToString();
					// Each type has its own inputs: types 1 and 2 use order, filter, count,
					// length, user and kind; type 3 uses order, count and level; type 4 uses only
					// count and length.
					switch(dr["T_type"].ToString())
					{
						case "1":
							T_order1.Value=dr["T_order"].ToString();
							T_filter1.Value=dr["T_filter"].ToString();
							T_count1.Value=dr["T_count"].ToString();
							T_len1.Value=dr["T_len"].ToString();
							T_user1.Value=dr["T_user"].ToString();
							T_kind1.Value=dr["T_kind"].ToString();
							break;
						case "2":
							T_order2.Value=dr["T_order"].ToString();
							T_filter2.Value=dr["T_filter"].ToString();
							T_count2.Value=dr["T_count"].ToString();
							T_len2.Value=dr["T_len"].ToString();
							T_user2.Value=dr["T_user"].ToString();
							T_kind2.Value=dr["T_kind"].ToString();
							break;
						case "3":
							T_order3.Value=dr["T_order"].ToString();
							T_count3.Value=dr["T_count"].ToString();
							T_level.Value=dr["T_level"].ToString();
							break;
						case "4":
							T_count4.Value=dr["T_count"].ToString();
							T_len4.Value=dr["T_len"].ToString();
							break;				

					}
				}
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
			this.Submit1.Click += new System.EventHandler(this.Submit1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Submit1_Click(object sender, System.EventArgs e)
		{
			// Straight quotes are stripped from the raw skin text before HtmlDecode runs, so only
			// quotes written as entities survive. &#39; decodes to a single quote that Quote then
			// doubles, and &quot; decodes to a double quote that is kept as is.
			Skin_Head.Value=Skin_Head.Value.Replace("'","");
			Skin_Head.Value=Skin_Head.Value.Replace("\"","");
			Skin_Main.Value=Skin_Main.Value.Replace("'","");
			Skin_Main.Value=Skin_Main.Value.Replace("\"","");
			Skin_Footer.Value=Skin_Footer.Value.Replace("'","");
			Skin_Footer.Value=Skin_Footer.Value.Replace("\"","");
			Webdisk.DAL.Admin ad=new Webdisk.DAL.Admin();
			if(Request["id"]!=null)
			{
				// Index i stores T_type i+1, mirroring Page_Load. Every int.Parse here, including
				// the one on the id query value, throws on an empty or non-numeric input before
				// the statement is sent.
				switch(T_type.SelectedIndex)
				{
					
					case 0:
						mytf.ExeSql("update transfer set T_name='"+Quote(T_name.Value)+"',T_sm='"+Quote(T_sm.Value)+"',T_type='1',T_count="+int.Parse(T_count1.Value)+",T_len="+int.Parse(T_len1.Value)+",T_order='"+Quote(T_order1.Value)+"',T_filter='"+Quote(T_filter1.Value)+"',T_user='"+Quote(T_user1.Value)+"',T_kind='"+Quote(T_kind1.Value)+"',Skin_Head='"+Quote(Server.HtmlDecode(Skin_Head.Value))+"',Skin_Main='"+Quote(Server.HtmlDecode(Skin_Main.Value))+"',Skin_Footer='"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"' where id="+int.Parse(Request["id"].ToString())+"");
						break;
					case 1:
						mytf.ExeSql("update transfer set T_name='"+Quote(T_name.Value)+"',T_sm='"+Quote(T_sm.Value)+"',T_type='2',T_count="+int.Parse(T_count2.Value)+",T_len="+int.Parse(T_len2.Value)+",T_order='"+Quote(T_order2.Value)+"',T_filter='"+Quote(T_filter2.Value)+"',T_user='"+Quote(T_user2.Value)+"',T_kind='"+Quote(T_kind2.Value)+"',Skin_Head='"+Quote(Server.HtmlDecode(Skin_Head.Value))+"',Skin_Main='"+Quote(Server.HtmlDecode(Skin_Main.Value))+"',Skin_Footer='"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"' where id="+int.Parse(Request["id"].ToString())+"");
						break;
					case 2:
						// Type 3 sets only its own columns, so T_len, T_filter, T_user and T_kind
						// keep whatever the row already holds.
						mytf.ExeSql("update transfer set T_name='"+Quote(T_name.Value)+"',T_sm='"+Quote(T_sm.Value)+"',T_type='3',T_count="+int.Parse(T_count3.Value)+",T_order='"+Quote(T_order3.Value)+"',T_level='"+Quote(T_level.Value)+"',Skin_Head='"+Quote(Server.HtmlDecode(Skin_Head.Value))+"',Skin_Main='"+Quote(Server.HtmlDecode(Skin_Main.Value))+"',Skin_Footer='"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"' where id="+int.Parse(Request["id"].ToString())+"");
						break;
					case 3:
						// Type 4 writes only count and length besides the shared name, description
						// and skin columns.
						mytf.ExeSql("update transfer set T_name='"+Quote(T_name.Value)+"',T_sm='"+Quote(T_sm.Value)+"',T_type='4',T_count="+int.Parse(T_count4.Value)+",T_len="+int.Parse(T_len4.Value)+",Skin_Head='"+Quote(Server.HtmlDecode(Skin_Head.Value))+"',Skin_Main='"+Quote(Server.HtmlDecode(Skin_Main.Value))+"',Skin_Footer='"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"' where id="+int.Parse(Request["id"].ToString())+"");
						break;
					
				}
				// Removes the cached entry stored under GetGGTransferName plus the submitted name,
				// if one exists.
				if(Cache["GetGGTransferName"+T_name.Value]!=null)
				{
					Cache.Remove("GetGGTransferName"+T_name.Value);
				}
				// Logs the edit under the transfer-admin category with the name appended, then
				// reports success with admin_transfer.aspx as the target page.
				ad.WriteLog(xml.GetStr("admin_transfer/admintra"),xml.GetStr("admin_transfer/edit")+T_name.Value);
				Webdisk.DBUtility.Tools.info(xml.GetStr("admin_team_add/Successfullymodified"),2,"admin_transfer.aspx");
			}
			else
			{
				// Insert path: it uses the same per-type column sets as the update, with the type
				// code written as a literal.
				switch(T_type.SelectedIndex)
				{
					
					case 0:
						mytf.ExeSql("insert into transfer (T_name,T_sm,T_type,T_count,T_len,T_order,T_filter,T_user,T_kind,Skin_Head,Skin_Main,Skin_Footer) values ('"+Quote(T_name.Value)+"','"+Quote(T_sm.Value)+"','1',"+int.Parse(T_count1.Value)+","+int.Parse(T_len1.Value)+",'"+Quote(T_order1.Value)+"','"+Quote(T_filter1.Value)+"','"+Quote(T_user1.Value)+"','"+Quote(T_kind1.Value)+"','"+Quote(Server.HtmlDecode(Skin_Head.Value))+"','"+Quote(Server.HtmlDecode(Skin_Main.Value))+"','"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"')");
						break;
					case 1:
						mytf.ExeSql("insert into transfer (T_name,T_sm,T_type,T_count,T_len,T_order,T_filter,T_user,T_kind,Skin_Head,Skin_Main,Skin_Footer) values ('"+Quote(T_name.Value)+"','"+Quote(T_sm.Value)+"','2',"+int.Parse(T_count2.Value)+","+int.Parse(T_len2.Value)+",'"+Quote(T_order2.Value)+"','"+Quote(T_filter2.Value)+"','"+Quote(T_user2.Value)+"','"+Quote(T_kind2.Value)+"','"+Quote(Server.HtmlDecode(Skin_Head.Value))+"','"+Quote(Server.HtmlDecode(Skin_Main.Value))+"','"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"')");
						break;
					case 2:
						// Columns left out of a type's insert, such as T_len and T_filter for type
						// 3, get no value from this statement.
						mytf.ExeSql("insert into transfer (T_name,T_sm,T_type,T_count,T_order,T_level,Skin_Head,Skin_Main,Skin_Footer) values ('"+Quote(T_name.Value)+"','"+Quote(T_sm.Value)+"','3',"+int.Parse(T_count3.Value)+",'"+Quote(T_order3.Value)+"','"+Quote(T_level.Value)+"','"+Quote(Server.HtmlDecode(Skin_Head.Value))+"','"+Quote(Server.HtmlDecode(Skin_Main.Value))+"','"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"')");
						break;
					case 3:
						mytf.ExeSql("insert into transfer (T_name,T_sm,T_type,T_count,T_len,Skin_Head,Skin_Main,Skin_Footer) values ('"+Quote(T_name.Value)+"','"+Quote(T_sm.Value)+"','4',"+int.Parse(T_count4.Value)+","+int.Parse(T_len4.Value)+",'"+Quote(Server.HtmlDecode(Skin_Head.Value))+"','"+Quote(Server.HtmlDecode(Skin_Main.Value))+"','"+Quote(Server.HtmlDecode(Skin_Footer.Value))+"')");
						break;
			
				}
				// The add log entry appends the new name, as the edit branch does.
				ad.WriteLog(xml.GetStr("admin_transfer/admintra"),xml.GetStr("admin_transfer/add")+T_name.Value);
				Webdisk.DBUtility.Tools.info(xml.GetStr("admin_team_add/Successfullyadded"),2,"admin_transfer.aspx");
			}
		}
	}
}

/*
 * Lets the signed-in user choose a display style. The first request binds every style from
 * Other.GetStyleAll to the DataList, and check returns "checked" for the value equal to the user's
 * current style. The button saves the posted choice, clears the user's style cache entries, and
 * reloads the parent window.
 */
using System;
using Webdisk.DBUtility;
using System.Web.UI;
using System.Data.SqlClient;
using Webdisk.DAL;
namespace Webdisk
{
	public partial class mystyle : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataList DataList;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{

			if (!this.Page.IsPostBack )
			{
				Level.GetLoginInfo();
				DataList.DataSource=oss.GetStyleAll();
				DataList.DataBind();
			}
		}

		private Other oss=new Other();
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
			this.Button1.ServerClick += new System.EventHandler(this.Button1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Button1_ServerClick(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			int style;
			// A missing or non-numeric rad value skips the update but still clears the cache and
			// reloads. Quotes in the user name are doubled for the SQL literal.
			if (int.TryParse(Request.Form["rad"], out style)){
				oss.ExeSql ("update reg set style="+style+" where uusername='"+((string)Session["username"]).Replace("'","''")+"'");
			}
			if (Cache["style"+ (string)Session["username"]]!=null ){
				Cache.Remove("style"+ (string)Session["username"]);
			}
			if (Cache["GetUserStyle"+ (string)Session["username"]]!=null ){
				Cache.Remove("GetUserStyle"+ (string)Session["username"]);
			}
	
			Response.Write("<script>window.parent.location.reload();window.close();</script>");
		}
       Webdisk.DAL.User uu=new Webdisk.DAL.User();
		public string check(string str){
			if (str==uu.GetUserStyle((string)Session["username"])){
				return "checked";
			} else{
				return "";
			}

		}
	}
}

/*
 * Renders a user's public space page from their stored row. The owner comes from the username
 * parameter, or else from the first label of the request host. The page stops with a message when
 * the account is locked, unapproved, expired, password-protected or not allowed by its level.
 * Otherwise it fills the public title, bottom and adv5 fields and builds the link strip in urlstr.
 */
using System;
using System.Data;
using Webdisk.DBUtility;
using System.Web.UI;
using System.Data.SqlClient;

using System.Web;
using Webdisk.DAL;
namespace Webdisk
{
	public partial class myspace : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label gg;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hiduser;
		protected System.Web.UI.HtmlControls.HtmlTableRow vcode;
	

		public string adv5="";
		public string Title="";
		public string bottom="";
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Button btn_upload;
		protected System.Web.UI.WebControls.Button btn_return1;
		protected System.Web.UI.HtmlControls.HtmlInputText Text3;

		protected System.Web.UI.HtmlControls.HtmlInputText Text1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidurl;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidpath;

		protected string urlstr="";

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.IsPostBack )
			{
				Webdisk.DAL.User user=new Webdisk.DAL.User();
				// A username that filters to empty falls back to the host, so "abc.site.net" names
				// the user "abc".
				if (Request["username"]!=null && Tools.SqlFilter(Request["username"].ToString())!="")
				{
					ViewState["username"]=Tools.SqlFilter(Request["username"].ToString()) ;
				}
				else
				{
					ViewState["username"]=Request.Url.Authority.Substring(0,Request.Url.Authority.IndexOf(".")) ;
				}

				DataRow dr=user.GetUserShow((string) ViewState["username"]);
				gg.Text=Tools.ToUrl(dr["gg"].ToString());
				// The icon is added after Tools.ToUrl runs, so the tag itself is not passed
				// through it.
				if (gg.Text!="") gg.Text="<img src=pics/ico_skdaq.gif hspace=1 align=absMiddle border=0>"+gg.Text;

				// Each failed check writes its message and calls Response.End, so the later checks
				// and the page content never run.
				if (dr["ulock"].ToString()=="1"){
					Response.Write(xml.GetStr("myspace/locked"));
					Response.End ();
				}

				if (dr["umark"].ToString()=="0"){
					Response.Write(xml.GetStr("myspace/notapproved"));
					Response.End ();
				}

				DateTime edate; 
				// Only past end dates are tested, and 1900-01-01 and 0001-01-01 never count as
				// expired.
				if (Convert.ToDateTime(dr["enddate"].ToString()) < DateTime.Now ){
					edate=Convert.ToDateTime(dr["enddate"].ToString());
					if (edate.ToString("yyyy-MM-dd")!="1900-01-01")
					{
						if (edate.ToString("yyyy-MM-dd")!="0001-01-01")
						{
							Response.Write(xml.GetStr("myspace/expired"));
							Response.End();
						}
					}
				}

				adv5=Config.Adv5;

				if (dr["spacetitle"].ToString()!=""){
					Title=dr["spacetitle"].ToString();
				}else{
					Title=Config.Title;
				}
				bottom=Config.bottom;
				if (Config.ValidateCode!="1"){
					vcode.Attributes.Add("style","display:none");
				}

				// A protected space opens for a matching pass parameter or for its signed-in
				// owner. Anyone else gets a script that asks for the password through
				// openpass.aspx and reloads the page with it as pass, or goes back if the dialog
				// is cancelled.
				if (dr["spacepass"].ToString()!=""){
					if (Request["pass"]==null || Request["pass"].ToString()!=dr["spacepass"].ToString()){
						if (Session["username"]==null || Session["username"].ToString()!=ViewState["username"].ToString()){
							Response.Write("<script>var arr = showModalDialog('openpass.aspx?dir="+ViewState["username"].ToString()+"'"+", '', 'dialogWidth:350px; dialogHeight:150px; status:0;help:0');if (arr!=null) window.location='myspace.aspx?username="+ViewState["username"].ToString()+"&pass='+arr;else history.go(-1);</script>");
							Response.Write(xml.GetStr("myspace/unable"));
							Response.End ();
						}
					}
				}

				Level level=new Level();
				Webdisk.Model.Level lv= level.GetLevelInfo (dr["level"].ToString());
				// When noshow4 is "1", a level whose money is above zero clears adv5.
				if (Config.noshow4=="1")
				{
					if (lv.money>0){
						adv5="";
					}
				}

				// A limit7 value other than "1" on the owner's level blocks the page for every
				// visitor.
				if (lv.limit7 != "1") {
					Response.Write(xml.GetStr("myspace/notauthorized"));
					Response.End ();
				}

				// Fields pair as title and address: 0 and 1, 2 and 3, 4 and 5, 6 and 7. Each pair
				// with a non-empty title becomes an HTML-encoded link, and spacing follows all but
				// the fourth. So "a`b``````" yields one link titled "a" pointing to "b".
				if (dr["link"].ToString()!=""){
					string[] arlin = dr["link"].ToString().Split('`');
					if (arlin[0]!=""){
						urlstr=urlstr+"<a href='"+HttpUtility.HtmlEncode(arlin[1])+"' target=_blank class='webfiletopfont2'><img src='pics/point.gif' border=0>"+HttpUtility.HtmlEncode(arlin[0])+"</a>&nbsp;&nbsp;&nbsp;&nbsp;";
					}
					if (arlin[2]!=""){
						urlstr=urlstr+"<a href='"+HttpUtility.HtmlEncode(arlin[3])+"' target=_blank class='webfiletopfont2'><img src='pics/point.gif' border=0>"+HttpUtility.HtmlEncode(arlin[2])+"</a>&nbsp;&nbsp;&nbsp;&nbsp;";
					}
					if (arlin[4]!=""){
						urlstr=urlstr+"<a href='"+HttpUtility.HtmlEncode(arlin[5])+"' target=_blank class='webfiletopfont2'><img src='pics/point.gif' border=0>"+HttpUtility.HtmlEncode(arlin[4])+"</a>&nbsp;&nbsp;&nbsp;&nbsp;";
					}
					if (arlin[6]!=""){
						urlstr=urlstr+"<a href='"+HttpUtility.HtmlEncode(arlin[7])+"' target=_blank class='webfiletopfont2'><img src='pics/point.gif' border=0>"+HttpUtility.HtmlEncode(arlin[6])+"</a>";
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}

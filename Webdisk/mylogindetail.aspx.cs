/*
 * Adds or edits one row of the session user's login table, with a password and fifteen permission
 * flags. Both access checks run on every request, so the button postback is covered as well. With
 * an id in the request, the first load fills the form from that row and stops if the row belongs
 * to someone else. The button builds a login model from the form, then either adds a row or
 * updates one. After an update it removes the owner's LoginOther cache entry before transferring
 * to the success page.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DBUtility;
	using Webdisk.DAL;
    using Webdisk.Model;
    using Level = Webdisk.DAL.Level;

    /// <summary>
    /// mylogindetail 的摘要说明。
    /// </summary>
    public class mylogindetail : System.Web.UI.Page
    {
		protected System.Web.UI.WebControls.Label showtitle;
		/// <summary>
		/// limit1 to limit15 map one-to-one to the limit1 to limit15 columns and to the limit1 to
		/// limit15 fields of the model.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox limit1;
		protected System.Web.UI.WebControls.CheckBox limit2;
		protected System.Web.UI.WebControls.CheckBox limit3;
		protected System.Web.UI.WebControls.CheckBox limit4;
		protected System.Web.UI.WebControls.CheckBox limit5;
		protected System.Web.UI.WebControls.CheckBox limit6;
		protected System.Web.UI.WebControls.CheckBox limit7;
		protected System.Web.UI.WebControls.CheckBox limit8;
		protected System.Web.UI.WebControls.CheckBox limit9;
		protected System.Web.UI.WebControls.CheckBox limit10;
		protected System.Web.UI.WebControls.CheckBox limit11;
		protected System.Web.UI.WebControls.CheckBox limit12;
		protected System.Web.UI.WebControls.CheckBox limit13;
		protected System.Web.UI.WebControls.CheckBox limit14;
		protected System.Web.UI.WebControls.CheckBox limit15;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.HtmlControls.HtmlInputText password;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		/// <summary>
		/// bll serves the limit12 check; lgbll reads, adds and updates login rows.
		/// </summary>
		User bll=new User();
        Webdisk.DAL.Login lgbll = new Webdisk.DAL.Login();
            

		private void Page_Load(object sender, System.EventArgs e)
		{
			//在此处放置用户代码以初始化页面
			Level.GetLoginInfo();
			// These checks sit outside the IsPostBack test, so a postback that skips them is
			// impossible.
			if (Cache["LoginOther" + Session["username"].ToString()] != null)
			{
				Server.Transfer("message_err.aspx?info=" + xml.GetStr("mylogin/notauthorized"), true);
				Response.End();
			}
			if (bll.GetUserLevelItem(Session["username"].ToString(), "limit12") != "1")
			{
				Server.Transfer("message_err.aspx?info=" + xml.GetStr("mylogin/notauth"), true);
				Response.End();
			}
			if ( !IsPostBack )
			{
				// An id in the request puts the page in modify mode; with no id, the form stays
				// empty for an add.
				if(Request["id"]!=null) //修改
				{
					showtitle.Text=xml.GetStr("mylogindetail/Modify");
					Button1.Value=xml.GetStr("mylogindetail/Modify");
			
                    DataRow item = lgbll.GetShowID(Tools.SqlFilter(Request["id"].ToString()));
                    // A missing row, or one whose username differs from the session user ignoring
                    // case, ends the response with the form unfilled.
                    if (item == null || item["username"].ToString().ToLower() != Session["username"].ToString().ToLower())
                    {
                        Response.End();
                    }
                    password.Value=item["password"].ToString();
					// Boxes are only ever switched on here; a column holding anything but "1"
					// leaves its box at the unchecked default.
					if(item["limit1"].ToString()=="1")
						limit1.Checked=true;
					if(item["limit2"].ToString()=="1")
						limit2.Checked=true;
					if(item["limit3"].ToString()=="1")
						limit3.Checked=true;
					if(item["limit4"].ToString()=="1")
						limit4.Checked=true;
					if(item["limit5"].ToString()=="1")
						limit5.Checked=true;
					if(item["limit6"].ToString()=="1")
						limit6.Checked=true;
					if(item["limit7"].ToString()=="1")
						limit7.Checked=true;
					if(item["limit8"].ToString()=="1")
						limit8.Checked=true;
					if(item["limit9"].ToString()=="1")
						limit9.Checked=true;
					if(item["limit10"].ToString()=="1")
						limit10.Checked=true;
					if(item["limit11"].ToString()=="1")
						limit11.Checked=true;
					if(item["limit12"].ToString()=="1")
						limit12.Checked=true;
					if(item["limit13"].ToString()=="1")
						limit13.Checked=true;
					if(item["limit14"].ToString()=="1")
						limit14.Checked=true;
					if(item["limit15"].ToString()=="1")
						limit15.Checked=true;	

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
		
		
		private void InitializeComponent()
		{    
			Button1.ServerClick += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		

		private void Button1_Click(object sender, System.EventArgs e)
		{
			Webdisk.Model.login models=new Webdisk.Model.login();

			// The owner always comes from the session, never from the form.
			models.username = Session["username"].ToString();
			
			// Request["id"] is read again on the postback, so the query string's id decides
			// between add and modify.
			if(Request["id"]!=null) //修改
				models.id = Request["id"].ToString();
			models.password=password.Value;
			// A checked box stores "1" and an unchecked box stores "", the same values that the
			// "1" tests in Page_Load and in mylogin.Show read back.
			if(limit1.Checked==true)
				models.limit1="1";
			else
				models.limit1="";
			if(limit2.Checked==true)
				models.limit2="1";
			else
				models.limit2="";
			if(limit3.Checked==true)
				models.limit3="1";
			else
				models.limit3="";
			if(limit4.Checked==true)
				models.limit4="1";
			else
				models.limit4="";
			if(limit5.Checked==true)
				models.limit5="1";
			else
				models.limit5="";
			if(limit6.Checked==true)
				models.limit6="1";
			else
				models.limit6="";
			if(limit7.Checked==true)
				models.limit7="1";
			else
				models.limit7="";
			if(limit8.Checked==true)
				models.limit8="1";
			else
				models.limit8="";
			if(limit9.Checked==true)
				models.limit9="1";
			else
				models.limit9="";
			if(limit10.Checked==true)
				models.limit10="1";
			else
				models.limit10="";
			if(limit11.Checked==true)
				models.limit11="1";
			else
				models.limit11="";
			if(limit12.Checked==true)
				models.limit12="1";
			else
				models.limit12="";
			if(limit13.Checked==true)
				models.limit13="1";
			else
				models.limit13="";
			if(limit14.Checked==true)
				models.limit14="1";
			else
				models.limit14="";
			if(limit15.Checked==true)
				models.limit15="1";				
			else
				models.limit15="";					

            //判断要添加的user是否存在
            if (Request["id"] == null && lgbll.Add(models))
            {
                Server.Transfer("message_ok.aspx?info=" + xml.GetStr("mylogindetail/successfullyadd") + "&url=mylogin.aspx", true);
            }
            else
            {
                lgbll.UserUpdate(models);
                if (Cache["LoginOther" + models.username] != null)
                {
                    // With the owner's LoginOther entry gone, the LoginOther checks on these pages
                    // stop applying to that username.
                    Cache.Remove("LoginOther" + models.username);
                }
                // Passing true to Server.Transfer keeps the form and query string; the info and
                // url values tell the success page what to show and where to go next.
                Server.Transfer("message_ok.aspx?info=" + xml.GetStr("mylogindetail/successfullyModify") + "&url=mylogin.aspx", true);
            }
		}
    }
}

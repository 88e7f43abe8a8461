/*
 * Adds a copyurl row or edits an existing one, depending on whether the request carries an "id".
 * On the first load with an id, the labels switch to the modify text and the fields are filled
 * from GetCopyUrlShow. On submit the same test picks an UPDATE or an INSERT, and a log entry is
 * written. Both checkboxes are stored as "1" when checked and as an empty string otherwise.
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
	public class admin_copyurl_add : System.Web.UI.Page
	{
        DAL.Other ot = new DAL.Other();
		protected System.Web.UI.WebControls.Label add;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.TextBox title;
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected System.Web.UI.WebControls.TextBox type;
		protected System.Web.UI.WebControls.CheckBox sht;
		protected System.Web.UI.WebControls.Button Submit1;
        protected System.Web.UI.WebControls.TextBox code;
        protected System.Web.UI.WebControls.CheckBox mr;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// With no session flag, or an empty one, the check is skipped. A flag lacking "f4"
			// writes the not-authorized text and ends the request.
			if (Session["adminabcdflag"] == null)
			{
			}
			else
			{
			    if (Session["adminabcdflag"].ToString() != "")
			    {
			        if (Session["adminabcdflag"].ToString().IndexOf("f4") == -1)
			        {
			            Response.Write(xml.GetStr("admin/notauthorized"));
			            Response.End();
			        }
			    }
			}
			// Fields are filled only on the first load, so text the user typed is not overwritten
			// before Submit1_Click reads it on the postback.
			if (!IsPostBack)
			{
                if (Request["id"] != null)
                {
                    add.Text = xml.GetStr("admin_copyurl_add/Modify");
                    Submit1.Text = xml.GetStr("admin_copyurl_add/Modify");
                    DataRow dr = ot.GetCopyUrlShow(Request["id"].ToString());
                    title.Text = dr["title"].ToString();
                    this.code.Text = dr["code"].ToString();
                    type.Text = dr["type"].ToString();
                    // The boxes are only ever set to checked here; a stored value other than "1"
                    // leaves them at their default.
                    if (dr["sht"].ToString() == "1")
                    {
                        sht.Checked = true;
                    }
                    if (dr["mr"].ToString() == "1")
                    {
                        mr.Checked = true;
                    }
                }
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
			this.Submit1.Click += new System.EventHandler(this.Submit1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Submit1_Click(object sender, System.EventArgs e)
		{
			string flag="";
            string mr1 = "";
			if(sht.Checked)
				flag="1";
            if(mr.Checked)
            {
                mr1="1";
                // Clearing mr on every row first means that, after the insert or update below
                // stores "1", the saved row is the only one with mr set.
                ot.ExeSql("update copyurl set mr=''");
            }
			
            DAL.Admin adm = new DAL.Admin();
			if(Request["id"]==null)
			{
                // Single quotes in title and type are doubled, so O'Neil is stored as O'Neil,
                // while quotes in code are dropped, so a'b is stored as ab.
                ot.ExeSql("insert into copyurl (title,code,type,sht,mr) values ('" + title.Text.Replace("'", "''") + "','" + this.code.Text.Replace("'", "") + "','" + type.Text.Replace("'", "''") + "','" + flag + "','" + mr1 + "')");
                adm.WriteLog(xml.GetStr("admin_copyurl/copy"),xml.GetStr("admin_copyurl_add/add") + title.Text);
                DBUtility.Tools.info(xml.GetStr("admin_copyurl_add/addsuccess"), 2, "admin_copyurl.aspx");
			}
			else
			{
                int id;
                // A non-numeric id leaves id at 0, so the update targets where id=0.
                int.TryParse(Request["id"].ToString(), out id);
				ot.ExeSql("update copyurl set title='"+title.Text.Replace("'","''")+"',code='"+this.code.Text.Replace("'","")+"',type='"+type.Text.Replace("'","''")+"',sht='"+flag+"',mr='"+mr1+"' where id="+id.ToString());
                adm.WriteLog(xml.GetStr("admin_copyurl/copy"),xml.GetStr("admin_copyurl_add/edit") + title.Text);
                DBUtility.Tools.info(xml.GetStr("admin_copyurl_add/editsuccess"), 2, "admin_copyurl.aspx");
			}
		}
	}
}

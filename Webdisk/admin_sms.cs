/*
 * Deletes stored short messages in bulk for an administrator. On load the page checks the session
 * permission flag. On submit, the handler builds a WHERE clause from the user name, the SendTime
 * range and the checked type boxes. It then deletes the matching rows from the message table,
 * writes an admin log entry and shows a success alert.
 */
namespace Webdisk
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DAL;

	public class admin_sms : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputText username;
		protected System.Web.UI.HtmlControls.HtmlInputText time1;
		protected System.Web.UI.HtmlControls.HtmlInputText time2;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox type1;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox type2;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox type3;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox type4;
		protected System.Web.UI.WebControls.Button Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox type5;

		void Page_Load(object sender, System.EventArgs e)
		{
			 // The flag string must contain "a8" for the page to continue. When the flag is null
			 // or empty, these checks are skipped and the page loads.
			 if (Session["adminabcdflag"]!=null)
			{
				if (Session["adminabcdflag"].ToString()!="")
				{
					if (Session["adminabcdflag"].ToString().IndexOf("a8")==-1)
					{
                        Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}
		}

		#region Web Form
		
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		
		private void InitializeComponent()
		{    
            this.Submit1.Click += new System.EventHandler(this._Submit1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void _Submit1_Click(object sender, System.EventArgs e)
		{
			// conditions collects terms that are ANDed together. typeConditions collects terms
			// that are ORed with one another.
			string conditions="";
			string typeConditions="";
			if (username.Value!="")//不选跳过
			{
				// Single quotes are doubled before each value is spliced into the SQL text. The
				// user name matches either the sender or the receiver.
				conditions+=" and ((From_User='"+username.Value.Replace("'","''")+"') or (To_User='"+username.Value.Replace("'","''")+"'))";
			}
			if (time1.Value!="")//不选跳过
			{
				conditions+=" and SendTime>='"+time1.Value.Replace("'","''")+"'";
			}
			if (time2.Value!="")//不选跳过
			{
				conditions+=" and SendTime<='"+time2.Value.Replace("'","''")+"'";
			}
			// type1 and type2 split type '1' messages by whether InceptTime is set. type3 to type5
			// match types '2' to '4'.
			if (type1.Checked)
			{
				typeConditions+=" or ((not InceptTime is null) and (type='1'))";
			}
			if (type2.Checked)
			{
				typeConditions+=" or ((InceptTime is null) and (type='1'))";
			}
			if (type3.Checked)
			{
				typeConditions+=" or (type='2')";
			}
			if (type4.Checked)
			{
				typeConditions+=" or (type='3')";
			}
			if (type5.Checked)
			{
				typeConditions+=" or (type='4')";
			}
			User dal_user=new User();
			// The leading 1=1 lets every filter start with " and", and 1=2 lets every type term
			// start with " or". With user bob and only type3 checked, the statement becomes:
			// delete from message where (1=1 and ((From_User='bob') or (To_User='bob'))) and (1=2
			// or (type='2')). With nothing filled in and nothing checked, it is delete from
			// message where (1=1), which removes every row.
			dal_user.ExeSql("delete from message where (1=1"+conditions+")"+(typeConditions==""?"":" and (1=2"+typeConditions+")"));
			Admin dal_admin=new Admin();
			dal_admin.WriteLog(xml.GetStr("admin_sms/shortmessages"),xml.GetStr("admin_sms/Deleteshortmessages"));
            Response.Write("<script>alert('" + xml.GetStr("admin_sms/Successfullydeleted") + "');</script>");
		}

	}

}

/*
 * Lets a user choose a paid level and an amount before moving on to a second payment page. On the
 * first request it binds all levels from Level.LevelAll1 to payall and fills payuser from the
 * encrypted username cookie. The button handler forwards the chosen type and amount to pay2.aspx,
 * or sends the user to an error page. The public Show helpers turn raw level column strings into
 * display text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Webdisk.DBUtility;
using Webdisk.DAL;
namespace Webdisk
{
	/// <summary>
	/// pay 的摘要说明。
	/// </summary>
	public class pay : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.HtmlControls.HtmlInputText paycount;
		protected System.Web.UI.HtmlControls.HtmlInputText cardcode;
		protected System.Web.UI.HtmlControls.HtmlInputText cardpass;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
		protected System.Web.UI.WebControls.DataList DataList1;
		protected System.Web.UI.HtmlControls.HtmlInputText payuser;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.DataList payall;


		protected void Page_Load(object sender, System.EventArgs e)
		{			
			// 在此处放置初始化页的用户代码
			if (Page.IsPostBack==false)
			{
				Level Lv=new Level();
				DataSet ds=Lv.LevelAll1();
				payall.DataSource=ds.Tables[0].DefaultView;
				payall.DataBind();
				// DataBind has already read the rows, so the DataSet can be released.
				ds.Dispose();

				if (Request.Cookies["username"] != null)
				{
					// The cookie is decrypted with Tools.Key first, then URL-decoded and filtered.
					payuser.Value=Tools.SqlFilter(Server.UrlDecode(Tools.Decrypt(Request.Cookies["username"].Value,Tools.Key)));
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
			this.Submit1.ServerClick += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

	

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// Both a selected "rad" value and a non-empty amount are needed; any other case falls
			// through to the error transfer.
			if (Request.Form["rad"]!=null)
			{
				if (Tools.SqlFilter(paycount.Value)!="")
				{
					Server.Transfer("pay2.aspx?payuser="+Tools.SqlFilter(payuser.Value)+"&type="+Tools.SqlFilter(Request.Form["rad"].ToString())+"&paycount="+Tools.SqlFilter(paycount.Value));
					return;
				}
			}
			// Reached when no type was chosen or the amount is empty.
			Server.Transfer("message_err.aspx?info="+xml.GetStr("pay/type"),true);
					
		}


	
		/// <summary>
		/// null, "" and "0" all give the free text; for example "30" with period "month" gives
		/// "30", the pay/yuan text, then "/month".
		/// </summary>
		public string Show(string money,string period)
		{
			switch (money)
			{
				case null:
				case "":
					return xml.GetStr("pay/Free");
				default:
					return money+xml.GetStr("pay/yuan")+"/"+period;
				case "0":
					return xml.GetStr("pay/Free");
			}
           
		}
        


		/// <summary>
		/// "0" means no limit; other values get an "M" suffix, so "100" becomes "100M".
		/// </summary>
		public string Show1(string str)
		{
			if (str=="0")
			{
				return xml.GetStr("pay/Nolimit");
			}
			else
			{
				return str+"M";
			}
		}
		/// <summary>
		/// Like Show1, but without a unit suffix.
		/// </summary>
		public string Show11(string str)
		{
			if (str=="0")
			{
				return xml.GetStr("pay/Nolimit");
			}
			else
			{
				return str;
			}
		}
		public string Show2(string limit1,string limit2,string limit3,string limit4,string limit5,string limit6,string limit7,string limit8,string limit9,string limit10,string limit11,string limit12)
		{
			string message="";
			// These two checks look only at limit1 to limit11; limit12 is read only in the listing
			// branch below.
			if (limit1!="1" && limit2!="1" && limit3!="1" && limit4!="1" && limit5!="1" && limit6!="1" && limit7!="1" && limit8!="1" && limit9!="1" && limit10!="1" && limit11!="1")
			{
				message=xml.GetStr("pay/Allforbidden");
			}
			else if (limit1=="1" && limit2=="1" && limit3=="1" && limit4=="1" && limit5=="1" && limit6=="1" && limit7=="1" && limit8=="1" && limit9=="1" && limit10=="1" && limit11=="1")
			{
				message=xml.GetStr("pay/Nolimit");
			}
			else
			{
				// Each flag equal to "1" adds its text after a comma: with only limit1 and limit4
				// set, the result is the Adding and Upload texts joined by one comma.
				if (limit1=="1")
				{
					message+=","+xml.GetStr("pay/Adding");
				}
				if (limit2=="1")
				{
					message+=","+xml.GetStr("pay/Modification");
				}
				if (limit3=="1")
				{
					message+=","+xml.GetStr("pay/Deleting");
				}
				if (limit4=="1")
				{
					message+=","+xml.GetStr("pay/Upload");
				}
				if (limit5=="1")
				{
					message+=","+xml.GetStr("pay/Sharing");
				}
				if (limit6=="1")
				{
					message+=","+xml.GetStr("pay/Download");
				}
				if (limit7=="1")
				{
					message+=","+xml.GetStr("pay/Outsidespace");
				}
				if (limit8=="1")
				{
					message+=","+xml.GetStr("pay/Pickupcode");
				}
				if (limit9=="1")
				{
					message+=","+xml.GetStr("pay/Forwarding");
				}
				if (limit10=="1")
				{
					message+=","+xml.GetStr("pay/Compressing");
				}
				if (limit11=="1")
				{
					message+=","+xml.GetStr("pay/Uploadcode");
				}
				if (limit12=="1")
				{
					message+=","+xml.GetStr("pay/Subaccount");
				}
				// Removes the comma added before the first item.
				if (message.StartsWith(","))
				{
					message=message.Remove(0,1);
				}
			}
			
			return message;
		}
		/// <summary>
		/// Like Show1, but with a "K" suffix.
		/// </summary>
		public string Show3(string str)
		{
			if (str=="0")
			{
				return xml.GetStr("pay/Nolimit");
			}
			else
			{
				return str+"K";
			}
		}
		/// <summary>
		/// "1" shows a check mark and any other value shows a cross.
		/// </summary>
		public string Show4(string str)
		{
			if (str=="1")
			{
				return "√";
			}
			else
			{
				return "×";
			}
		}

	}
}

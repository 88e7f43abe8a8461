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
				ds.Dispose();

				if (Request.Cookies["username"] != null)
				{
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
			if (Request.Form["rad"]!=null)
			{
				if (Tools.SqlFilter(paycount.Value)!="")
				{
					Server.Transfer("pay2.aspx?payuser="+Tools.SqlFilter(payuser.Value)+"&type="+Tools.SqlFilter(Request.Form["rad"].ToString())+"&paycount="+Tools.SqlFilter(paycount.Value));
					return;
				}
			}
			Server.Transfer("message_err.aspx?info="+xml.GetStr("pay/type"),true);
					
		}


	
		public string Show(string str1,string str2)
		{
			switch (str1)
			{
				case null:
				case "":
					return xml.GetStr("pay/Free");
				default:
					return str1+xml.GetStr("pay/yuan")+"/"+str2;
				case "0":
					return xml.GetStr("pay/Free");
			}
           
		}
        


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
		public string Show2(string str1,string str2,string str3,string str4,string str5,string str6,string str7,string str8,string str9,string str10,string str11,string str12)
		{
			string message="";
			if (str1!="1" && str2!="1" && str3!="1" && str4!="1" && str5!="1" && str6!="1" && str7!="1" && str8!="1" && str9!="1" && str10!="1" && str11!="1")
			{
				message=xml.GetStr("pay/Allforbidden");
			}
			else if (str1=="1" && str2=="1" && str3=="1" && str4=="1" && str5=="1" && str6=="1" && str7=="1" && str8=="1" && str9=="1" && str10=="1" && str11=="1")
			{
				message=xml.GetStr("pay/Nolimit");
			}
			else
			{
				if (str1=="1")
				{
					message+=","+xml.GetStr("pay/Adding");
				}
				if (str2=="1")
				{
					message+=","+xml.GetStr("pay/Modification");
				}
				if (str3=="1")
				{
					message+=","+xml.GetStr("pay/Deleting");
				}
				if (str4=="1")
				{
					message+=","+xml.GetStr("pay/Upload");
				}
				if (str5=="1")
				{
					message+=","+xml.GetStr("pay/Sharing");
				}
				if (str6=="1")
				{
					message+=","+xml.GetStr("pay/Download");
				}
				if (str7=="1")
				{
					message+=","+xml.GetStr("pay/Outsidespace");
				}
				if (str8=="1")
				{
					message+=","+xml.GetStr("pay/Pickupcode");
				}
				if (str9=="1")
				{
					message+=","+xml.GetStr("pay/Forwarding");
				}
				if (str10=="1")
				{
					message+=","+xml.GetStr("pay/Compressing");
				}
				if (str11=="1")
				{
					message+=","+xml.GetStr("pay/Uploadcode");
				}
				if (str12=="1")
				{
					message+=","+xml.GetStr("pay/Subaccount");
				}
				if (message.StartsWith(","))
				{
					message=message.Remove(0,1);
				}
			}
			
			return message;
		}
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

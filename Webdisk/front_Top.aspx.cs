/*
 * Sets the version string the page shows and, on each load, asks a remote checking page for an
 * info text, sending the site address, the server's local IP, the version and the site title.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.IO;



namespace Webdisk
{
	/// <summary>
	/// admin_Top 的摘要说明。
	/// </summary>
	public class admin_Top : System.Web.UI.Page
	{
		protected string info;
		protected string var;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			var="4.1";
			// Any network or decoding failure is caught and ignored, leaving info unset.
			try
			{
				Byte[] result = new Byte[38192];
				HttpWebRequest Req = (HttpWebRequest)WebRequest.Create("http://vendor.example/checkinfo.asp?url="+Webdisk.DAL.Other.GetWebSite()+"&ip="+Request.ServerVariables["LOCAL_ADDR"].ToString()+"&var=4.1&title="+Server.UrlEncode(Webdisk.DAL.Config.Title));
				using (HttpWebResponse Resp = (HttpWebResponse)Req.GetResponse())
				using (Stream stream = Resp.GetResponseStream())
				{
					// One Read fills at most 38192 bytes and may return fewer than the whole
					// response, so info holds only the first chunk, decoded with the default
					// encoding.
					int i = stream.Read(result, 0, result.Length);
					info = System.Text.Encoding.Default.GetString(result, 0, i);
				}
			}
			catch
			{}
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

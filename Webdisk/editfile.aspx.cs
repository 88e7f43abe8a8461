/*
 * Opens a text file from a user's disk area in an editor box and writes it back, either over the
 * same file or under a new name in the same folder. Page_Load checks login and edit rights on
 * every request and splits the Path query into owner and folder. On the first request it validates
 * the file name and extension and loads the text. The owner, folder, file name and extension are
 * kept in ViewState for the save handlers, and OnInit binds view state to the session.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.IO;
	using System.Text;
	using System.Web ;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.Security;
	using System.Security.Cryptography;
	using Webdisk.DAL;
	using Webdisk.DBUtility;
	using Login = Webdisk.DAL.Login;

	/// <summary>
	///	editfile 的摘要说明。
	/// </summary>
	public class editfile : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Header; //文件编辑区
		protected System.Web.UI.HtmlControls.HtmlInputButton SaveBtn; //保存
		protected System.Web.UI.WebControls.ImageButton homeLink; //返回 
		protected System.Web.UI.HtmlControls.HtmlInputText SaveAsTxt; //另存文本框
		protected System.Web.UI.HtmlControls.HtmlInputButton SaveAs; //另存按钮
		/// <summary>
		/// Set only during the first load; the save handlers read the name back from ViewState
		/// instead.
		/// </summary>
		private string filename;
		/// <summary>
		/// Kept in ViewState so Save As can reuse the original extension, dot included, on a
		/// postback.
		/// </summary>
		private string ExtensionName { get { return (string)ViewState["ExtensionName"]; } set { ViewState["ExtensionName"]=value; } }
		User user=new User();//操作数据库
		
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit3;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.WebControls.TextBox CodeText;

		#region Page_Load事件处理
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			Level.GetLoginInfo();

			AllPath allpath=new AllPath();
			string path1,username1;
			
			//判断是否属于当前用户或当前用户是否有编辑权限
			if((Tools.SqlFilter(Request.QueryString["Path"]).Substring(0,1)=="/"))
			{
				ViewState["username"]=Session["username"].ToString();
				ViewState["path1"]=Tools.SqlFilter(Request.QueryString["Path"].ToString());
			}
			else
			{
				path1="";
				username1="";
				// A single slash means the folder is the owner's root, so "bob/" gives owner "bob"
				// and folder "/". With more slashes, the first slash before the final character
				// splits them, so "bob/docs/" gives owner "bob" and folder "/docs/".
				if(Request.QueryString["Path"].IndexOf("/")==Request.QueryString["Path"].LastIndexOf("/"))
				{
					path1="/";
					username1=Request.QueryString["Path"].Substring(0,Request.QueryString["Path"].IndexOf("/"));
				}
				else
				{
					path1=Tools.SqlFilter(Request.QueryString["Path"]).Substring(Tools.SqlFilter(Request.QueryString["Path"]).IndexOf("/",0,Tools.SqlFilter(Request.QueryString["Path"]).Length-1));
					username1=Tools.SqlFilter(Request.QueryString["Path"]).Substring(0,Tools.SqlFilter(Request.QueryString["Path"]).IndexOf("/",0,Tools.SqlFilter(Request.QueryString["Path"]).Length-1));
				}
				ViewState["username"]=username1;
				ViewState["path1"]=path1;
				// Another user's folder is refused only when there is no edit grant and the owner
				// is not the current user.
				if(!allpath.GetEdit(Session["username"].ToString(),path1,username1)) //获得编辑权限
				{
					if(username1!=Session["username"].ToString())//判断是否属于当前用户
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notauthorized"),true);
						return;
					}
				}
			}

			// Apart from folder rights, the account itself must have limit2 equal to "1".
			if( user.GetUserLevelItem(Session["username"].ToString(),"limit2")!="1") //判断当前用户是否有编辑权限
			{
				Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notauthorized"),true);
				Response.End();	//结束页面 
			}

			// When the LoginOther cache entry exists for this user, limit2 is read again from the
			// database using the password decrypted from the cookie. The same rule is then applied
			// to that fresh row.
			if(Cache["LoginOther"+Session["username"].ToString()]!=null)
			{
				Login login=new Login();
				DataRow row=login.GetShow(Session["username"].ToString(),Tools.Decrypt(Request.Cookies["password"].Value,Tools.Key));
				if(row["limit2"].ToString()!="1")
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notauth"),true);
					Response.End();
				}
			}

			if(!this.Page.IsPostBack)
			{
				if(Request.QueryString["file"]==null)
				{
					Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/Invalidparameter"),true);
					return;
				}

				//验证过去的value的值是否合法
				#region 异常断定
				try
				{
					filename=Tools.SqlFilter(Request.QueryString["file"].ToString());

					//以下语句为过滤恶意用户输入带“../”的非法用户...//
					if(HasParentSegment(filename) || (!filename.StartsWith("/") && !filename.StartsWith(ViewState["username"].ToString()+ViewState["path1"].ToString()))) 
					{	
						Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/save"),true);
					}
					else
					{
						// Searches backward from the last character and skips index 0, so
						// "/docs/a.txt" gives ".txt". A name with no dot makes Substring throw,
						// and the catch below handles it.
						ExtensionName=filename.Substring(filename.LastIndexOf(".",filename.Length-1,filename.Length-1),filename.Length-filename.LastIndexOf(".",filename.Length-1,filename.Length-1));//获得扩展名
						string extension=ExtensionName.Remove(0,1);
						//根据配置文件配置的编辑类型设置控制编辑器对不支持类型的编辑...//
						if(Config.Uploadmode=="1")//如果是无类型限制也至少要控制在不能编辑病毒等执行文件类型...//
						{
							// Mode "1" blocks extensions found anywhere in NoType, and mode "2"
							// admits only those found in AllowType. Any other mode applies neither
							// check.
							if (Config.NoType.IndexOf(extension,0,Config.NoType.Length)>=0)
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notallowed"),true);
								Response.End();
							}
						}
						else if(Config.Uploadmode=="2")
						{
							if (Config.AllowType.IndexOf(extension,0,Config.AllowType.Length)==-1)
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notallowed"),true);
								Response.End();
							}
						}

						StreamReader sr;
						// A "/"-rooted name is relative to the session user's folder; any other
						// name already begins with the owner name.
						if(filename.StartsWith("/"))
						{
							sr=new StreamReader(Other.GetPath(Session["username"].ToString()+filename),System.Text.Encoding.GetEncoding(xml.GetCode()));
						}
						else
						{
							sr=new StreamReader(Other.GetPath(filename),System.Text.Encoding.GetEncoding(xml.GetCode()));
						}
						this.CodeText.Text=sr.ReadToEnd();
						sr.Close();
						this.Header.Text=xml.GetStr("editfile/Currentfile")+" <b>"+filename+"</b>";
						ViewState["filename"]=filename; //将文件名存放在一个隐藏字段中...//
					}
				}
				catch //当取得的Value值有误时
				{
					// Any failure while validating or reading shows an error with a link that
					// reloads this page with the same query string.
					Tools.ReportError(xml.GetStr("editfile/Cannotopen"),"",xml.GetStr("editfile/wait")+" <a href='editfile.aspx?"+Request.QueryString+"'>&lt;"+xml.GetStr("editfile/Refresh")+"&gt;</a>");
				}
				#endregion
			}
		}

		#endregion

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);

			#region 设置防伪验证
			// Tying view state to the session ID makes view state posted from another session fail
			// validation. It has to be set here, before view state is loaded.
			this.ViewStateUserKey=Session.SessionID; //设置防伪验证
			#endregion
		}

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.homeLink.Click+=new ImageClickEventHandler(homeLink_Click);
			this.CheckBox1.CheckedChanged+=new EventHandler(CheckBox1_CheckedChanged);
			this.SaveBtn.ServerClick+=new EventHandler(SaveBtn_ServerClick);
			this.SaveAs.ServerClick+=new EventHandler(SaveAs_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region 返回按钮处理
		private void homeLink_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Response.Redirect("ContentPane.aspx?Path="+Server.UrlEncode(Tools.SqlFilter(Request.QueryString["Path"])));
		}
		#endregion

		#region 是否自动换行控制
		private void CheckBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			CodeText.Wrap = CheckBox1.Checked;
		}
		#endregion

		#region 保存处理
		private void SaveBtn_ServerClick(object sender, System.EventArgs e)
		{
			try
			{
				Level.GetLoginInfo();
				FileStream fs ;
				// Writes to the path fixed on the first load. FileMode.Create truncates an
				// existing file, so the saved text replaces the whole content.
				if(ViewState["filename"].ToString().StartsWith("/"))
				{
					fs =new FileStream(Other.GetPath(Session["username"].ToString()+ViewState["filename"] ),FileMode.Create,FileAccess.Write,FileShare.None);
				}
				else
				{
					fs =new FileStream(Other.GetPath(ViewState["filename"].ToString()),FileMode.Create,FileAccess.Write,FileShare.None);
				}

				StreamWriter f=new StreamWriter(fs,System.Text.Encoding.GetEncoding(xml.GetCode()));//声明一个文件流对象
				f.Write(CodeText.Text);
				// The writer is closed before the stream so its buffered text is flushed to the
				// file.
				f.Close();
				fs.Close();
				Server.Transfer("message_ok.aspx?info="+Server.UrlEncode(xml.GetStr("editfile/saved")+ViewState["filename"].ToString()+"  "+xml.GetStr("editfile/Timemodified")+" "+DateTime.Now.ToString())+"&url=ContentPane.aspx?Path="+Tools.SqlFilter(Request.QueryString["Path"].ToString()),true);
			}
			catch
			{
			}
		}
		#endregion

		#region 另存处理
		private void SaveAs_ServerClick(object sender, System.EventArgs e)
		{
			Level.GetLoginInfo();
			if(SaveAsTxt.Value!= "")
			{
				// The new name must come through FilterStrDir unchanged, and the Path query must
				// contain no parent segment.
				if(Tools.FilterStrDir(SaveAsTxt.Value)==SaveAsTxt.Value && !HasParentSegment(Request.QueryString["path"]))
				{
				//在新的文件中保存数据
				if(Config.NoType.IndexOf(ExtensionName.Remove(0,1),0,Config.NoType.Length)==-1)
				{
					//写文件流

					try
					{
						FileStream fs ;
						//判断路径是从用户根目录来的还是从网盘的根目录来的。
						//如果用户从包含用户名的目录中来，则按用户名的根目录计算路径。否则认为是从网盘根目录开始的（即上面核对过的用户名+目录）。
						if(Tools.SqlFilter(Request.QueryString["file"].ToString()).StartsWith("/"))
						{
							// The copy keeps the original extension. For example, name "copy" with
							// ".txt", owner "bob" and folder "/docs/" gives "bob/docs/copy.txt".
							// Files rooted at "/" are copied into the session user's root instead.
							fs=new FileStream(Other.GetPath(Session["username"].ToString()+"/"+SaveAsTxt.Value+ExtensionName),FileMode.Create,FileAccess.Write,FileShare.None);
						}
						else
						{	
							fs=new FileStream(Other.GetPath(ViewState["username"].ToString()+ViewState["path1"].ToString()+SaveAsTxt.Value+ExtensionName),FileMode.Create,FileAccess.Write,FileShare.None);
						}

						StreamWriter f=new StreamWriter(fs,System.Text.Encoding.GetEncoding(xml.GetCode()));//声明一个文件流对象
						f.Write(CodeText.Text);
						f.Close();
						fs.Close();
						//记录保存的文件到SaveToDisk表...//
						FileOpr fileOpr=new FileOpr();
						//保存记录操作...//
						fileOpr.SaveAsFile(this.ViewState["username"].ToString(),Tools.SqlFilter(Request.QueryString["file"].ToString()),ViewState["path1"].ToString(),SaveAsTxt.Value+ExtensionName);
						if(Tools.SqlFilter(Request.QueryString["Path"].ToString())!="/")
							Server.Transfer("message_ok.aspx?info="+Server.UrlEncode(xml.GetStr("editfile/saved")+SaveAsTxt.Value+ExtensionName+"  "+xml.GetStr("editfile/Timemodified")+" "+DateTime.Now.ToString())+"&url=ContentPane.aspx?Path="+Tools.SqlFilter(Request.QueryString["Path"].ToString()),true);
						else
							Server.Transfer("message_ok.aspx?info="+Server.UrlEncode(xml.GetStr("editfile/saved")+SaveAsTxt.Value+ExtensionName+"  "+xml.GetStr("editfile/Timemodified")+" "+DateTime.Now.ToString())+"&url=ContentPane.aspx?Path="+Tools.SqlFilter(Request.QueryString["Path"].ToString()),true);
					}
					catch 
					{
					}
				}
				else
				{					
					//转向错误提示页面...//
					Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/Forbid"),true);
				}
				}
				else
				{					
					// Reached when FilterStrDir changed the name or the Path query holds a parent
					// segment.
					Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/illegalcharacter"),true);
				}
			}
			else
			{				
				//转向错误提示页面...//
				Server.Transfer("message_info2.aspx?info="+xml.GetStr("editfile/enter"),true);
			}
		}

		#endregion

		/// <summary>
		/// Turns backslashes into slashes first, so "a\..\b" is caught as well as "a/../b". A null
		/// value returns false.
		/// </summary>
		private static bool HasParentSegment(string value)
		{
			return value!=null && value.Replace("\\","/").IndexOf("../")>=0;
		}
	}
}

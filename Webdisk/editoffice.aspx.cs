/*
 * Lets a logged-in user open a Word or Excel file from the disk for editing and then write it
 * back. On first load the page works out the owner and folder from the Path query value and checks
 * edit rights and the limit2 level. It then copies the chosen file to a per-user temporary file
 * under usertmp and sets docpath and type. The folder, owner, file name and extension are kept in
 * ViewState. Button1's click copies the temporary file back over the original, deletes it and
 * returns to ContentPane.aspx, so it needs an earlier first load by the same session user.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Scripting;
namespace Webdisk
{
    /// <summary>
    /// editoffice 的摘要说明。
    /// </summary>
    public class editoffice : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
        User user = new User();
        /// <summary>
        /// Set on first load to the site URL of the temporary copy; it stays null on postbacks.
        /// </summary>
        protected  string docpath ;
        /// <summary>
        /// Set only on first load: "Word" for a ".doc" extension and "Excel" for every other
        /// extension.
        /// </summary>
        protected string type ;
		 
		
        private void Page_Load(object sender, System.EventArgs e)
        {
			//判断用户是否登录				
			Level.GetLoginInfo();
			// Everything below runs only on the first request, and the click handler relies on the
			// ViewState values set here.
			if(!this.Page.IsPostBack)
			{
					AllPath allPath=new AllPath ();

                    string dir;
                    string username;

					// A Path starting with '/' is a folder in the session user's own space, so no
					// shared-edit check is made.
					if (Tools.SqlFilter(Request.QueryString["Path"]).Substring(0,1) == "/")
					{
					
						dir =Tools.SqlFilter(Request.QueryString["Path"].ToString() ) ;
						this.ViewState["username"] = Session["username"].ToString(); 
						this.ViewState["path1"]= dir; 
					}
					else
					{
						dir = "" ;
						username = "" ;
						// Taking this branch means Path holds more than one slash.
						if (Request.QueryString["Path"].IndexOf("/") != Request.QueryString["Path"].LastIndexOf("/")) 
						{
            				// For 'bob/docs/a/', the first slash is at index 3, so dir becomes
            				// '/docs/a/' and username becomes 'bob'.
            				dir = Tools.SqlFilter(Request.QueryString["Path"]).Substring (Tools.SqlFilter(Request.QueryString["Path"]).IndexOf ("/" ,0, Tools.SqlFilter(Request.QueryString["Path"]).Length - 1)) ;
            				username = Tools.SqlFilter(Request.QueryString["Path"]).Substring(0,Tools.SqlFilter(Request.QueryString["Path"]).IndexOf ("/" ,0, Tools.SqlFilter(Request.QueryString["Path"]).Length - 1));

						}
						else
						{
							// With a single slash, as in 'bob/', the owner is the text before it
							// and the folder is the root.
							dir = "/";
            				username = Request.QueryString["Path"].Substring(0,Request.QueryString["Path"].IndexOf("/"));
						}
			
						this.ViewState["username"] = username;

						this.ViewState["path1"]=dir;
						// When GetEdit refuses, the request goes on only if the owner taken from
						// Path is the session user.
						if(!allPath.GetEdit(Session["username"].ToString() ,dir, username))
						{
							if(username!=Session["username"].ToString())
							{
								Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notauthorized")+"");
								return;
							}
						}
					}

					// Independent of folder rights, the user's level must have limit2 set to "1".
					if(user.GetUserLevelItem(Session["username"].ToString(),"limit2")!="1")
					{
						Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notauthorized")+"");
						Response.End();
					}

					//检查用户是否永久登陆
					if(Cache["LoginOther"+Session["username"].ToString()]!=null)
					{
						// For a user marked in the cache under "LoginOther", the record is re-read
						// with the password decrypted from the cookie, and limit2 is checked
						// again.
						Webdisk.DAL.Login login=new Webdisk.DAL.Login();
						DataRow dr=login.GetShow(Session["username"].ToString(),Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value,Webdisk.DBUtility.Tools.Key));
						if(dr["limit2"].ToString()!="1")	
						{
							Server.Transfer("message_err.aspx?info="+xml.GetStr("editfile/notauth")+"");
							Response.End();
						}
						
					}

					FileSystemObjectClass fso = new FileSystemObjectClass(); 
						
					// Creates usertmp on demand so that the copy below has a target folder.
					if (!fso.FolderExists(Server.MapPath("~/usertmp")))
					{
					
						fso.CreateFolder(Server.MapPath("~/usertmp"));
					}

                            string strname = Webdisk.DBUtility.Tools.SqlFilter(Request.QueryString["file"].ToString());
                            // After backslashes are turned into slashes, any '../' is refused. A
                            // name without a leading '/' must begin with the owner plus folder,
                            // e.g. 'bob/docs/a/'.
                            if (strname.Replace("\\", "/").IndexOf("../") >= 0 || (!strname.StartsWith("/") && !strname.StartsWith(this.ViewState["username"].ToString() + this.ViewState["path1"].ToString())))
                            {
                                Server.Transfer("message_err.aspx?info=" + xml.GetStr("editfile/save"));
                            }
                            // Takes everything from the last dot, so 'bob/docs/report.doc' gives
                            // '.doc'. The comparison below is case-sensitive, so '.DOC' gives
                            // Excel.
                            string ext = strname.Substring(strname.LastIndexOf(".", strname.Length - 1, strname.Length - 1),
                                strname.Length - strname.LastIndexOf(".", strname.Length - 1, strname.Length - 1));
					        ViewState["ext"] = ext;
					        ViewState["upstr"] = strname;
                    if (ext == ".doc")
                    {
							type="Word";
					}
					else
					{
							type="Excel";
					}

					if(strname.StartsWith("/"))
					{

						// A leading '/' means the file is in the session user's own space, so the
						// user name is prefixed before mapping. The overwrite means each user
						// keeps one working copy per extension.
						System.IO.File.Copy (Other.GetPath(Session["username"].ToString() + strname),Server.MapPath("usertmp")+"\\"+Session["username"].ToString()+"tmp"+ext,true);
                        docpath = Webdisk.DAL.Other.GetWebSite() + "/usertmp/" + Session["username"].ToString() + "tmp" + ext;
                    }
					else
					{
						System.IO.File.Copy (Other.GetPath(strname),Server.MapPath("usertmp")+"\\"+Session["username"].ToString()+"tmp"+ext,true);
                        docpath = Webdisk.DAL.Other.GetWebSite() + "/usertmp/" + Session["username"].ToString() + "tmp" + ext;
					}
			}
        }

        #region Web Form Designer generated code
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
			Button1.ServerClick += new System.EventHandler(Button1_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);
        }
		/// <summary>
		/// Reverses the load step: it copies the working copy over the original named by upstr,
		/// using the same prefix rule, and then deletes the working copy.
		/// </summary>
		private void Button1_ServerClick(object sender, System.EventArgs e)
		{
			if(ViewState["upstr"].ToString().StartsWith("/"))
			{
			
				System.IO.File.Copy (Server.MapPath("usertmp")+"\\"+Session["username"].ToString()+"tmp"+ViewState["ext"].ToString(),Other.GetPath(Session["username"].ToString() + ViewState["upstr"].ToString()),true);
			}
			else
			{
				System.IO.File.Copy (Server.MapPath("usertmp")+"\\"+Session["username"].ToString()+"tmp"+ViewState["ext"].ToString(),Other.GetPath(ViewState["upstr"].ToString()),true);

			}
			System.IO.File.Delete (Server.MapPath("usertmp")+"\\"+Session["username"].ToString()+"tmp"+ViewState["ext"].ToString());
			// Returns to the listing for the same Path, which is filtered again and URL-encoded.
			Response.Redirect("ContentPane.aspx?Path="+Server.UrlEncode(Tools.SqlFilter(Request.QueryString["Path"]))+"");

		}
        #endregion
    }
}

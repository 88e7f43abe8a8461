/*
 * Lists shared directories from the allpath table in a sortable, paged grid and applies batch
 * admin actions to the rows ticked in it. Page_Load may stop the request on a permission flag in
 * the session. On first load it seeds sort, page size and page number in view state, which
 * DataGrid_Sort, Webdiyer_PageChanged and the search button change before BindGrid rebuilds the
 * filter. The pin, recommend, cancel and delete buttons read row ids from the hidden
 * HdnSelectedValues field, run one SQL statement per numeric id, rebind the grid and write an
 * admin log entry. The other public methods format grid columns.
 */
namespace Webdisk {
	using System;
	using System.Web.UI.WebControls;
    /// <summary>
    ///sharemanage 的摘要说明。
    /// </summary>
	public class sharemanage : System.Web.UI.Page
	{
        Webdisk.DAL.User userbll = new Webdisk.DAL.User();   
        Webdisk.DAL.Admin adminbll = new Webdisk.DAL.Admin();

		protected System.Web.UI.WebControls.LinkButton share1;
		protected System.Web.UI.WebControls.LinkButton share2;
		protected System.Web.UI.WebControls.LinkButton share3;
		protected System.Web.UI.WebControls.DataGrid DataGrid;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.TextBox key;
		
		 
		//定义的使用的类
		protected Wuqi.Webdiyer.AspNetPager Pager;

		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button btnlock;
		protected System.Web.UI.WebControls.Button btnunlock;
		
		protected System.Web.UI.WebControls.Button btnmark;
		protected System.Web.UI.WebControls.Button btnunmark;
		/// <summary>
		/// Comma-separated ids filled in on the client; every action loop skips element 0, so the
		/// list is expected to start with a comma.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		protected System.Web.UI.WebControls.Button btncancel, btndel;
    
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The request stops only when the flag exists, is non-empty and lacks "c1";
            // Response.End prevents any further processing or binding.
            if (Session["adminabcdflag"] != null)
            {
                if (Session["adminabcdflag"].ToString() != "")
                {
                    if (Session["adminabcdflag"].ToString().IndexOf("c1") == -1)
                    {
                        Response.Write(xml.GetStr("admin/notauthorized"));
                        Response.End();
                    }
                }
            }
            if (!Page.IsPostBack)
            {
                // Initial view: sorted by id descending, page 1, page size parsed from
                // Config.linecount, which must be an integer string.
                ViewState["Sort1"] = "id";
                ViewState["Sort2"] = "DESC";
                ViewState["pagesize"] = int.Parse(Webdisk.DAL.Config.linecount);
                ViewState["pageno"] = 1;
                ViewState["where"]="root='1'";
                BindGrid();
            }
        }

        /// <summary>
        /// Maps share code "1", "2" or "3" to its localized label; any other code shows an empty
        /// string.
        /// </summary>
        public string showtype(string str)
        {
            string results = "";
            switch (str)
            {
                case "1":
                    results = xml.GetStr("admin_share_dir/buddy");
                    break;
                case "2":
                    results = xml.GetStr("admin_share_dir/all");
                    break;
                case "3":
                    results = xml.GetStr("admin_share_dir/specifiedpersons");
                    break;
            }
            return results;
        }
        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
			
			// Ties view state to this session's id, so view state posted under a different session
			// fails validation.
			Page.ViewStateUserKey = Session.SessionID;

        }
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_Sort);
			this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.Webdiyer_PageChanged);
			this.Button2.Click +=new EventHandler(Button2_Click);
			btnlock.Click+=new EventHandler(btnlock_Click);
			btnunlock.Click+=new EventHandler(btnunlock_Click);
			btnmark.Click+=new EventHandler(btnmark_Click);
			btnunmark.Click+=new EventHandler(btnunmark_Click);
			btncancel.Click+=new EventHandler(btncancel_Click);
			btndel.Click+=new EventHandler(btndel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
        #endregion

        private void Button2_Click(object sender, System.EventArgs e)
        {
            BindGrid();
        }
        /// <summary>
        /// A column already sorted ascending flips to descending; any other click sorts that column
        /// ascending. From the initial id DESC, clicking id gives id ASC, and clicking it again
        /// gives id DESC.
        /// </summary>
        private void DataGrid_Sort(object source, DataGridSortCommandEventArgs e)
        {
            if (this.ViewState["Sort1"].ToString() == e.SortExpression && this.ViewState["Sort2"].ToString() == "ASC")
            {
                this.ViewState["Sort2"] = "DESC";
            }
            else
            {
                this.ViewState["Sort1"] = e.SortExpression;
                this.ViewState["Sort2"] = "ASC";
            }
            BindGrid();
        }

        private void Webdiyer_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
        {
            // Stores the new page index and rebinds; the index stays in view state for later sorts
            // and actions.
            this.ViewState["pageno"] = e.NewPageIndex;
            BindGrid();
        }
        #region 绑定列表
        public void BindGrid()
        {
            // The filter is rebuilt on every bind from the key box: share must be non-null and
            // neither '0' nor '', dirname non-empty and non-null, plus a substring match on
            // dirname with quotes doubled.
            if (key.Text != "")
                this.ViewState["where"] = "((not share is null) and (share<>'0') and (share<>'')) and dirname<>'' and dirname like '%" + key.Text.Replace("'", "''") + "%' and not dirname is null";
            else
                this.ViewState["where"] = "((not share is null) and (share<>'0') and (share<>'')) and dirname<>'' and not dirname is null";
            // The row count comes from a separate count(id) query using the same condition. The
            // fixed "[top] desc,good desc," prefix is placed ahead of the chosen sort column and
            // direction.
            Webdisk.DAL.StoreProcedure.PageNation(DataGrid,
                                        Pager,
                                        "AllPath",
                                        int.Parse(this.ViewState["pagesize"].ToString()),
                                        int.Parse(this.ViewState["pageno"].ToString()),
                                        this.ViewState["where"].ToString(),
                                        userbll.GetAllCount("select count(id) from allpath where " + this.ViewState["where"].ToString()),
                                        this.ViewState["Sort1"].ToString(),
                                        this.ViewState["Sort2"].ToString(),
                                        "order by [top] desc,good desc,", "Postion,DirName,Share,username,id,[top],good");
            // Clears the selection so the next page render starts with no ticked ids.
            HdnSelectedValues.Value = "";
        }
        #endregion
        #region 置顶/取消置顶
        /// <summary>
        /// Shows a check mark for "1"; anything else shows nothing.
        /// </summary>
        public string showtop(string str)
        {
            if (str == "1")
                return "√";
            else
                return "";
        }
        #endregion
        #region 加锁
        private void btnlock_Click(object sender, System.EventArgs e)
        {
            if (HdnSelectedValues.Value != "")
            {
                // For ",5,9" the split gives "", "5" and "9", and only 5 and 9 are handled; an id
                // is used only when it is all digits.
                string[] arr = HdnSelectedValues.Value.Split(',');
                for (int i = 1; i <= arr.Length - 1; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(arr[i], @"^\d+$"))
                    {
                        // Sets [top] to '1' for each selected row.
                        userbll.ExeSql("update allpath set [top]='1' where id=" + arr[i]);
                    }
                }
            }
            BindGrid();
            adminbll.WriteLog(xml.GetStr("admin_share_dir/Allsharing"),xml.GetStr("admin_share_dir/Makelock"));

		}
        #endregion
        #region  解锁
        private void btnunlock_Click(object sender, System.EventArgs e)
        {
            if (HdnSelectedValues.Value != "")
            {
                string[] arr = HdnSelectedValues.Value.Split(',');
                for (int i = 1; i <= arr.Length - 1; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(arr[i], @"^\d+$"))
                    {
                        // Sets [top] back to '0'.
                        userbll.ExeSql("update allpath set [top]='0' where id=" + arr[i]);
                    }
                }
            }
            BindGrid();
            adminbll.WriteLog(xml.GetStr("admin_share_dir/Allsharing"),xml.GetStr("admin_share_dir/Remove"));
        }
        #endregion
        #region 推荐
        private void btnmark_Click(object sender, System.EventArgs e)
        {
            if (HdnSelectedValues.Value != "")
            {
                string[] arr = HdnSelectedValues.Value.Split(',');
                for (int i = 1; i <= arr.Length - 1; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(arr[i], @"^\d+$"))
                    {
                        // Sets good to '1'.
                        userbll.ExeSql("update allpath set good='1' where id=" + arr[i]);
                    }
                }
            }
            BindGrid();
            adminbll.WriteLog(xml.GetStr("admin_share_dir/Allsharing"),xml.GetStr("admin_share_dir/Make"));

		}
        #endregion
        #region 取消推荐
        private void btnunmark_Click(object sender, System.EventArgs e)
        {
            if (HdnSelectedValues.Value != "")
            {
                string[] arr = HdnSelectedValues.Value.Split(',');
                for (int i = 1; i <= arr.Length - 1; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(arr[i], @"^\d+$"))
                    {
                        // Clears good to an empty string, not '0'.
                        userbll.ExeSql("update allpath set good='' where id=" + arr[i]);
                    }
                }
            }
            BindGrid();
            adminbll.WriteLog(xml.GetStr("admin_share_dir/Allsharing"),xml.GetStr("admin_share_dir/Remove"));
		}
        #endregion
        #region 取消共享
        private void btncancel_Click(object sender, System.EventArgs e)
        {
            if (HdnSelectedValues.Value != "")
            {
                string[] arr = HdnSelectedValues.Value.Split(',');
                for (int i = 1; i <= arr.Length - 1; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(arr[i], @"^\d+$"))
                    {
                        // Deletes only the allpath row for the id.
                        userbll.ExeSql("delete from allpath where id=" + arr[i]);
                    }
                }
            }
            BindGrid();
            adminbll.WriteLog(xml.GetStr("admin_share_dir/Allsharing"),xml.GetStr("admin_share_dir/Cancel"));
        }
        #endregion
        #region 删除共享文件夹（包括该文件夹下的所有子文件夹）
        private void btndel_Click(object sender, System.EventArgs e)
        {
            if (HdnSelectedValues.Value != "")
            {
                Webdisk.DAL.AllPath ad=new Webdisk.DAL.AllPath();
                string[] arr = HdnSelectedValues.Value.Split(',');
                for (int i = 1; i <= arr.Length - 1; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(arr[i], @"^\d+$"))
                    {
                        // DelDir receives the id while its allpath row still exists; the row is
                        // deleted right after.
                        ad.DelDir(arr[i]);//删除文件
                        userbll.ExeSql("delete from allpath where id=" + arr[i]);
                    }
                }
            }
            BindGrid();
            adminbll.WriteLog(xml.GetStr("admin_share_dir/Allsharing"),xml.GetStr("admin_share_dir/Delete"));
        }
        #endregion
        /// <summary>
        /// Builds a link to admin_share_file.aspx whose path is postion + dirName + "/". For
        /// postion "/docs/" and dirName "a b" the path is "/docs/a b/", encoded as
        /// %2fdocs%2fa+b%2f, and the link text is dirName HTML-encoded.
        /// </summary>
        public string ShowDirName(string username, string postion, string dirName)
        {
            return "<a href='admin_share_file.aspx?username="+Server.UrlEncode(username)+"&path=" + Server.UrlEncode(postion + dirName + "/") + "'>" + System.Web.HttpUtility.HtmlEncode(dirName) + "</a>";
        }
    }
}

/*
 * Declares the page's server controls and state fields and, during initialisation, attaches each
 * control's event to its handler method. OnInit runs InitializeComponent first, then the base
 * Init, then sets ViewStateUserKey. InitializeComponent subscribes the toolbar image buttons, the
 * DataGrid's paging, sorting and item-binding events, the three sort drop-downs and Page_Load.
 * Every click, sort and page change therefore reaches this page's own handler methods through
 * these subscriptions.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using System.Web.Caching;
using System.Drawing.Drawing2D;
using Scripting;

namespace Webdisk
{
	/// <para div="zh">
	///   <para>显示文件目录</para>
	///   <para>功能包括删除，复制，剪切，上传，下载,以ZIP压缩/ZIP解压</para>
	///   <para>可以自由定义上传文件的扩展名　限制文件为1M.</para>
	///   <para>超链接分享链接 代码分享链接 压缩文件内容显示</para>
	/// </para>
	/// <para>2008/05/15 重新设计了数据源，改为缓存，从而实现了按其他字段排序的功能</para>
	/// <para>2008/05/16 添加 分页，搜索功能。</para>
	/// <para>2008/06/04 增加 图片缩略图，地址显示</para>
    public partial class ContentPane : System.Web.UI.Page
	{
		/// <summary>
		/// Protected fields whose names match control IDs in the markup are filled in by the page
		/// framework. A control missing from the markup leaves its field null, and the matching
		/// line in InitializeComponent then throws during OnInit.
		/// </summary>
		protected System.Web.UI.WebControls.ImageButton GoRoot;
		protected System.Web.UI.WebControls.ImageButton UpBtn;
		protected System.Web.UI.WebControls.ImageButton GoButton;
		protected System.Web.UI.WebControls.TextBox currentPathTxt;
		protected System.Web.UI.WebControls.ImageButton RefreshBtn;
		protected System.Web.UI.WebControls.PlaceHolder imagesHolder;
		protected System.Web.UI.WebControls.Label MessageLbl;
		protected System.Web.UI.WebControls.ImageButton Imagebutton2;
		protected System.Web.UI.WebControls.Label lblsize;
		protected System.Web.UI.WebControls.ImageButton del;
		protected System.Web.UI.WebControls.ImageButton cut;
		protected System.Web.UI.WebControls.ImageButton copy;
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected System.Web.UI.WebControls.Label info;
		protected System.Web.UI.WebControls.ImageButton pas;
		//定义文件目录
		//有两个文件夹 重新定义下面的字符来切换工作目录.
		//该行和写文件的路径都需要简单修改。
        public string adv4 = "webdisk";//模拟实际的文件操作
        /// <summary>
        /// Has no initializer, so it stays null until something assigns it.
        /// </summary>
        public string Postion;
		//工作物理路径
		protected string path=Webdisk.DAL.Config.Userpath;
		//工作相对路径
		protected string path1= Webdisk.DAL.Config.Userpath+"\\";//自动用WEB.Config中的设置
		protected System.Web.UI.WebControls.ImageButton search;
		protected System.Web.UI.WebControls.ImageButton share;
        protected System.Web.UI.HtmlControls.HtmlImage IMG1;
        protected System.Web.UI.WebControls.Label lblshare;
        protected System.Web.UI.HtmlControls.HtmlInputHidden cmd;
        //保存工作目录的字符串的
        protected System.Web.UI.HtmlControls.HtmlInputHidden pathurl;
        protected System.Web.UI.WebControls.ImageButton upload;
		//按住iscroll 滚动条 数值向文本框替过去。
        protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
		//显示当前位置手的转移（从外点击进来，手直接跳到内部文件夹）
		//发现web控制字符里带了站点目录信息样式显示相当不美观。
		//所以需要这个Hmtl控制动态显示当前路径。
        protected System.Web.UI.WebControls.Label labpostion;
		
        /// <summary>
        /// Default to 0 and null; like all instance fields, they are rebuilt on each request,
        /// because a new page object serves every request.
        /// </summary>
        public int currint;
        public string currstring;

		protected System.Web.UI.HtmlControls.HtmlInputHidden temp;
        /// <summary>
        /// Its PageIndexChanged, SortCommand and ItemDataBound events each go to a separate
        /// handler.
        /// </summary>
        protected System.Web.UI.WebControls.DataGrid DataGrid;
        protected System.Web.UI.HtmlControls.HtmlImage IMG2;
        /// <summary>
        /// Data fields held per request; nothing in this file assigns them.
        /// </summary>
        private System.Data.DataTable __dt;
		private System.Data.DataColumn __dc;
		protected System.Web.UI.WebControls.ImageButton code;
		protected System.Web.UI.WebControls.Label lblcode;
	
		private DataRow __dr;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdcode;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdcode1;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdshare;
		protected System.Web.UI.WebControls.ImageButton zip;
		protected System.Web.UI.WebControls.ImageButton unzip;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdzip;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdunzip;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdzip1;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdunzip1;
		protected System.Web.UI.WebControls.ImageButton send;
		protected System.Web.UI.WebControls.Label lblPageCount;
		protected System.Web.UI.WebControls.Label lblCurrentIndex;
		/// <summary>
		/// ImageButton1, 3, 4 and 5 all route to lb_Click, which has to tell them apart by
		/// the sender.
		/// </summary>
		protected System.Web.UI.WebControls.ImageButton ImageButton1;
		protected System.Web.UI.WebControls.ImageButton ImageButton3;
		protected System.Web.UI.WebControls.ImageButton ImageButton4;
		protected System.Web.UI.WebControls.ImageButton ImageButton5;
		protected System.Web.UI.WebControls.ImageButton pic;
		protected System.Web.UI.WebControls.Label sltxt;
		protected System.Web.UI.WebControls.DataList DataList;

		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.DropDownList sort1;
		/// <summary>
		/// sort2 shares sort1_SelectedIndexChanged with sort1, while sort3 has its own handler, so
		/// a change to either of the first two runs the same code.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList sort2;
		protected System.Web.UI.WebControls.DropDownList sort3;
		protected System.Web.UI.WebControls.Panel Panel3;
		protected System.Web.UI.WebControls.ImageButton newdir;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdshare1;
        private DataSet __ds;

		/// <summary>
		/// The handlers are attached before base.OnInit raises Init, so they are in place before
		/// Load and any postback events fire.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
            // Ties the view state MAC to the session ID, so view state posted back from another
            // session fails validation when MAC checking is on. It is set here, in OnInit, because
            // view state is loaded only after Init.
            ViewStateUserKey = Session.SessionID;  
		}
		
		///<summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		///</summary>
		private void InitializeComponent()
		{
			this.UpBtn.Click += new System.Web.UI.ImageClickEventHandler(this.BtnUp_Click);
			this.GoRoot.Click += new System.Web.UI.ImageClickEventHandler(this.GoRoot_Click);
			this.RefreshBtn.Click += new System.Web.UI.ImageClickEventHandler(this.RefreshBtn_Click);
			this.newdir.Click += new System.Web.UI.ImageClickEventHandler(this.newdir_Click);
			this.del.Click += new System.Web.UI.ImageClickEventHandler(this.btn_InfoDel_Click);
			this.cut.Click += new System.Web.UI.ImageClickEventHandler(this.cut_Click);
			this.copy.Click += new System.Web.UI.ImageClickEventHandler(this.copy_Click);
			this.pas.Click += new System.Web.UI.ImageClickEventHandler(this.ImageContentPaste_Click);
			this.zip.Click += new System.Web.UI.ImageClickEventHandler(this.zip_Click);
			this.unzip.Click += new System.Web.UI.ImageClickEventHandler(this.zipAway_Click);
			this.search.Click += new System.Web.UI.ImageClickEventHandler(this.searchfile_Click);
			this.pic.Click += new System.Web.UI.ImageClickEventHandler(this.showtype3_Click);
			this.upload.Click += new System.Web.UI.ImageClickEventHandler(this.upload_Click);
			this.share.Click += new System.Web.UI.ImageClickEventHandler(this.share_Click);
			this.code.Click += new System.Web.UI.ImageClickEventHandler(this.code_Click);
			this.send.Click += new System.Web.UI.ImageClickEventHandler(this.send_Click);
			this.DataGrid.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid_PageIndexChanged);
			this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid_SortCommand);
			this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid_ItemDataBound);
			this.sort1.SelectedIndexChanged += new System.EventHandler(this.sort1_SelectedIndexChanged);
			this.sort2.SelectedIndexChanged += new System.EventHandler(this.sort1_SelectedIndexChanged);
			this.sort3.SelectedIndexChanged += new System.EventHandler(this.sort3_SelectedIndexChanged);
			this.ImageButton1.Click += new System.Web.UI.ImageClickEventHandler(this.lb_Click);
			this.ImageButton3.Click += new System.Web.UI.ImageClickEventHandler(this.lb_Click);
			this.ImageButton4.Click += new System.Web.UI.ImageClickEventHandler(this.lb_Click);
			this.ImageButton5.Click += new System.Web.UI.ImageClickEventHandler(this.lb_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}

/*
 * Shows the Admin_Log table in a sortable, paged grid for admins whose session flag contains d2,
 * and lets them search it, delete checked rows or empty it. The filter, sort column, sort
 * direction, page size and page number all live in ViewState. Each handler changes some of them
 * and then calls BindGrid, which reads them all and clears the hidden selection field. A search
 * redirects to a URL carrying key and type, so the next non-postback Page_Load rebuilds the filter
 * through BuildSearchWhere.
 */
namespace Webdisk {
   using System; 
   using DAL;
   using System.Data.SqlClient;
   using System.Web;
   using System.Web.UI;
   using System.Web.UI.WebControls;
   using System.Web.UI.HtmlControls;
   using System.Text.RegularExpressions;
   using DBUtility;
   using Wuqi.Webdiyer;
  
   public class admin_log : System.Web.UI.Page {
      protected System.Web.UI.WebControls.DataGrid DataGrid;
      protected Wuqi.Webdiyer.AspNetPager Pager;
      protected System.Web.UI.WebControls.Button btndelete;
      protected System.Web.UI.WebControls.Button Submit1;
      protected System.Web.UI.WebControls.Button btndel;
      protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;
      protected System.Web.UI.HtmlControls.HtmlInputText key;
      protected System.Web.UI.HtmlControls.HtmlSelect type;

      Admin Admin = new Admin();
      User User = new User();
		
      /// <summary>
      /// A non-empty session flag without the code d2 gets the not-authorized text, and
      /// Response.End stops the page before anything is bound.
      /// </summary>
      private void Page_Load(object sender, System.EventArgs e) {
         if(Session["adminabcdflag"]!=null)
         {
            if(Session["adminabcdflag"].ToString()!="")
            { 
               if (Session["adminabcdflag"].ToString().IndexOf("d2")==-1)
               {Response.Write(xml.GetStr("admin/notauthorized"));Response.End(); }
            }
         }
         if (!this.Page.IsPostBack) {         
            string searchWhere="";
            if(Request.QueryString["key"]!=null && Request.QueryString["type"]!=null)
            {
               searchWhere=BuildSearchWhere(Request.QueryString["key"],Request.QueryString["type"]);
            }
            if(searchWhere!="")
            {             
               // The builder returns a fragment that begins with ' and', so '1=1' goes in front to
               // make a complete condition; an empty filter stays empty so BindGrid counts the
               // whole table.
               this.ViewState["where"]="1=1"+searchWhere;
            }
            else
            {
               this.ViewState["where"]="";
            }
            this.ViewState["Sort1"]="id";
            this.ViewState["Sort2"]="DESC";
            // int.Parse throws if Config.linecount is not a whole number, so that setting must be
            // numeric.
            this.ViewState["pagesize"]=int.Parse(Config.linecount);
            this.ViewState["pageno"]=1;
            BindGrid();
         }
      }
		
      #region Web 窗体设计器生成的代码
      protected override void OnInit(EventArgs e) {
         //
         // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
         //
         InitializeComponent();
         base.OnInit(e);
      }
		
      void InitializeComponent() {    
         this.Submit1.Click += new System.EventHandler(this.Button1_Click);
         this.DataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.Datagrid1_SortCommand);
         this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(Pager_PageChanged);
         this.btndel.Click += new System.EventHandler(this.btndel_Click);
         this.btndelete.Click += new System.EventHandler(this.btndelete_Click);
         this.Load += new System.EventHandler(this.Page_Load);

      }
      #endregion
    
      /// <summary>
      /// A new column starts ascending, while the current column flips direction, so id DESC
      /// becomes id ASC. The stored page number is left as it was.
      /// </summary>
      private void Datagrid1_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e) 
      {      
         if(this.ViewState["Sort1"].ToString()!=e.SortExpression)
         {
            this.ViewState["Sort1"]=e.SortExpression;
            this.ViewState["Sort2"]="ASC";  
         }
         else
         {
            if(this.ViewState["Sort2"].ToString()=="ASC")
               this.ViewState["Sort2"]="DESC";
            else
               this.ViewState["Sort2"]="ASC"; 
         }
         BindGrid();
      }
      /// <summary>
      /// StoreProcedure.PageNation fills both the grid and the pager from the table name, page
      /// size, page number, filter, row count and sort settings. The count query gets a WHERE only
      /// when a filter is stored, because an empty filter would leave 'where' with nothing after
      /// it.
      /// </summary>
      public void BindGrid() 
      {
         if(this.ViewState["where"].ToString()!="")
         {
            StoreProcedure.PageNation(DataGrid,Pager,"Admin_Log",int.Parse(this.ViewState["pagesize"].ToString()),int.Parse(this.ViewState["pageno"].ToString()),this.ViewState["where"].ToString(),User.GetAllCount("select count(id) from Admin_Log where "+this.ViewState["where"].ToString()),this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","*");                 
         }
         else
         {
            StoreProcedure.PageNation(DataGrid,Pager,"Admin_Log",int.Parse(this.ViewState["pagesize"].ToString()),int.Parse(this.ViewState["pageno"].ToString()),this.ViewState["where"].ToString(),User.GetAllCount("select count(id) from Admin_Log"),this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","*");                 
         }
         // Clearing the hidden field after each bind keeps checks from an earlier page out of the
         // next delete.
         HdnSelectedValues.Value="";
      }

      private void btndel_Click(object sender, System.EventArgs e) 
      {
         int i;                       
         String[] StrArray=null;
         if(HdnSelectedValues.Value!="")
         {
            StrArray=HdnSelectedValues.Value.Split(',');                       
            // Index 0 is skipped and only all-digit entries reach the DELETE, so ',5,9' splits
            // into '', '5', '9' and deletes ids 5 and 9.
            for(i=1;i<=StrArray.Length-1;i++)
            {
               if(Regex.IsMatch(StrArray[i],"^\\d+$"))
               User.ExeSql("Delete from Admin_Log Where id="+StrArray[i]);
            }
         }
         // When the grid showed its last page with a single row, its page index is moved back
         // before rebinding.
         if(DataGrid.CurrentPageIndex==DataGrid.PageCount-1 && DataGrid.Items.Count==1)
         {
            if(DataGrid.CurrentPageIndex-1>1) { DataGrid.CurrentPageIndex=DataGrid.CurrentPageIndex-1; }
            else { DataGrid.CurrentPageIndex=0; }
         }
         Admin.WriteLog(xml.GetStr("admin_log/Administrationonlogs"),xml.GetStr("admin_log/Deletelogsbybatch"));
         BindGrid();
      }

      /// <summary>
      /// Removes every row of Admin_Log, rebinds the now empty grid and then records the action
      /// through Admin.WriteLog.
      /// </summary>
      private void btndelete_Click(object sender, System.EventArgs e) {
         User.ExeSql("delete from Admin_Log");
         BindGrid();
         Admin.WriteLog(xml.GetStr("admin_log/Administrationonlogs"),xml.GetStr("admin_log/Empty"));
      }

      private void Button1_Click(object sender, System.EventArgs e) {
         // Nothing happens unless the key is non-empty and the type is 0 to 4, since otherwise the
         // builder returns empty. Both values are URL-encoded, and the redirect ends this
         // response.
         if(BuildSearchWhere(key.Value,type.Value)!="")
         { Response.Redirect("admin_log.aspx?type="+Server.UrlEncode(type.Value)+"&key="+Server.UrlEncode(key.Value),true); }
      }

      /// <summary>
      /// Single quotes are doubled so the key stays inside its literal: key a'b with type 3 gives "
      /// and ip='a''b'". Type 0 matches any of four columns, types 1, 3 and 4 need an exact match,
      /// and type 2 a substring of action; an empty key or another type gives an empty string.
      /// </summary>
      private string BuildSearchWhere(string keyText,string searchType) {
         string searchWhere="";
         if (keyText !="") 
         { 
            string keyValue=keyText.Replace("'","''");
            switch(searchType)
            {
                case "0":
                    searchWhere = " and ((actionpostion='"+keyValue+"') or (action like '%"+keyValue+"%') or (ip='"+keyValue+"') or (actionuser='"+keyValue+"'))";
                    break;
                case "1":
                     searchWhere = " and actionpostion='"+keyValue+"'";
                     break;
                case "2":
                     searchWhere = " and action like '%"+keyValue+"%'";
                     break;
                case "3":
                     searchWhere =  " and ip='"+keyValue+"'";
                     break;
                case "4":
                     searchWhere = " and actionuser='"+keyValue+"'";
                     break;
            }
         }
         return searchWhere;
      }
    /// <summary>
    /// Stores the pager's new index as the page number and rebinds with the filter and sort kept in
    /// ViewState.
    /// </summary>
    private void Pager_PageChanged(object src, PageChangedEventArgs e )
    {
        this.ViewState["pageno"]=e.NewPageIndex;
        this.BindGrid();
    }
   }

}

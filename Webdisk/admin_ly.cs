/*
 * Lists rows of the ly table in a paged DataList for admins whose session flag contains a7,
 * filtered by user name and a time range. ListBind rebuilds the filter from the three input boxes
 * on every call and keeps it, the sort and the page settings in ViewState. A single row is deleted
 * when an all-digit id arrives in the request. Checked rows are deleted through the hidden field
 * and Submit1, and each delete path rebinds afterwards.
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
  
   public class admin_ly : System.Web.UI.Page {
   
      protected System.Web.UI.WebControls.DataList DataList;    
      protected System.Web.UI.HtmlControls.HtmlInputHidden HdnSelectedValues;   
      User User = new User();
      protected System.Web.UI.WebControls.Button Button1;
      protected System.Web.UI.HtmlControls.HtmlInputText username;
      protected System.Web.UI.HtmlControls.HtmlInputText time1;
      protected System.Web.UI.HtmlControls.HtmlInputText time2;
      protected Wuqi.Webdiyer.AspNetPager Pager;
      protected System.Web.UI.WebControls.Button Submit1;
      private void Page_Load(object sender, System.EventArgs e) {
         if(Session["adminabcdflag"]!=null)
         {
            if(Session["adminabcdflag"].ToString()!="")
            { 
               // A non-empty flag lacking a7 gets the not-authorized text and Response.End stops
               // the page.
               if (Session["adminabcdflag"].ToString().IndexOf("a7")==-1)
               {Response.Write(xml.GetStr("admin/notauthorized"));Response.End(); }
            }
         }
         if(!this.Page.IsPostBack)
         {
            this.ViewState["Sort1"]="id";
            this.ViewState["Sort2"]="DESC";                 
            this.ViewState["where"]="";
            this.ViewState["pagesize"]=int.Parse(Config.linecount);
            this.ViewState["pageno"]=1;
            this.ListBind();
         }
         // This runs on postbacks as well as first loads. An id that is not all digits deletes
         // nothing but still rebinds, and on a first load with an id the list is bound twice.
         if(Request["id"]!=null)
         {
            if(Request["id"]!="")
            {
               if(Regex.IsMatch(Request["id"].ToString(),@"^\d+$"))
                  User.ExeSql("delete from ly where id="+Request["id"].ToString());
               this.ListBind();
            }
         }
      }	 

      public void ListBind() 
      {
         // The filter restarts from '1=1' each time, so it always matches what the boxes hold now;
         // only username ab filled gives "1=1 and username='ab'".
         this.ViewState["where"]="1=1";
         if(username.Value!="")
         {
            this.ViewState["where"]=this.ViewState["where"].ToString()+" and username='"+username.Value.Replace("'","''")+"'";
         }
         if(time1.Value!="")
         {
            // The times are compared as quoted text with single quotes doubled, leaving their
            // format to the database.
            this.ViewState["where"]=this.ViewState["where"].ToString()+" and ly_time>='"+time1.Value.Replace("'","''")+"'";
         }
         if(time2.Value!="")
         {
            this.ViewState["where"]=this.ViewState["where"].ToString()+" and ly_time<='"+time2.Value.Replace("'","''")+"'";
         }
        
         if(this.ViewState["where"].ToString()!="")
         {
            StoreProcedure.PageNation1(DataList,Pager,"ly",int.Parse(this.ViewState["pagesize"].ToString()),int.Parse(this.ViewState["pageno"].ToString()),this.ViewState["where"].ToString(),User.GetAllCount("select count(id) from ly where "+this.ViewState["where"].ToString()),this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","*");                 
         }
         else
         {
            StoreProcedure.PageNation1(DataList,Pager,"ly",int.Parse(this.ViewState["pagesize"].ToString()),int.Parse(this.ViewState["pageno"].ToString()),this.ViewState["where"].ToString(),User.GetAllCount("select count(id) from ly"),this.ViewState["Sort1"].ToString(),this.ViewState["Sort2"].ToString(),"order by ","*");                 
         }
         HdnSelectedValues.Value="";
      }
      public string ShowContent(string str)
      {
         // Passes the text through Tools.ToUrl before display.
         str=Tools.ToUrl(str);
         return str;
      }
      /// <summary>
      /// An empty reply gives an empty string; otherwise a line break and a reply label go in front
      /// of the converted text.
      /// </summary>
      public string ShowReply(string str) {
         if(str != "" ) {
            return "<br>回复："+Tools.ToUrl(str);
         }
         return "";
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
         this.Pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(Pager_PageChanged);
         this.Submit1.Click += new System.EventHandler(this.Button1_Click);
         this.Button1.Click += new System.EventHandler(this.Button1_Click_1);
         this.Load += new System.EventHandler(this.Page_Load);

      }
      #endregion

      /// <summary>
      /// Wired to Submit1. Deletes the all-digit ids after the first comma in the hidden field,
      /// rebinds, then writes a log entry.
      /// </summary>
      private void Button1_Click(object sender, System.EventArgs e) {
         int i;
         Admin Admin = new Admin();
         String[] StrArray=null;
         if(HdnSelectedValues.Value!="")
         {
            StrArray=HdnSelectedValues.Value.Split(',');                       
            for(i=1;i<=StrArray.Length-1;i++)
            {
               if(Regex.IsMatch(StrArray[i],@"^\d+$"))
                  User.ExeSql("delete from ly where id="+StrArray[i]);
            }
         }
         this.ListBind();
         Admin.WriteLog(xml.GetStr("admin_ly/Administrationonmessages"),xml.GetStr("admin_ly/Deletemessagesbybatch"));  
      }
    
      /// <summary>
      /// Wired to Button1; rebinding is enough to search, because ListBind reads the filter boxes
      /// itself.
      /// </summary>
      private void Button1_Click_1(object sender, System.EventArgs e) 
      {
         this.ListBind();
      }
      /// <summary>
      /// Keeps the new page index in ViewState and rebinds, with the filter recomputed from the
      /// boxes.
      /// </summary>
      private void Pager_PageChanged(object src, PageChangedEventArgs e )
      {
          this.ViewState["pageno"]=e.NewPageIndex;
          this.ListBind();
      }
	
   }

}

/*
 * Shows the Menu table as an indented tree in a DataGrid for admins whose session flag contains
 * f1, and deletes entries from it. Page_Load fetches all menu rows on every request, postbacks
 * included, links Id to ParentNodeId with a DataRelation and binds. The Show methods format grid
 * columns. A delete refuses entries IsSysMenu reports; otherwise it removes rows down a chain of
 * ids, rebinds the same way, drops the GetMenu cache entry and logs the id.
 */
namespace Webdisk {
   using System; 
   using DAL;
   using System.Data;
   using System.Data.SqlClient;
   using System.Web;
   using System.Web.UI;
   using System.Web.UI.WebControls;
   using System.Web.UI.HtmlControls;
   using DBUtility;
    public class admin_menu : System.Web.UI.Page {
      protected System.Web.UI.WebControls.DataGrid DataGrid;
      Other Other=new Other();
		
      private void Page_Load(object sender, System.EventArgs e) {
         if(Session["adminabcdflag"]!=null)
         {
            if(Session["adminabcdflag"].ToString()!="")
            { 
               if(Session["adminabcdflag"].ToString().IndexOf("f1")==-1)
               {Response.Write(xml.GetStr("admin/notauthorized"));Response.End(); }
            }
         }
         DataSet dsTree;
         dsTree = Other.GetMenuALL();
         // DataRelationCollection.Add throws on a duplicate name, so the relation is added only
         // when the DataSet does not already carry it.
         if(!dsTree.Relations.Contains("NodeRelation"))
         {
            dsTree.Relations.Add("NodeRelation", dsTree.Tables[0].Columns["Id"],
               dsTree.Tables[0].Columns["ParentNodeId"]);
         }

         DataGrid.DataSource = dsTree;
         DataGrid.DataBind();
         dsTree.Dispose();
      }		
		
      /// <summary>
      /// Depth 0 returns the text as is, while depth 2 puts two full-width spaces (U+3000) and '├ '
      /// before it. int.Parse throws on a non-numeric depth.
      /// </summary>
      public string Show(string str,string depth) 
      {
         string indent="";
         if(depth!="0")
         {  
            for(int i=1;i<=int.Parse(depth);i++)
            {
               indent=indent+"\u3000";	
            }                        
            return indent+"├ "+str;
         }
         return str;
      }
      /// <summary>
      /// The value '1' means no icon; any other value is used as an image path one folder up.
      /// </summary>
      public string Show1(string str)
      {
         if(str!="1")
            return "<img src='../"+str+"'>";
         else
            return "";
      }
      /// <summary>
      /// Shows a check mark for any value except exactly '1'.
      /// </summary>
      public string Show2(string str)
      {
         if(str!="1")		
         { return "√"; }
         else
         { return ""; }
      }
      /// <summary>
      /// Shows a check mark only when the trimmed value is '1'.
      /// </summary>
      public string Show3(string str)
      {
         if(str.Trim()=="1")		
         { return "√"; }
         else
         { return ""; }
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
         this.DataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid_Delete);
         this.Load += new System.EventHandler(this.Page_Load);

      }
      #endregion

      private void DataGrid_Delete(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e) 
      {
         string SelectedId;
         string childId;
         childId="";
         // The first cell of the row holds the menu id.
         if(Other.IsSysMenu(e.Item.Cells[0].Text))
         {
            Tools.info(xml.GetStr("admin_menu/Systemmenucannotbedeleted"),0,"");
         }
         else
         {
            SelectedId=e.Item.Cells[0].Text;
            // Each pass deletes the current row and the rows whose ParentNodeId is it, then moves
            // to the id GetSmallMenu gave for it. The loop ends when GetSmallMenu returns an empty
            // string, and the last id is deleted after the loop.
            while(Other.GetSmallMenu(SelectedId)!="")
            {
               childId=Other.GetSmallMenu(SelectedId);
               Other.ExeSql("delete from Menu where id="+SelectedId);
               Other.ExeSql("delete from Menu where ParentNodeId="+SelectedId);
               SelectedId=childId;
            }
            Other.ExeSql("delete from Menu where id="+SelectedId);
            Other.ExeSql("delete from Menu where ParentNodeId="+SelectedId);
            DataSet dsTree = Other.GetMenuALL();
            if(!dsTree.Relations.Contains("NodeRelation"))
            {
               dsTree.Relations.Add("NodeRelation", dsTree.Tables[0].Columns["Id"],
                  dsTree.Tables[0].Columns["ParentNodeId"]);
            }
            DataGrid.DataSource = dsTree;
            DataGrid.DataBind();
            dsTree.Dispose();
            // Removing GetMenu keeps later reads of that key from returning the menu as it was
            // before the delete.
            if(Cache["GetMenu"]!=null)
            { Cache.Remove("GetMenu"); }
            Admin Admin=new Admin();
            Admin.WriteLog(xml.GetStr("admin_menu/menus"),xml.GetStr("admin_menu/Deleteamenu")+e.Item.Cells[0].Text);         
         }
      }

   }

}

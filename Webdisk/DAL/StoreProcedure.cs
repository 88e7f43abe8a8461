/*
 * Pages query results from the Access database named by the conn app setting and binds one page to
 * a DataGrid, DataList or Repeater, with an AspNetPager showing the totals. Each binding method
 * opens its own connection and builds the SELECT text from the caller's table, field list, filter
 * and sort pieces. The data adapter then skips ahead to the wanted page. The page number comes
 * from the page query-string value when present, otherwise from the pager or, in Page, from the
 * caller. PageNationFTP counts the rows itself before delegating, while Page returns the DataSet
 * instead of binding it.
 */
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Web.UI;
using Wuqi.Webdiyer;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    public class StoreProcedure
    {


        /// <summary>
        /// Binds one page to a DataGrid. The caller supplies recount, so the total shown is not
        /// checked against what the query returns. The order argument is joined to sort1 with no
        /// space, so it must end in one, as in "order by " + "id" + " desc".
        /// </summary>
        public static void PageNation(DataGrid dl, AspNetPager pager, string Tbname, int Pagesize, int Pageindex, string where, int recount, string sort1, string sort2, string order, string Fields)
        {
            // The conn setting is a file path relative to the site root, mapped here to a physical
            // path for the ACE OLE DB provider.
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + HttpContext.Current.Server.MapPath("~/" + ConfigurationManager.AppSettings["conn"]));
            conn.Open();
            // PageSize and RecordCount are set before the info text below is built, since that
            // text reads RecordCount and PageCount back from the pager.
            pager.PageSize = Pagesize;
            pager.RecordCount = recount;
            // Labels come from language.xml through XmlLanguage, and the two numbers are shown in
            // bold blue.
            pager.CustomInfoHTML = XmlLanguage.GetStr("DAL/Total") + "<font color=\"blue\"><b>" + pager.RecordCount + "</b></font>" + XmlLanguage.GetStr("DAL/records");
            pager.CustomInfoHTML = pager.CustomInfoHTML + " " + XmlLanguage.GetStr("DAL/Total") + "<font color=\"blue\"><b>" + pager.PageCount + "</b></font>" + XmlLanguage.GetStr("DAL/page");
            // An empty filter becomes the always-true 1=1 so the WHERE clause stays valid; a null
            // filter is not replaced.
            if (where == "")
                where = "1=1";
            OleDbCommand cmd = new OleDbCommand("select " + Fields + " from " + Tbname + " where " + where + " " + order + sort1 + " " + sort2, conn);
            OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            // Fill skips PageSize × (page − 1) rows and keeps at most PageSize, so with PageSize
            // 20 and page 3 it returns rows 41–60; the rows before the window are still read and
            // discarded. A page value that is not a whole number makes int.Parse throw, and page 0
            // or below gives a negative start that Fill rejects.
            if (HttpContext.Current.Request["page"] == null)
                adapter.Fill(ds, pager.PageSize * (pager.CurrentPageIndex - 1), pager.PageSize, "pager");
            else
                adapter.Fill(ds, pager.PageSize * (int.Parse(HttpContext.Current.Request["page"]) - 1), pager.PageSize, "pager");
            // The rows land in a table named pager, and its default view is what gets bound.
            dl.DataSource = ds.Tables["pager"].DefaultView;
            dl.DataBind();

            cmd.Dispose();
            adapter.Dispose();
            conn.Close();
        }

        /// <summary>
        /// Same steps as PageNation, bound to a DataList.
        /// </summary>
        public static void PageNation1(DataList dl, AspNetPager pager, string Tbname, int Pagesize, int Pageindex, string where, int recount, string sort1, string sort2, string order, string Fields)
        {
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + HttpContext.Current.Server.MapPath("~/" + ConfigurationManager.AppSettings["conn"]));
            conn.Open();
            pager.PageSize = Pagesize;
            pager.RecordCount = recount;
            pager.CustomInfoHTML = XmlLanguage.GetStr("DAL/Total") + "<font color=\"blue\"><b>" + pager.RecordCount + "</b></font>" + XmlLanguage.GetStr("DAL/records");
            pager.CustomInfoHTML = pager.CustomInfoHTML + " " + XmlLanguage.GetStr("DAL/Total") + "<font color=\"blue\"><b>" + pager.PageCount + "</b></font>" + XmlLanguage.GetStr("DAL/page");
            if (where == "")
                where = "1=1";
            OleDbCommand cmd = new OleDbCommand("select " + Fields + " from " + Tbname + " where " + where + " " + order + sort1 + " " + sort2, conn);
            OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            if (HttpContext.Current.Request["page"] == null)
                adapter.Fill(ds, pager.PageSize * (pager.CurrentPageIndex - 1), pager.PageSize, "pager");
            else
                adapter.Fill(ds, pager.PageSize * (int.Parse(HttpContext.Current.Request["page"]) - 1), pager.PageSize, "pager");
            dl.DataSource = ds.Tables["pager"].DefaultView;
            dl.DataBind();

            cmd.Dispose();
            adapter.Dispose();
            conn.Close();
        }

        /// <summary>
        /// Same steps again for a Repeater; it shares the DataList overload's name and is picked by
        /// the type of the first argument.
        /// </summary>
        public static void PageNation1(Repeater dl, AspNetPager pager, string Tbname, int Pagesize, int Pageindex, string where, int recount, string sort1, string sort2, string order, string Fields)
        {
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + HttpContext.Current.Server.MapPath("~/" + ConfigurationManager.AppSettings["conn"]));
            conn.Open();
            pager.PageSize = Pagesize;
            pager.RecordCount = recount;
            pager.CustomInfoHTML = XmlLanguage.GetStr("DAL/Total") + "<font color=\"blue\"><b>" + pager.RecordCount + "</b></font>" + XmlLanguage.GetStr("DAL/records");
            pager.CustomInfoHTML = pager.CustomInfoHTML + " " + XmlLanguage.GetStr("DAL/Total") + "<font color=\"blue\"><b>" + pager.PageCount + "</b></font>" + XmlLanguage.GetStr("DAL/page");
            if (where == "")
                where = "1=1";
            OleDbCommand cmd = new OleDbCommand("select " + Fields + " from " + Tbname + " where " + where + " " + order + sort1 + " " + sort2, conn);
            OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            if (HttpContext.Current.Request["page"] == null)
                adapter.Fill(ds, pager.PageSize * (pager.CurrentPageIndex - 1), pager.PageSize, "pager");
            else
                adapter.Fill(ds, pager.PageSize * (int.Parse(HttpContext.Current.Request["page"]) - 1), pager.PageSize, "pager");
            dl.DataSource = ds.Tables["pager"].DefaultView;
            dl.DataBind();

            cmd.Dispose();
            adapter.Dispose();
            conn.Close();
        }


        /// <summary>
        /// Forwards every argument unchanged to PageNation.
        /// </summary>
        public static void PageNationDown(DataGrid dl, AspNetPager pager, string Tbname, int Pagesize, int Pageindex, string where, int recount, string sort1, string sort2, string order, string Fields)
        {
            PageNation(dl, pager, Tbname, Pagesize, Pageindex, where, recount, sort1, sort2, order, Fields);
        }

        /// <summary>
        /// Counts the rows itself instead of taking a total, and always sorts with "order by " +
        /// sort1 + " " + sort2. Its parameters run Fields, sort1, sort2, where, unlike PageNation's
        /// order.
        /// </summary>
        public static void PageNationFTP(DataGrid dl, AspNetPager pager, string Tbname, int Pagesize, int Pageindex, string Fields, string sort1, string sort2, string where)
        {
            // The 1=1 default is applied here so the count query also gets a valid WHERE;
            // PageNation then sees a non-empty filter.
            if (where == "")
                where = "1=1";
            // The count runs through SQLHelperSQL on a separate connection; a non-numeric result
            // makes int.Parse throw.
            int recount = int.Parse(SQLHelperSQL.GetSingle("select count(*) from " + Tbname + " where " + where).ToString());
            PageNation(dl, pager, Tbname, Pagesize, Pageindex, where, recount, sort1, sort2, "order by ", Fields);
        }

        /// <summary>
        /// Same query and page window as the binding methods, but with no pager: when no page
        /// query-string value is present, the caller's Pageindex picks the page, with 1 as the
        /// first. The DataSet holding the pager table is returned to the caller.
        /// </summary>
        public static DataSet Page(string Tbname, int Pagesize, int Pageindex, string where, int recount, string sort1, string sort2, string order, string Fields)
        {
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + HttpContext.Current.Server.MapPath("~/" + ConfigurationManager.AppSettings["conn"]));
            conn.Open();
            if (where == "")
                where = "1=1";
            OleDbCommand cmd = new OleDbCommand("select " + Fields + " from " + Tbname + " where " + where + " " + order + sort1 + " " + sort2, conn);
            OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            if (HttpContext.Current.Request["page"] == null)
                adapter.Fill(ds, Pagesize * (Pageindex - 1), Pagesize, "pager");
            else
                adapter.Fill(ds, Pagesize * (int.Parse(HttpContext.Current.Request["page"]) - 1), Pagesize, "pager");
            cmd.Dispose();

            conn.Close();
            return ds;


        }



    }
}

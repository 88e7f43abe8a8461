/*
 * Runs an SQL statement typed by an admin and shows the outcome. Statements that begin with
 * "select" are read through ExeSQLShow and bound to the grid. Any other text goes to ExeSql, whose
 * return value is shown in the info label. Exceptions are caught and their message is shown
 * instead.
 */
namespace Webdisk
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.Security;
    using Webdisk.DBUtility;
    using Webdisk.DAL;
    using System.Web.UI.WebControls.WebParts;

    public class admin_exesql : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Button Submit1;
        protected System.Web.UI.WebControls.TextBox sqlstr;
        protected System.Web.UI.WebControls.DataGrid DataGrid;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.Label info;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["adminabcdflag"] != null)
            {
                if (Session["adminabcdflag"].ToString() != "")
                {
                    // When the session flag holds text that lacks "a10", the not-authorized
                    // message is written and the page ends.
                    if (Session["adminabcdflag"].ToString().IndexOf("a10") != -1)
                    {
                    }
                    else
                    {
                        Response.Write(xml.GetStr("admin/notauthorized"));
                        Response.End();
                    }
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        //Required
        private void InitializeComponent()
        {
            this.Submit1.Click += new System.EventHandler(this.Submit1_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void Submit1_Click(object sender, EventArgs e)
        {
            Other other = new Other();
            info.Text = "";
            try
            {
                // StartsWith is case-sensitive and checks from the first character, so "SELECT" or
                // a leading space sends the text down the ExeSql branch.
                if (sqlstr.Text.StartsWith("select"))
                {
                    DataSet ds = other.ExeSQLShow(sqlstr.Text);
                    DataGrid.DataSource = ds.Tables[0].DefaultView;
                    DataGrid.DataBind();
                    ds.Dispose();
                }
                else
                {
                    info.Text = xml.GetStr("admin_exesql/exe") + other.ExeSql(sqlstr.Text);
                }
            }
            catch (Exception err)
            {
                // Errors from either branch end here; the grid keeps whatever it was last bound
                // to.
                info.Text = xml.GetStr("admin_exesql/error") + err.Message;
            }
        }
    }
}

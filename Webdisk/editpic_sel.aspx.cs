/*
 * Renders a picture picker: it lists the GIF, BMP, JPG and PNG files in one folder of the
 * signed-in user's storage as clickable thumbnails, five per table row. The session username and
 * the "path" query value decide the folder, which must resolve inside that user's root. Each
 * thumbnail is served through ContentPane.aspx, and clicking it passes the encoded file name to
 * the page script function returntu.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Webdisk.DAL;

namespace Webdisk
{
    public class editpic_sel : System.Web.UI.Page
    {
        protected Table Table1;

        private void Page_Load(object sender, EventArgs e)
        {
            // The table is built only on the first request, not on postbacks.
            if (!Page.IsPostBack)
            {
				User user = new User();
				Level.GetLoginInfo();

				string path = "";
                // A path starting with "/" or an empty path is relative to the user's root, so
                // "/photos" becomes username + "/photos/". Any other value is used as given.
                if (Request["path"].ToString().StartsWith("/"))
                {
                    path = Session["username"].ToString() + Request["path"].ToString() + "/";
                }
                else
                {
                    if(Request["path"].ToString()=="")
                    {
                        path = Session["username"].ToString() + Request["path"].ToString() + "/";
                    }
                    else
                    {
                        path = Request["path"].ToString() + "/";
                    }
                }
                // GetFullPath collapses ".." segments and the trim drops trailing separators, so
                // both sides compare as plain directory paths.
                string userRoot = System.IO.Path.GetFullPath(Other.GetPath(Session["username"].ToString() + "/")).TrimEnd('\\', '/');
                string targetDir = System.IO.Path.GetFullPath(Other.GetPath(path)).TrimEnd('\\', '/');
                // Requiring an exact match or the root plus a separator keeps a sibling folder
                // such as "u2" from passing as inside "u". A folder outside the root ends the page
                // with an empty table.
                if (!targetDir.Equals(userRoot, StringComparison.OrdinalIgnoreCase)
                    && !targetDir.StartsWith(userRoot + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                System.IO.DirectoryInfo dirinfo = new System.IO.DirectoryInfo(Other.GetPath(path));
                TableRow tr = new TableRow();

                System.IO.FileInfo[] files = dirinfo.GetFiles();
                int n = 0, i = 0;
                

                for (i = 0; i < files.Length; i++)
                {
                    System.IO.FileInfo file = files[i];


                    #region 
                    if (file.Extension.ToLower() != ".gif" && file.Extension.ToLower() != ".bmp" && file.Extension.ToLower() != ".jpg" &&file.Extension.ToLower() != ".png" )
                    { continue; }

                    #endregion

                    System.Drawing.Image img;

                    img = System.Drawing.Image.FromFile(dirinfo.FullName + file.Name); 
                    string width="";
                    string height =""; 
                    // Only the longer side is capped at 100 pixels, and the browser scales the
                    // other side. For example, 300x200 gives width=100, 80x120 gives height=100
                    // and 60x40 gives width=60.
                    if (img.Width > img.Height)
                    {
                        if (img.Width > 100)
                            width = " width=100";
                        else
                        {
                            width=" width="+img.Width.ToString();
                        }
                    }
                    else
                    { if (img.Height > 100) 
                        height=" height=100";
                        else
                        { 
                            height =" height="+img.Height.ToString();
                        }
                    }

                    // n counts cells in the current row, so a new row starts after every fifth
                    // picture. Seven pictures give a row of five and a row of two.
                    if (0 == n % 5)
                    {
                        tr = new TableRow();
                        n = 0;

                    }
                    tr.BorderColor = System.Drawing.Color.Black;

                    tr.Height = 100;
                    tr.Cells.Add(new TableCell());

                    tr.BorderColor =System.Drawing.Color.Black;

                    tr.Cells[n].BorderColor = System.Drawing.Color.Black;

                    Table1.Rows.Add(tr);

                    tr.Cells[n].Width = 100;
                    tr.Cells[n].HorizontalAlign = HorizontalAlign.Center;

                    // The image URL carries the encrypted session username as GUID and the
                    // folder-relative file path.
                    tr.Cells[n].Controls.Add(new LiteralControl("<a href='#' onclick=returntu('" + Server.UrlEncode(file.Name) + "')><img src='ContentPane.aspx?down=ok&see=1&filename=" + Server.UrlEncode(file.Name) + "&filepath=" + Server.UrlEncode(path + "/" + file.Name) + "&GUID=" + Webdisk.DBUtility.Tools.Encrypt(Session["username"].ToString(),Webdisk.DBUtility.Tools.Key) + "'" + width+height + " border=0></a>"));

                    img.Dispose(); 
                    n += 1;
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Load is wired to Page_Load before the base OnInit runs.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }
    }
}

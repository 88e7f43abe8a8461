/*
 * Builds the left navigation tree for the logged-in user from a menu DataSet. Rows with a null
 * ParentNodeId become top-level nodes, and their descendants are attached recursively through a
 * DataRelation from Id to ParentNodeId. A root row whose "m" column is "1" also gets the user's
 * folder hierarchy read from disk beneath it. GetNode turns row values into nodes for both the
 * root and the recursive paths, and addRootNode walks directories depth-first. A session username
 * is required before any of this runs.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using Webdisk.DAL;

namespace Webdisk
{
    public class LeftTree : System.Web.UI.Page
    {
        /// <summary>
        /// Shows the session username, plus an extra looked-up text when the "LoginOther" cache
        /// entry exists.
        /// </summary>
        protected System.Web.UI.WebControls.Label user;
        protected Mytaoyuan.Com.UI.TreeView TreeView1;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // First tries to restore the login through Level.GetLoginInfo; the second check below
            // catches the case where that did not set a username.
            if (Session["username"] == null)
            {
                Level.GetLoginInfo();
            }
            if (Session["username"] == null)
            {
                // Sets the parent window's location rather than this page's, so the whole
                // containing window returns to index.aspx.
                Response.Write("<script>window.parent.location='index.aspx'</script>");
                // Response.End stops the request here, so the Session["username"].ToString() calls
                // below never run on a null session.
                Response.End();
            }
            user.Text = Session["username"].ToString();

            // The cache key is "LoginOther" followed by the username, e.g. "LoginOtherbob"; any
            // non-null entry appends the "right/child" text in parentheses.
            if (Cache["LoginOther" + Session["username"].ToString()] != null)
            {
                user.Text += "(" + xml.GetStr("right/child") + ")";
            }

            Other other = new Other();
            DataSet ds = other.GetMenu();
            // Adding a relation under a name the DataSet already holds throws, so it is only added
            // when missing.
            if (!ds.Relations.Contains("NodeRelation"))
            {
                // AddChildNodes finds children by this relation name. By default it also adds a
                // unique constraint on Id and a foreign key on ParentNodeId, so Add throws if Id
                // values repeat or a non-null ParentNodeId has no matching Id.
                ds.Relations.Add("NodeRelation", ds.Tables[0].Columns["Id"], ds.Tables[0].Columns["ParentNodeId"]);
            }

            foreach (DataRow dataRow in ds.Tables[0].Rows) // loop through each root node
            {
                // Only rows with a null ParentNodeId start a branch here; every other row is
                // reached through the recursion in AddChildNodes.
                if (dataRow.IsNull("ParentNodeId"))
                {
                    Mytaoyuan.Com.UI.TreeViewNode node = GetNode(dataRow["Text"].ToString(), dataRow["ImageUrl"].ToString(), dataRow["Url"].ToString(), dataRow["Expand"].ToString(),dataRow["target"].ToString());
                    TreeView1.Nodes.Add(node);
                    AddChildNodes(dataRow, node);
                    // Disk folders go after the menu children, so they appear below them under the
                    // same root, starting from the user's top directory "/".
                    if (dataRow["m"].ToString() == "1")
                    {
                        addRootNode(node, "/");
                    }

                }
            }
            ds.Dispose();
        }

        /// <summary>
        /// Depth-first: each child row is appended in the order GetChildRows returns it, then its
        /// whole subtree is built before the next sibling.
        /// </summary>
        void AddChildNodes(DataRow parentRow, Mytaoyuan.Com.UI.TreeViewNode parentNode)
        {
            DataRow[] childRows = parentRow.GetChildRows("NodeRelation");
            int i = 0; // loop var
            int count = childRows.Length;

            for (i = 0; i < count; i++)
            {
                DataRow dataRow = childRows[i]; // simple shortcut
                Mytaoyuan.Com.UI.TreeViewNode treeNode = GetNode(dataRow["Text"].ToString(), dataRow["ImageUrl"].ToString(), dataRow["Url"].ToString(), dataRow["Expand"].ToString(),dataRow["target"].ToString());
                parentNode.Nodes.Add(treeNode);
                AddChildNodes(dataRow, treeNode); // recurse for next in chain
            }
        }

        /// <summary>
        /// With an empty url the node gets no NavigateUrl and only shows text. Targets "_blank" and
        /// "_top" link directly; any other target value is ignored and the link is wrapped for the
        /// page script. For example, url "a.aspx" with target "" becomes
        /// javascript:showContents("a.aspx"). Only an Expand value of "1" after trimming opens the
        /// node, and the same image is used for both states.
        /// </summary>
        Mytaoyuan.Com.UI.TreeViewNode GetNode(string text, string imageurl, string url, string exp,string target)
        {
            Mytaoyuan.Com.UI.TreeViewNode newNode = new Mytaoyuan.Com.UI.TreeViewNode();
            newNode.Text = text;
            if (url != "")
            {
                if (target == "_blank")
                {
                    newNode.NavigateUrl = url;
                    newNode.Target = "_blank";
                }
                else if (target == "_top")
                {
                    newNode.NavigateUrl = url;
                    newNode.Target = "_top";
                }
                else
                {
                    newNode.NavigateUrl = "javascript:showContents(\"" + url + "\")";
                }
            }
            newNode.ImageUrl = imageurl;
            newNode.ExpandedImageUrl = imageurl;
            if (exp.Trim() == "1")
            {
                newNode.Expanded = true;
            }
            return newNode;


        }

        /// <summary>
        /// Nothing is added when Other.GetPath gives a directory that does not exist. Trace: user
        /// "bob", path "/", subfolder "docs" gives a node whose link passes "/docs":
        /// Server.UrlEncode yields "%2fdocs" in lowercase hex, which the Replace turns back into
        /// "/docs". The recursion then continues with "/docs/".
        /// </summary>
        void addRootNode(Mytaoyuan.Com.UI.TreeViewNode parentNode, string path)
        {
            if (Directory.Exists(Other.GetPath(Session["username"].ToString() + path)))
            {
                DirectoryInfo childSearchDir = new DirectoryInfo(Other.GetPath(Session["username"].ToString() + path));
                DirectoryInfo[] childDirs = childSearchDir.GetDirectories();
                for (int i = 0; i < childDirs.Length; i++)
                {
                    DirectoryInfo childDir = childDirs[i];
                    Mytaoyuan.Com.UI.TreeViewNode newNode = new Mytaoyuan.Com.UI.TreeViewNode();
                    newNode.Text = childDir.Name;
                    newNode.ImageUrl = "pics/folder2.gif";

                    newNode.ExpandedImageUrl = "pics/folderopen2.gif";
                    newNode.NavigateUrl = "javascript:showContents(\"ContentPane.aspx?path=" + Server.UrlEncode(path + childDir.Name).Replace("%2f", "/") + "\")";
                    parentNode.Nodes.Add(newNode);
                    addRootNode(newNode, path + childDir.Name + "/");
                }
            }
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent hooks Page_Load before base.OnInit runs.
        /// </summary>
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
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}

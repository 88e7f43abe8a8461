/*
 * Turns user-relative paths into physical folders, builds the site and file-server addresses, and
 * wraps single-table reads for copyurl, gg, transfer, Menu, ord, shorturl, message and style.
 * GetPath takes the user name from the first path segment. GetUserRoot resolves that user's
 * storage group once per request and caches the result in HttpContext.Items, while TeamRoot, which
 * User also calls, picks either the group folder or the site-wide folder. GetWebUrl caches a
 * per-user base address in the application Cache. Menu reads pass through MenuTree and
 * AddMenuRows, which reorder rows parent-first, and id arguments go through ToId, so a non-numeric
 * id is queried as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Web;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// 其它数据: 路径与网址、播放代码(copyurl)、公告(gg)、调用(transfer)、菜单(Menu)、订单(ord)、
    /// 短网址(shorturl)、站内短信(message)、风格(style)。
    /// </summary>
    public class Other
    {
        public Other()
        {
        }

        #region 路径与网址
        /// <summary>
        /// 用户路径(用户名+"/目录/文件"，如 "bob/doc/a.txt" 或 "bob")转为磁盘上的物理路径:
        /// 用户所在存储组设有 TeamPath 时为 TeamPath+TeamFolder+路径，否则为 站点根/Config.Userpath+路径。
        /// 分隔符一律为 '/'。
        /// </summary>
        public static string GetPath(string path)
        {
            // Backslashes are unified first so that both the user-name split and the "//" collapse
            // see a single separator: "bob\doc\a.txt" becomes "bob/doc/a.txt" with user "bob".
            string p = (path == null ? "" : path).Replace("\\", "/");
            string user = p;
            if (user.IndexOf("/") != -1)
            {
                // A path without '/' is the user name itself, so "bob" yields the user's whole
                // directory, root + "bob".
                user = user.Substring(0, user.IndexOf("/"));
            }
            string full = GetUserRoot(user) + p;
            // A loop is needed because one Replace pass turns "///" into "//"; root "D:/files/"
            // plus "/bob/a" gives "D:/files//bob/a", which collapses to "D:/files/bob/a".
            while (full.IndexOf("//") != -1)
            {
                full = full.Replace("//", "/");
            }
            return full;
        }

        /// <summary>
        /// 用户文件所在的根目录(以 '/' 结尾)，同一请求内记住结果
        /// </summary>
        private static string GetUserRoot(string user)
        {
            // Needs a current HTTP request, since HttpContext.Current is used without a null
            // check.
            HttpContext http = HttpContext.Current;
            // The key is lower-cased so "Bob" and "bob" share one entry; Items lives only for the
            // current request, so a changed storage group shows up on the next request.
            string key = "Other.GetPath:" + user.ToLower();
            if (http.Items[key] != null)
            {
                return http.Items[key].ToString();
            }
            // An empty user name skips the query and passes null, which makes TeamRoot fall back
            // to the site-wide folder; otherwise the user's reg row is joined to its team by group
            // name.
            string root = TeamRoot(user == "" ? null : SQLHelperSQL.FirstRow(SQLHelperSQL.Query(
                "select team.TeamPath,team.TeamFolder from reg inner join team on reg.team=team.Team where reg.uusername=?",
                new OleDbParameter("@uusername", user))));
            http.Items[key] = root;
            return root;
        }

        /// <summary>
        /// 存储组的用户文件根目录(以 '/' 结尾): team 行(TeamPath、TeamFolder)设有 TeamPath 时为 TeamPath+TeamFolder，
        /// 否则(或 team 为 null)为 站点根/Config.Userpath
        /// </summary>
        internal static string TeamRoot(DataRow team)
        {
            string root = "";
            // Only TeamPath decides, so a TeamFolder without a TeamPath is ignored. No separator
            // is inserted: TeamPath "E:/disk/" with TeamFolder "g1" gives "E:/disk/g1/", but
            // TeamPath "E:/disk" with "g1" gives "E:/diskg1/".
            if (team != null && SQLHelperSQL.Str(team, "TeamPath").Trim() != "")
            {
                root = SQLHelperSQL.Str(team, "TeamPath").Trim() + SQLHelperSQL.Str(team, "TeamFolder").Trim();
            }
            if (root == "")
            {
                string userpath = Config.Userpath == null ? "" : Config.Userpath.Replace("\\", "/");
                // A colon marks an absolute drive path such as "D:/store", which is used as is;
                // any other value is placed under the site root, so root "C:/web/" and Userpath
                // "/users" give "C:/web/users/".
                if (userpath.IndexOf(":") != -1)
                {
                    root = userpath;
                }
                else
                {
                    root = HttpContext.Current.Server.MapPath("~/").Replace("\\", "/").TrimEnd('/') + "/" + userpath.TrimStart('/');
                }
            }
            root = root.Replace("\\", "/");
            // The trailing '/' is the invariant callers rely on to append a user name directly.
            if (!root.EndsWith("/"))
            {
                root = root + "/";
            }
            return root;
        }

        /// <summary>
        /// 本站地址: "http://主机[:端口]" 加上应用程序路径，末尾不带 '/'(调用处自己加 "/xxx.aspx")
        /// </summary>
        public static string GetWebSite()
        {
            HttpRequest request = HttpContext.Current.Request;
            string app = request.ApplicationPath == null ? "" : request.ApplicationPath.TrimEnd('/');
            return "http://" + request.Url.Authority + app;
        }

        /// <summary>
        /// 当前用户文件所在服务器的地址，末尾带 '/': 存储组在其它服务器(TeamURL)时为 "http://TeamURL/"，
        /// 否则为本站 GetWebSite()+"/"。按用户缓存在 Cache["GetWebUrl"+用户名](改动用户存储组的页面会清除)。
        /// </summary>
        public static string GetWebUrl()
        {
            HttpContext http = HttpContext.Current;
            // Requests without a session user use the name "" and so share the key "GetWebUrl",
            // which resolves to the local site.
            string user = http.Session["username"] == null ? "" : http.Session["username"].ToString();
            // Entries set through the Cache indexer have no expiry, so a user's address stays
            // until it is removed or evicted.
            if (http.Cache["GetWebUrl" + user] == null)
            {
                string url = "";
                if (user != "")
                {
                    object obj = SQLHelperSQL.GetSingle("select team.TeamURL from reg inner join team on reg.team=team.Team where reg.uusername=?",
                        new OleDbParameter("@uusername", user));
                    if (obj != null && obj != DBNull.Value)
                    {
                        url = obj.ToString().Trim();
                    }
                }
                if (url == "" || url == http.Request.Url.Authority)
                {
                    url = GetWebSite() + "/";
                }
                else
                {
                    url = "http://" + url + "/";
                }
                http.Cache["GetWebUrl" + user] = url;
            }
            return http.Cache["GetWebUrl" + user].ToString();
        }
        #endregion

        #region 执行 SQL
        /// <summary>
        /// 执行 SQL 语句，返回影响的记录数
        /// </summary>
        public string ExeSql(string sqlstr)
        {
            // The affected-row count is returned as text.
            return SQLHelperSQL.ExecuteSql(sqlstr).ToString();
        }

        /// <summary>
        /// 执行查询语句，返回结果
        /// </summary>
        public DataSet ExeSQLShow(string sqlstr)
        {
            return SQLHelperSQL.Query(sqlstr);
        }
        #endregion

        #region 播放代码 copyurl
        public DataSet GetCopyUrlAll()
        {
            return SQLHelperSQL.Query("select * from copyurl order by id");
        }

        public DataRow GetCopyUrlShow(string id)
        {
            // Non-numeric ids become 0 through ToId, so the query then looks for id 0.
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from copyurl where id=?", new OleDbParameter("@id", ToId(id))));
        }
        #endregion

        #region 公告 gg
        /// <summary>
        /// 全部公告，新的在前
        /// </summary>
        public DataSet GetGG()
        {
            return SQLHelperSQL.Query("select * from gg order by id desc");
        }

        /// <summary>
        /// 发给某用户级别或某存储组的公告(gg.level、gg.team 存为 ",名1,名2,")，新的在前
        /// </summary>
        public object GetGGLevel(string Level, string Team)
        {
            // Both lists are stored comma-wrapped, so wrapping the argument in commas makes "vip"
            // match ",a,vip," but not ",vipplus,". A row matches when either its level list or its
            // team list contains the name, and the DataSet is returned typed as object.
            return SQLHelperSQL.Query("select * from gg where [level] like ? or [team] like ? order by id desc",
                new OleDbParameter("@level", "%," + (Level == null ? "" : Level) + ",%"),
                new OleDbParameter("@team", "%," + (Team == null ? "" : Team) + ",%"));
        }

        public DataRow GetGGShow(string id)
        {
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from gg where id=?", new OleDbParameter("@id", ToId(id))));
        }
        #endregion

        #region 调用 transfer
        public DataSet GetTransfer()
        {
            return SQLHelperSQL.Query("select * from transfer order by id");
        }

        public DataRow GetGGTransfer(string id)
        {
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from transfer where id=?", new OleDbParameter("@id", ToId(id))));
        }

        /// <summary>
        /// 按调用名(T_name)取调用
        /// </summary>
        public DataRow GetGGTransferName(string GetName)
        {
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from transfer where T_name=?", new OleDbParameter("@T_name", GetName)));
        }
        #endregion

        #region 菜单 Menu
        /// <summary>
        /// 显示的菜单([Show]='1')，按树的次序
        /// </summary>
        public DataSet GetMenu()
        {
            // Hidden rows are filtered out before the tree is built, so MenuTree drops a shown
            // child whose parent is hidden as unreachable.
            return MenuTree(SQLHelperSQL.Query("select * from Menu where [Show]='1' order by OrderID,id"));
        }

        /// <summary>
        /// 全部菜单，按树的次序
        /// </summary>
        public DataSet GetMenuALL()
        {
            return MenuTree(SQLHelperSQL.Query("select * from Menu order by OrderID,id"));
        }

        public DataRow GetMenuShow(string id)
        {
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from Menu where id=?", new OleDbParameter("@id", ToId(id))));
        }

        /// <summary>
        /// 菜单的层次(Depth)，没有时为 "0"
        /// </summary>
        public string GetMenuDepth(string ParentNodeId)
        {
            // A missing, null or blank Depth yields "0".
            object obj = SQLHelperSQL.GetSingle("select Depth from Menu where id=?", new OleDbParameter("@id", ToId(ParentNodeId)));
            if (obj == null || obj == DBNull.Value || obj.ToString() == "")
            {
                return "0";
            }
            return obj.ToString();
        }

        /// <summary>
        /// 一个下级菜单的 id，没有下级时为 ""
        /// </summary>
        public string GetSmallMenu(string id)
        {
            // When there are several children, the one with the lowest id is returned.
            return SQLHelperSQL.GetString("select id from Menu where ParentNodeId=? order by id", new OleDbParameter("@id", ToId(id)));
        }

        /// <summary>
        /// 是否系统菜单(Sys='1'，不能删除)
        /// </summary>
        public bool IsSysMenu(string id)
        {
            return SQLHelperSQL.Exists("select count(id) from Menu where id=? and [Sys]='1'", new OleDbParameter("@id", ToId(id)));
        }

        /// <summary>
        /// 调用处按 Id→ParentNodeId 建 DataRelation: 两列须同一类型，且每个 ParentNodeId 须有上级行。
        /// 这里统一列类型，去掉上级不在结果中的行，并按树的次序(上级在前，同级按 OrderID)排列。
        /// </summary>
        private static DataSet MenuTree(DataSet ds)
        {
            // Column lookup by name ignores case, so "Id" finds a column named "id".
            DataTable dt = ds.Tables[0];
            DataColumn idCol = dt.Columns["Id"];
            DataColumn parentCol = dt.Columns["ParentNodeId"];
            // Without both columns the result is returned unchanged, still in query order.
            if (idCol == null || parentCol == null)
            {
                return ds;
            }
            // When the types differ, for example Int32 Id and String ParentNodeId, a new column of
            // Id's type is filled. Null or blank parents become DBNull, which marks a root; other
            // values are converted, and a value that cannot convert makes ChangeType throw.
            if (parentCol.DataType != idCol.DataType)
            {
                int ordinal = parentCol.Ordinal;
                DataColumn newCol = new DataColumn("ParentNodeId_new", idCol.DataType);
                dt.Columns.Add(newCol);
                foreach (DataRow row in dt.Rows)
                {
                    if (row.IsNull(parentCol) || row[parentCol].ToString().Trim() == "")
                    {
                        row[newCol] = DBNull.Value;
                    }
                    else
                    {
                        row[newCol] = Convert.ChangeType(row[parentCol], idCol.DataType);
                    }
                }
                // The old column is replaced under the same name and position, so access by column
                // ordinal keeps working.
                dt.Columns.Remove(parentCol);
                newCol.ColumnName = "ParentNodeId";
                newCol.SetOrdinal(ordinal);
                parentCol = newCol;
            }

            // Clone copies only the schema; ImportRow then copies each placed row with its values.
            DataTable tree = dt.Clone();
            // Tracks the Ids already placed, so duplicate Ids are imported once and recursion
            // cannot revisit a row. Rows whose parent chain never reaches a root, including
            // cycles, are never added.
            Dictionary<string, bool> added = new Dictionary<string, bool>();
            AddMenuRows(dt, tree, null, added);
            // With a single-table result, the tree table becomes Tables[0] again.
            ds.Tables.Remove(dt);
            ds.Tables.Add(tree);
            return ds;
        }

        /// <summary>
        /// Works depth-first: for each parent every source row is scanned in query order (OrderID,
        /// id), so siblings keep that order and each subtree directly follows its parent. Rows 1
        /// (root), 2 (root) and 3 (parent 1) come out as 1, 3, 2. The cost grows with the square of
        /// the row count.
        /// </summary>
        private static void AddMenuRows(DataTable source, DataTable tree, object parentId, Dictionary<string, bool> added)
        {
            foreach (DataRow row in source.Rows)
            {
                // Parents are compared as text and a root is a null ParentNodeId, so a
                // ParentNodeId of 0 is treated as a child of a row with Id 0, not as a root.
                bool isChild = parentId == null ? row.IsNull("ParentNodeId") : (!row.IsNull("ParentNodeId") && row["ParentNodeId"].ToString() == parentId.ToString());
                if (!isChild)
                {
                    continue;
                }
                string id = row["Id"].ToString();
                if (added.ContainsKey(id))
                {
                    continue;
                }
                added[id] = true;
                tree.ImportRow(row);
                AddMenuRows(source, tree, row["Id"], added);
            }
        }
        #endregion

        #region 订单 ord
        /// <summary>
        /// 订单购买的级别 id(ord.lx)
        /// </summary>
        public object GetOrdLevelID(string out_trade_no)
        {
            return SQLHelperSQL.GetSingle("select lx from ord where ord=?", new OleDbParameter("@ord", out_trade_no));
        }

        /// <summary>
        /// 级别 id 对应的级别名
        /// </summary>
        public string GetOrdLevelName(string levelId)
        {
            // The level id passes through ToId, and the name is read from [Level].
            return SQLHelperSQL.GetString("select [level] from [Level] where id=?", new OleDbParameter("@id", ToId(levelId)));
        }

        /// <summary>
        /// 订单购买的期数(ord.buycount)，没有时为 "0"
        /// </summary>
        public string GetOrdPayCount(string out_trade_no)
        {
            // A missing, null or blank buycount yields "0".
            object obj = SQLHelperSQL.GetSingle("select buycount from ord where ord=?", new OleDbParameter("@ord", out_trade_no));
            if (obj == null || obj == DBNull.Value || obj.ToString() == "")
            {
                return "0";
            }
            return obj.ToString();
        }

        /// <summary>
        /// 订单的用户名(ord.username)
        /// </summary>
        public string GetOrdUserName(string out_trade_no)
        {
            return SQLHelperSQL.GetString("select username from ord where ord=?", new OleDbParameter("@ord", out_trade_no));
        }
        #endregion

        #region 短网址 shorturl
        /// <summary>
        /// 该网址是否已有短网址
        /// </summary>
        public bool IsExist(string url)
        {
            return SQLHelperSQL.Exists("select count(id) from shorturl where url=?", new OleDbParameter("@url", url));
        }

        /// <summary>
        /// 刚加入的短网址的编号
        /// </summary>
        public string GetShortUrlID()
        {
            // Returns the highest id in the table.
            return SQLHelperSQL.GetString("select max(id) from shorturl");
        }

        /// <summary>
        /// 已有网址的短网址编号
        /// </summary>
        public string GetShortUrlIDStr(string url)
        {
            // With duplicate urls, the lowest id is returned.
            return SQLHelperSQL.GetString("select id from shorturl where url=? order by id", new OleDbParameter("@url", url));
        }

        /// <summary>
        /// 短网址编号对应的网址(记下使用时间 usetime)，没有时转到首页
        /// </summary>
        public string GetShortUrlIDID(string id)
        {
            object obj = SQLHelperSQL.GetSingle("select url from shorturl where id=?", new OleDbParameter("@id", ToId(id)));
            if (obj == null || obj == DBNull.Value || obj.ToString() == "")
            {
                // No update happens when the id is unknown or its url is blank.
                return "index.aspx";
            }
            // usetime is stamped with the server's local time before the url is returned.
            SQLHelperSQL.ExecuteSql("update shorturl set usetime=? where id=?", new OleDbParameter("@usetime", DateTime.Now), new OleDbParameter("@id", ToId(id)));
            return obj.ToString();
        }
        #endregion

        #region 站内短信 message
        public DataRow GetSmsShow(string id)
        {
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from message where id=?", new OleDbParameter("@id", ToId(id))));
        }
        #endregion

        #region 风格 style
        public DataSet GetStyleAll()
        {
            return SQLHelperSQL.Query("select * from style order by id");
        }

        public DataRow GetStyleID(string id)
        {
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from style where id=?", new OleDbParameter("@id", ToId(id))));
        }
        #endregion

        /// <summary>
        /// Null, blank, non-numeric or out-of-range text gives 0; surrounding spaces are trimmed,
        /// so " 12 " gives 12.
        /// </summary>
        private static long ToId(string id)
        {
            long n;
            if (id != null && long.TryParse(id.Trim(), out n))
            {
                return n;
            }
            return 0;
        }
    }
}

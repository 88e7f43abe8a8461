/*
 * Reads and writes rows of the Level table through SQLHelperSQL with positional OLE DB parameters,
 * and checks the login session for member pages. GetLevelInfo maps one row onto Model.Level,
 * reading integer columns through Int and text columns through SQLHelperSQL.Str. AddLevel and
 * UpdateLevel both take their values from Params, whose order must match the column order in their
 * SQL text, because OLE DB binds "?" markers by position and not by name. DeleteLevel matches by
 * group name first and falls back to a numeric id.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// 用户组(表 Level)，以及会员页面的登录检查 GetLoginInfo()。
    /// </summary>
    public class Level
    {
        public Level()
        {
        }

        /// <summary>
        /// 会员页面的登录检查: 未登录(Session["username"] 为空)则转到首页登录，
        /// 首页用记住的登录 cookie 自动登录。
        /// </summary>
        public static void GetLoginInfo()
        {
            HttpContext http = HttpContext.Current;
            // A null value and an empty string both count as not logged in.
            if (http.Session["username"] == null || http.Session["username"].ToString() == "")
            {
                // Passing true ends the current response, so the page code after this call does
                // not run for a visitor who is not logged in.
                http.Response.Redirect("~/index.aspx", true);
            }
        }

        /// <summary>
        /// 执行 SQL 语句
        /// </summary>
        public void ExeSql(string sql)
        {
            SQLHelperSQL.ExecuteSql(sql);
        }

        /// <summary>
        /// 全部用户组
        /// </summary>
        public DataSet LevelAll()
        {
            // Rows with the same [order] value fall back to id, so the listing order is stable.
            return SQLHelperSQL.Query("select * from [Level] order by [order],id");
        }

        /// <summary>
        /// 可购买的用户组(未隐藏的)
        /// </summary>
        public DataSet LevelAll1()
        {
            // In SQL a comparison with NULL is never true, so without the "or hide is null" part,
            // rows whose hide column was never set would drop out of the list.
            return SQLHelperSQL.Query("select * from [Level] where hide<>'1' or hide is null order by [order],id");
        }

        /// <summary>
        /// 按组名取用户组；没有时返回空的 Model.Level
        /// </summary>
        public Model.Level GetLevelInfo(string Level)
        {
            Model.Level model = new Model.Level();
            // A null name is sent as "" so the parameter always carries a value.
            DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from [Level] where [level]=?", new OleDbParameter("@level", Level == null ? "" : Level)));
            if (row == null)
            {
                // When no group matches, the caller gets a model with null strings and zero ints
                // rather than null, so a miss shows as a null Level1.
                return model;
            }
            model.Level1 = SQLHelperSQL.Str(row, "level");
            // Integer columns go through Int, so a missing, null or non-numeric value reads as 0
            // instead of throwing.
            model.Spacesize = Int(row, "spacesize");
            model.Uploadsize = Int(row, "uploadsize");
            model.Order = SQLHelperSQL.Str(row, "order");
            model.lEnddate = Int(row, "enddate");
            model.TwoUrl = SQLHelperSQL.Str(row, "TwoUrl");
            model.FriendCount = Int(row, "FriendCount");
            model.LyCount = Int(row, "LyCount");
            model.SmsCount = Int(row, "SmsCount");
            model.rate = Int(row, "rate");
            model.money = Int(row, "money");
            model.jd = SQLHelperSQL.Str(row, "jd");
            model.limit1 = SQLHelperSQL.Str(row, "limit1");
            model.limit2 = SQLHelperSQL.Str(row, "limit2");
            model.limit3 = SQLHelperSQL.Str(row, "limit3");
            model.limit4 = SQLHelperSQL.Str(row, "limit4");
            model.limit5 = SQLHelperSQL.Str(row, "limit5");
            model.limit6 = SQLHelperSQL.Str(row, "limit6");
            model.limit7 = SQLHelperSQL.Str(row, "limit7");
            model.limit8 = SQLHelperSQL.Str(row, "limit8");
            model.limit9 = SQLHelperSQL.Str(row, "limit9");
            model.limit10 = SQLHelperSQL.Str(row, "limit10");
            model.limit11 = SQLHelperSQL.Str(row, "limit11");
            model.limit12 = SQLHelperSQL.Str(row, "limit12");
            model.limit13 = SQLHelperSQL.Str(row, "limit13");
            model.limit14 = SQLHelperSQL.Str(row, "limit14");
            model.maxdown = Int(row, "maxdown");
            model.ftp = SQLHelperSQL.Str(row, "ftp");
            model.sm = SQLHelperSQL.Str(row, "sm");
            model.hide = SQLHelperSQL.Str(row, "hide");
            model.tools = SQLHelperSQL.Str(row, "tools");
            model.outlink = SQLHelperSQL.Str(row, "outlink");
            model.fromurl1 = SQLHelperSQL.Str(row, "fromurl1");
            model.fromurl2 = SQLHelperSQL.Str(row, "fromurl2");
            return model;
        }

        /// <summary>
        /// 添加用户组
        /// </summary>
        public void AddLevel(Model.Level m)
        {
            // Params(m, null) yields 33 parameters, one for each "?" and in the same order as the
            // column list.
            SQLHelperSQL.ExecuteSql("insert into [Level] ([level],spacesize,uploadsize,[order],enddate,TwoUrl,FriendCount,LyCount,SmsCount,rate,[money],jd," +
                "limit1,limit2,limit3,limit4,limit5,limit6,limit7,limit8,limit9,limit10,limit11,limit12,limit13," +
                "maxdown,ftp,sm,hide,tools,outlink,fromurl1,fromurl2) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                Params(m, null));
        }

        /// <summary>
        /// 修改用户组(oldLevel 为修改前的组名)
        /// </summary>
        public void UpdateLevel(Model.Level m, string oldLevel)
        {
            // UpdateLevel always passes a non-null oldLevel, so Params appends a 34th parameter
            // that binds to the where marker; for example, renaming "vip" to "gold" sets
            // [level]='gold' where [level]='vip'.
            SQLHelperSQL.ExecuteSql("update [Level] set [level]=?,spacesize=?,uploadsize=?,[order]=?,enddate=?,TwoUrl=?,FriendCount=?,LyCount=?,SmsCount=?,rate=?,[money]=?,jd=?," +
                "limit1=?,limit2=?,limit3=?,limit4=?,limit5=?,limit6=?,limit7=?,limit8=?,limit9=?,limit10=?,limit11=?,limit12=?,limit13=?," +
                "maxdown=?,ftp=?,sm=?,hide=?,tools=?,outlink=?,fromurl1=?,fromurl2=? where [level]=?",
                Params(m, oldLevel == null ? "" : oldLevel));
        }

        /// <summary>
        /// 删除用户组(按组名；不是组名而是数字时按 id)
        /// </summary>
        public void DeleteLevel(string level)
        {
            // n is the number of rows the name match deleted.
            int n = SQLHelperSQL.ExecuteSql("delete from [Level] where [level]=?", new OleDbParameter("@level", level == null ? "" : level));
            int id;
            // Only when no row matched by name and the text parses as an int, for example "5", is
            // the row with id 5 deleted; a group actually named "5" is deleted by name, and the id
            // pass is skipped.
            if (n == 0 && int.TryParse(level, out id))
            {
                SQLHelperSQL.ExecuteSql("delete from [Level] where id=?", new OleDbParameter("@id", id));
            }
        }

        /// <summary>
        /// The order of the Add calls below is the binding order for both the insert and the update
        /// statements, so a new column has to go in the same position in the SQL text and here.
        /// </summary>
        private static OleDbParameter[] Params(Model.Level m, string oldLevel)
        {
            System.Collections.Generic.List<OleDbParameter> p = new System.Collections.Generic.List<OleDbParameter>();
            p.Add(S("@level", m.Level1));
            p.Add(new OleDbParameter("@spacesize", m.Spacesize));
            p.Add(new OleDbParameter("@uploadsize", m.Uploadsize));
            p.Add(S("@order", m.Order));
            p.Add(new OleDbParameter("@enddate", m.lEnddate));
            p.Add(S("@TwoUrl", m.TwoUrl));
            p.Add(new OleDbParameter("@FriendCount", m.FriendCount));
            p.Add(new OleDbParameter("@LyCount", m.LyCount));
            p.Add(new OleDbParameter("@SmsCount", m.SmsCount));
            p.Add(new OleDbParameter("@rate", m.rate));
            p.Add(new OleDbParameter("@money", m.money));
            p.Add(S("@jd", m.jd));
            p.Add(S("@limit1", m.limit1));
            p.Add(S("@limit2", m.limit2));
            p.Add(S("@limit3", m.limit3));
            p.Add(S("@limit4", m.limit4));
            p.Add(S("@limit5", m.limit5));
            p.Add(S("@limit6", m.limit6));
            p.Add(S("@limit7", m.limit7));
            p.Add(S("@limit8", m.limit8));
            p.Add(S("@limit9", m.limit9));
            p.Add(S("@limit10", m.limit10));
            p.Add(S("@limit11", m.limit11));
            p.Add(S("@limit12", m.limit12));
            p.Add(S("@limit13", m.limit13));
            p.Add(new OleDbParameter("@maxdown", m.maxdown));
            p.Add(S("@ftp", m.ftp));
            p.Add(S("@sm", m.sm));
            p.Add(S("@hide", m.hide));
            p.Add(S("@tools", m.tools));
            p.Add(S("@outlink", m.outlink));
            p.Add(S("@fromurl1", m.fromurl1));
            p.Add(S("@fromurl2", m.fromurl2));
            // oldLevel is null only for AddLevel, whose statement has no where marker to fill.
            if (oldLevel != null)
            {
                p.Add(S("@oldlevel", oldLevel));
            }
            return p.ToArray();
        }

        private static OleDbParameter S(string name, string value)
        {
            // Turns null into "" so each text column is written as empty text and the parameter
            // always has a value.
            return new OleDbParameter(name, value == null ? "" : value);
        }

        private static int Int(DataRow row, string column)
        {
            int value;
            // The Contains check lets a row from a table without the column still load; the value
            // goes through ToString and TryParse, so "12" gives 12 while "12.5" or text gives 0.
            if (!row.Table.Columns.Contains(column) || row.IsNull(column) || !int.TryParse(row[column].ToString(), out value))
            {
                return 0;
            }
            return value;
        }
    }
}

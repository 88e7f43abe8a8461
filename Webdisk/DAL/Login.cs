/*
 * Manages sub-account rows in the login table and works out which permission row a login gets. Add
 * and UserUpdate build their parameters with Params, which places the fifteen limit values between
 * the statement's leading and trailing parameters. GetShow and GetShow2 return either a stored
 * login row or a built all-'1' row from AllRights, so callers read the same columns either way.
 * Str turns null strings into "" before they reach the database.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// 子帐号(表 login): 主帐号用户名 username + 子帐号密码 password 登录，limit1~limit15 为各项权限('1' 允许)。
    /// </summary>
    public class Login
    {
        public Login()
        {
        }

        /// <summary>
        /// 添加子帐号；该用户已有同密码的子帐号时不添加，返回 false
        /// </summary>
        public bool Add(Model.login models)
        {
            // The check uses the same null-to-"" mapping as the insert, so a null password and an
            // empty one count as equal.
            if (SQLHelperSQL.Exists("select count(id) from login where username=? and password=?",
                new OleDbParameter("@username", models.username), new OleDbParameter("@password", Str(models.password))))
            {
                return false;
            }
            // 17 placeholders: username, password, then limit1 to limit15.
            SQLHelperSQL.ExecuteSql("insert into login (username,password,limit1,limit2,limit3,limit4,limit5,limit6,limit7,limit8,limit9,limit10,limit11,limit12,limit13,limit14,limit15) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                Params(models, new OleDbParameter[] { new OleDbParameter("@username", models.username), new OleDbParameter("@password", Str(models.password)) }, new OleDbParameter[0]));
            return true;
        }

        /// <summary>
        /// 修改子帐号(按 id，限该主帐号的子帐号)
        /// </summary>
        public void UserUpdate(Model.login models)
        {
            long id;
            // A missing or non-numeric id means nothing is updated.
            if (models.id == null || !long.TryParse(models.id.Trim(), out id))
            {
                return;
            }
            // 18 parameters: password, the 15 limits, then id and username for the where clause.
            // Matching username as well as id limits the update to this main account's rows.
            SQLHelperSQL.ExecuteSql("update login set password=?,limit1=?,limit2=?,limit3=?,limit4=?,limit5=?,limit6=?,limit7=?,limit8=?,limit9=?,limit10=?,limit11=?,limit12=?,limit13=?,limit14=?,limit15=? where id=? and username=?",
                Params(models, new OleDbParameter[] { new OleDbParameter("@password", Str(models.password)) }, new OleDbParameter[] { new OleDbParameter("@id", id), new OleDbParameter("@username", models.username) }));
        }

        /// <summary>
        /// 当前登录的权限: 用户名+密码是子帐号时返回该子帐号的行；
        /// 是主帐号本人(密码与 reg 中的相符)时返回一行全部权限为 '1' 的行(主帐号不受子帐号限制)；都不是时返回 null。
        /// </summary>
        public DataRow GetShow(string username, string pass)
        {
            // When several sub-accounts match, the one with the lowest id is returned.
            DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from login where username=? and password=? order by id",
                new OleDbParameter("@username", username), new OleDbParameter("@password", Str(pass))));
            if (row != null)
            {
                return row;
            }
            // An empty password never reaches the reg check, so it cannot match the main account.
            // The password is hashed with Tools.MD5 and Config.passtype before the comparison.
            if (Str(pass) != "" && SQLHelperSQL.Exists("select count(id) from reg where uusername=? and upassword=?",
                new OleDbParameter("@uusername", username), new OleDbParameter("@upassword", Tools.MD5(pass, Config.passtype))))
            {
                return AllRights(username);
            }
            return null;
        }

        /// <summary>
        /// 按主帐号用户名取子帐号的行(guid 为 "用户名" 或 "用户名|密码")；该用户没有子帐号时返回全部权限为 '1' 的行
        /// </summary>
        public DataRow GetShow2(string guid)
        {
            string username = guid == null ? "" : guid;
            // Splits at the first '|': "bob|x|y" gives user "bob" and password "x|y".
            if (username.IndexOf("|") != -1)
            {
                string pass = username.Substring(username.IndexOf("|") + 1);
                username = username.Substring(0, username.IndexOf("|"));
                DataRow row1 = GetShow(username, pass);
                if (row1 != null)
                {
                    return row1;
                }
            }
            // Reached when there is no '|' or the pair matched neither a sub-account nor the main
            // account. It returns that user's first sub-account (lowest id) by user name alone.
            DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from login where username=? order by id",
                new OleDbParameter("@username", username)));
            if (row != null)
            {
                return row;
            }
            // With no sub-account at all, the user gets the all-rights row.
            return AllRights(username);
        }

        /// <summary>
        /// 按 id 取子帐号
        /// </summary>
        public DataRow GetShowID(string id)
        {
            long n;
            if (id == null || !long.TryParse(id.Trim(), out n))
            {
                return null;
            }
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from login where id=?", new OleDbParameter("@id", n)));
        }

        /// <summary>
        /// 子帐号可用的目录(接在主帐号用户名之后，调用处再接 "/路径")。
        /// login 表不记录目录，子帐号使用主帐号的全部目录，所以为 ""。
        /// </summary>
        public string GetUserLoginPath(string username, string password)
        {
            return "";
        }

        /// <summary>
        /// 主帐号本人的权限行: 与 login 表同样的列，limit1~limit15 全为 '1'
        /// </summary>
        private static DataRow AllRights(string username)
        {
            // All columns are strings and named like the login table, so callers read limit1 to
            // limit15 without caring where the row came from. The empty id tells this row apart
            // from a stored one.
            DataTable dt = new DataTable("login");
            dt.Columns.Add("id", typeof(string));
            dt.Columns.Add("username", typeof(string));
            dt.Columns.Add("password", typeof(string));
            for (int i = 1; i <= 15; i++)
            {
                dt.Columns.Add("limit" + i, typeof(string));
            }
            DataRow row = dt.NewRow();
            row["id"] = "";
            row["username"] = username;
            row["password"] = "";
            for (int i = 1; i <= 15; i++)
            {
                row["limit" + i] = "1";
            }
            // The row is added to its table so that row.Table and the columns work as they do for
            // queried rows.
            dt.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// 参数依次为 head、子帐号的 limit1..limit15、tail
        /// </summary>
        private static OleDbParameter[] Params(Model.login models, OleDbParameter[] head, OleDbParameter[] tail)
        {
            System.Collections.Generic.List<OleDbParameter> list = new System.Collections.Generic.List<OleDbParameter>(head);
            string[] limits = { models.limit1, models.limit2, models.limit3, models.limit4, models.limit5, models.limit6, models.limit7, models.limit8,
                models.limit9, models.limit10, models.limit11, models.limit12, models.limit13, models.limit14, models.limit15 };
            for (int i = 0; i < limits.Length; i++)
            {
                // A null limit becomes "", and the parameter names follow the order limit1 to
                // limit15.
                list.Add(new OleDbParameter("@limit" + (i + 1), Str(limits[i])));
            }
            list.AddRange(tail);
            return list.ToArray();
        }

        private static string Str(string value)
        {
            return value == null ? "" : value;
        }
    }
}

/*
 * Data access for user accounts (reg) and the friend, message, ly, DownShow, login, Level, team
 * and style data tied to them. Lookups bind names through S, so a null name is queried as "", and
 * number text through ToInt, so bad text becomes 0. Edits go through UpdateFields, which writes
 * only non-null values, so callers pass null to keep a column. Batch and scheduled operations
 * first collect names with UserNames, then act per user through DeleteUser, TeamAll or inline
 * statements, using Other.GetPath and Other.TeamRoot for folders. Login and LoginOther clear or
 * set the "LoginOther"+name marker in both the application Cache and the Session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
	/// <summary>
	/// 用户(表 reg)，以及好友(friend)、站内短信(message)、留言(ly)、下载记录(DownShow)、
	/// 用户所在级别(Level)与存储组(team)的查询。
	/// </summary>
	public class User
	{
		public User()
		{
		}

		#region 内部工具

		private static OleDbParameter P(string name, object value)
		{
			return AllPath.P(name, value);
		}

		private static string S(string value)
		{
			// Turns null into "" so that no bound parameter is null.
			return value == null ? "" : value;
		}

		private static int ToInt(string value)
		{
			int i;
			// Null, blank, non-numeric or out-of-range text gives 0; surrounding spaces are
			// trimmed, so " 7 " gives 7.
			if (value != null && int.TryParse(value.Trim(), out i))
			{
				return i;
			}
			return 0;
		}

		private static DateTime ToDate(DataRow row, string column)
		{
			// A null row, a missing column or DBNull yields DateTime.MinValue, which Add maps to
			// 1900-1-1 and Update treats as unchanged.
			if (row == null || !row.Table.Columns.Contains(column) || row.IsNull(column))
			{
				return DateTime.MinValue;
			}
			object value = row[column];
			if (value is DateTime)
			{
				return (DateTime)value;
			}
			DateTime d;
			// Text dates are parsed with the current culture.
			if (DateTime.TryParse(value.ToString(), out d))
			{
				return d;
			}
			return DateTime.MinValue;
		}

		private static int ToCount(object obj)
		{
			if (obj == null || obj == DBNull.Value)
			{
				return 0;
			}
			try
			{
				// Going through decimal accepts values such as 12.0 or "12". Convert.ToInt32 of a
				// decimal rounds to the nearest even integer, so 2.5 gives 2, and overflowing or
				// unconvertible values give 0.
				return Convert.ToInt32(Convert.ToDecimal(obj, CultureInfo.InvariantCulture));
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// 调用方给出的 WHERE 条件，空时为全部
		/// </summary>
		private static string Where(string where)
		{
			// The caller's text is appended verbatim; a null or blank condition gives no clause,
			// so batch operations then act on every user.
			if (where == null || where.Trim() == "")
			{
				return "";
			}
			return " where " + where;
		}

		/// <summary>
		/// 只写给出了值(非 null)的字段
		/// </summary>
		private static void UpdateFields(string name, string[] columns, object[] values)
		{
			StringBuilder sql = new StringBuilder();
			List<OleDbParameter> parms = new List<OleDbParameter>();
			for (int i = 0; i < columns.Length; i++)
			{
				// Only null means "keep", while an empty string is written and clears the column.
				// With Mail "" and Sex null, the statement is "update reg set uemail=? where
				// uusername=?".
				if (values[i] == null)
				{
					continue;
				}
				if (parms.Count > 0)
				{
					sql.Append(",");
				}
				sql.Append(columns[i]).Append("=?");
				parms.Add(P(columns[i], values[i]));
			}
			// With nothing to set, no statement is sent, since "update reg set  where" would not
			// be valid SQL.
			if (parms.Count == 0)
			{
				return;
			}
			// The user name goes last to match the trailing where placeholder, because OLE DB
			// binds by position.
			parms.Add(P("uusername", S(name)));
			SQLHelperSQL.ExecuteSql("update reg set " + sql.ToString() + " where uusername=?", parms.ToArray());
		}

		private static object IntOrNull(string value)
		{
			if (value == null)
			{
				return null;
			}
			// Null stays null, so UpdateFields skips the column; any other text is written as a
			// number, and "abc" becomes 0.
			return ToInt(value);
		}

		/// <summary>
		/// 页面下拉框里的“不指定”存储组即无存储组("")
		/// </summary>
		private static string TeamValue(string team)
		{
			if (team == null)
			{
				return null;
			}
			try
			{
				// Compares with the localized "not specified" label; a failing lookup is ignored
				// and the value passes through. Null stays null, so updates skip the column.
				if (team == XmlLanguage.GetStr("admin_user/Notspecified"))
				{
					return "";
				}
			}
			catch
			{
			}
			return team;
		}

		/// <summary>
		/// 存储组的用户文件根目录(以 '/' 结尾): 组设有 TeamPath 时为 TeamPath+TeamFolder，否则为 站点根/Config.Userpath
		/// </summary>
		private static string TeamRoot(string team)
		{
			// A null or empty group skips the query and gets the site-wide folder.
			return Other.TeamRoot(team == null || team == "" ? null
				: SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select TeamPath,TeamFolder from team where Team=?", P("Team", team))));
		}

		/// <summary>
		/// 满足条件的用户名
		/// </summary>
		private static List<string> UserNames(string sql, params OleDbParameter[] parms)
		{
			List<string> names = new List<string>();
			DataSet ds = SQLHelperSQL.Query(sql, parms);
			// Only the first column of each row is read, as text; the DataSet is disposed once the
			// names are copied.
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
			{
				names.Add(ds.Tables[0].Rows[i][0].ToString());
			}
			ds.Dispose();
			return names;
		}

		/// <summary>
		/// 删除用户: 用户目录，以及 reg、allpath、Friend、Message、DownShow、ly、login 里的记录(同 user.aspx 的删除)
		/// </summary>
		private void DeleteUser(string name)
		{
			try
			{
				// A bare name resolves to the user's whole directory, root + name. An empty name
				// would resolve to the storage root itself, so names passed here must be
				// non-empty. Folder errors are swallowed, and the rows below are deleted
				// regardless.
				string dir = Other.GetPath(name);
				if (Directory.Exists(dir))
				{
					Directory.Delete(dir, true);
				}
			}
			catch
			{
			}
			SQLHelperSQL.ExecuteSql("delete from reg where uusername=?", P("uusername", name));
			SQLHelperSQL.ExecuteSql("delete from allpath where username=?", P("username", name));
			SQLHelperSQL.ExecuteSql("delete from Friend where username=?", P("username", name));
			// Messages are removed in both directions, sent and received.
			SQLHelperSQL.ExecuteSql("delete from Message where From_User=? or To_User=?", P("From_User", name), P("To_User", name));
			SQLHelperSQL.ExecuteSql("delete from DownShow where username=?", P("username", name));
			SQLHelperSQL.ExecuteSql("delete from ly where username=?", P("username", name));
			SQLHelperSQL.ExecuteSql("delete from login where username=?", P("username", name));
		}

		#endregion

		#region 执行、统计

		/// <summary>
		/// 执行调用方给出的 SQL 语句
		/// </summary>
		public void ExeSql(string sqlstr)
		{
			SQLHelperSQL.ExecuteSql(sqlstr);
		}

		/// <summary>
		/// 执行调用方给出的统计语句(select count(..)/sum(..) ...)，返回整数
		/// </summary>
		public int GetAllCount(string sql)
		{
			// A null or DBNull result counts as 0.
			return ToCount(SQLHelperSQL.GetSingle(sql));
		}

		/// <summary>
		/// 执行调用方给出的分组统计语句(... group by ...)，返回组数
		/// </summary>
		public int GetAllCountAll(string sql)
		{
			DataSet ds = SQLHelperSQL.Query(sql);
			// Each returned row is one group, so the row count is the number of groups.
			int n = ds.Tables[0].Rows.Count;
			ds.Dispose();
			return n;
		}

		/// <summary>
		/// 下载记录里满足条件的下载总字节数，没有记录时为 ""
		/// </summary>
		public string GetAllCountCount(string where)
		{
			// sum over no matching rows yields NULL, which is reported as "". Otherwise the total
			// goes through decimal to long, and any fraction is rounded to the nearest even
			// integer.
			object obj = SQLHelperSQL.GetSingle("select sum(DownSize) from DownShow" + Where(where));
			if (obj == null || obj == DBNull.Value)
			{
				return "";
			}
			return Convert.ToInt64(Convert.ToDecimal(obj, CultureInfo.InvariantCulture)).ToString();
		}

		/// <summary>
		/// 日期文本转为调用方拼进 SQL 的日期常量(#日期#)
		/// </summary>
		public string ConvertSQL(string date1)
		{
			return SQLHelperSQL.ConvertSQL1(date1);
		}

		/// <summary>
		/// 统计: "1" 好友数，"2" 发出的短信数(仍在对方收件箱)，"3" 收到的留言数，"4" 收件箱未读短信数
		/// </summary>
		public int GetCount(string type, string username)
		{
			string sql;
			// An unknown type returns 0 without a query.
			switch (type)
			{
				case "1":
					sql = "select count(id) from friend where UserName=?";
					break;
				case "2":
					sql = "select count(id) from message where From_User=? and [Type]='1'";
					break;
				case "3":
					sql = "select count(id) from ly where username=?";
					break;
				case "4":
					sql = "select count(id) from message where To_User=? and [Type]='1' and InceptTime is null";
					break;
				default:
					return 0;
			}
			// Each query has exactly one placeholder, so one name parameter serves every case.
			return ToCount(SQLHelperSQL.GetSingle(sql, P("username", S(username))));
		}

		/// <summary>
		/// 今天注册的用户数
		/// </summary>
		public int GetTodayRegCount()
		{
			// DateTime.Today is local midnight, so the count covers registrations since midnight.
			return ToCount(SQLHelperSQL.GetSingle("select count(id) from reg where regdate>=?", P("regdate", DateTime.Today)));
		}

		#endregion

		#region 登录

		/// <summary>
		/// 会员页面的登录检查，同 Level.GetLoginInfo()
		/// </summary>
		public static void GetLoginInfo()
		{
			Level.GetLoginInfo();
		}

		/// <summary>
		/// 主账户登录: password 为明文，按 Config.passtype 加密后与 reg.upassword 比较。
		/// 成功时清除子账户登录标记。
		/// </summary>
		public bool Login(string userName, string password)
		{
			// A null name, or a null or empty password, fails before any query.
			if (userName == null || password == null || password == "")
			{
				return false;
			}
			string stored = SQLHelperSQL.GetString("select upassword from reg where uusername=?", P("uusername", userName));
			// An empty stored value also fails, which covers both an unknown user and a blank
			// stored password; otherwise the match is an exact string comparison.
			if (stored == "" || stored != Tools.MD5(password, Config.passtype))
			{
				return false;
			}
			// The sub-account marker is cleared in both stores. The Cache entry is
			// application-wide and keyed by the account name, so this affects every session of
			// that account.
			HttpRuntime.Cache.Remove("LoginOther" + userName);
			// HttpRuntime.Cache works without a request, but Session may be null, for example
			// outside a request or in handlers without session state.
			if (HttpContext.Current != null && HttpContext.Current.Session != null)
			{
				HttpContext.Current.Session.Remove("LoginOther" + userName);
			}
			return true;
		}

		/// <summary>
		/// 子账户登录(表 login: 主账户名 username + 子账户密码 password，明文)。
		/// 成功时置登录标记 Cache/Session["LoginOther"+主账户名] = 子账户 id。
		/// </summary>
		public bool LoginOther(string user, string pass)
		{
			if (user == null || pass == null || pass == "")
			{
				return false;
			}
			// Both username and password must match exactly; the first matching row's id becomes
			// the marker.
			DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select id from login where username=? and [password]=?", P("username", user), P("password", pass)));
			if (row == null)
			{
				return false;
			}
			string id = row["id"].ToString();
			// The marker is keyed by the main account, so a later sub-account login for the same
			// account overwrites the Cache value that all its sessions see.
			HttpRuntime.Cache["LoginOther" + user] = id;
			if (HttpContext.Current != null && HttpContext.Current.Session != null)
			{
				HttpContext.Current.Session["LoginOther" + user] = id;
			}
			return true;
		}

		#endregion

		#region 用户信息

		/// <summary>
		/// 用户名是否为系统保留(站内短信的系统发信人名)
		/// </summary>
		public bool IsExist(string userName)
		{
			if (userName == null)
			{
				return false;
			}
			// The name is trimmed and compared case-insensitively with two localized labels; a
			// label whose lookup fails is skipped.
			string[] keys = new string[] { "admin_user/Systemmessage", "user_info/Systeminformation" };
			for (int i = 0; i < keys.Length; i++)
			{
				try
				{
					if (String.Compare(XmlLanguage.GetStr(keys[i]), userName.Trim(), true) == 0)
					{
						return true;
					}
				}
				catch
				{
				}
			}
			return false;
		}

		/// <summary>
		/// 用户名是否已注册
		/// </summary>
		public bool IsExist1(string Name)
		{
			// S turns a null name into "" before the lookup.
			return SQLHelperSQL.Exists("select count(id) from reg where uusername=?", P("uusername", S(Name)));
		}

		/// <summary>
		/// 是否有用户以此为真实姓名
		/// </summary>
		public bool IsExist2(string user)
		{
			if (user == null || user == "")
			{
				return false;
			}
			return SQLHelperSQL.Exists("select count(id) from reg where realname=?", P("realname", user));
		}

		/// <summary>
		/// 真实姓名对应的用户名
		/// </summary>
		public string GetRealName(string user)
		{
			return SQLHelperSQL.GetString("select uusername from reg where realname=? order by id", P("realname", S(user)));
		}

		/// <summary>
		/// 是否已有用户从此 IP 注册
		/// </summary>
		public bool IsExistDupIP(string UserHostAddress)
		{
			return SQLHelperSQL.Exists("select count(id) from reg where ip=?", P("ip", S(UserHostAddress)));
		}

		/// <summary>
		/// 是否已有用户使用此邮箱
		/// </summary>
		public bool IsExistDupMail(string email)
		{
			return SQLHelperSQL.Exists("select count(id) from reg where uemail=?", P("uemail", S(email)));
		}

		/// <summary>
		/// 用户的 reg 记录，没有时为 null
		/// </summary>
		public DataRow GetUserShow(string username)
		{
			return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from reg where uusername=?", P("uusername", S(username))));
		}

		/// <summary>
		/// 用户的 reg 记录(不用缓存)，没有时为 null
		/// </summary>
		public DataRow GetUserShowNoCache(string username)
		{
			// Runs the same query as GetUserShow; nothing in this class caches reg rows.
			return GetUserShow(username);
		}

		/// <summary>
		/// 用户信息，没有时为 null。Spacesize 取自用户级别的 spacesize(MB，0 不限)
		/// </summary>
		public Model.reg GetUserInfo(string username)
		{
			DataRow row = GetUserShow(username);
			if (row == null)
			{
				return null;
			}
			Model.reg m = new Model.reg();
			m.Name = SQLHelperSQL.Str(row, "uusername");
			m.Password = SQLHelperSQL.Str(row, "upassword");
			m.Question = SQLHelperSQL.Str(row, "uquestion");
			m.Answer = SQLHelperSQL.Str(row, "uanswer");
			m.Mail = SQLHelperSQL.Str(row, "uemail");
			m.Realname = SQLHelperSQL.Str(row, "realname");
			m.Sex = SQLHelperSQL.Str(row, "sex");
			m.Address = SQLHelperSQL.Str(row, "address");
			m.Phone = SQLHelperSQL.Str(row, "phone");
			m.QQ = SQLHelperSQL.Str(row, "qq");
			m.Msn = SQLHelperSQL.Str(row, "msn");
			m.Url = SQLHelperSQL.Str(row, "url");
			m.Company = SQLHelperSQL.Str(row, "company");
			m.BM = SQLHelperSQL.Str(row, "bm");
			m.Recommend = SQLHelperSQL.Str(row, "recommend");
			m.Level = SQLHelperSQL.Str(row, "level");
			m.Team = SQLHelperSQL.Str(row, "team");
			m.Lock = SQLHelperSQL.Str(row, "ulock");
			m.Mark = SQLHelperSQL.Str(row, "umark");
			m.Mailmark = SQLHelperSQL.Str(row, "mailmark");
			m.Enddate = ToDate(row, "enddate");
			// spacetotal is read as text and parsed, so a null or non-numeric value gives 0.
			m.Spacetotal = ToInt(SQLHelperSQL.Str(row, "spacetotal"));
			m.cxnum = SQLHelperSQL.Str(row, "cxnum");
			m.jf = SQLHelperSQL.Str(row, "jf");
			m.Money = SQLHelperSQL.Str(row, "money");
			m.IP = SQLHelperSQL.Str(row, "ip");
			m.tjuser = SQLHelperSQL.Str(row, "tjuser");
			m.mode = SQLHelperSQL.Str(row, "mode");
			m.Allowadd = SQLHelperSQL.Str(row, "allowadd");
			m.allowly = SQLHelperSQL.Str(row, "allowly");
			m.allowurl = SQLHelperSQL.Str(row, "allowurl");
			m.domain = SQLHelperSQL.Str(row, "domain");
			m.GG = SQLHelperSQL.Str(row, "gg");
			m.spacetitle = SQLHelperSQL.Str(row, "spacetitle");
			m.spacepass = SQLHelperSQL.Str(row, "spacepass");
			m.link = SQLHelperSQL.Str(row, "link");
			m.Passcode = SQLHelperSQL.Str(row, "passcode");
			m.role = SQLHelperSQL.Str(row, "role");
			// Costs a second query; the value is "" when the user's level name matches no [Level]
			// row.
			m.Spacesize = GetUserLevelItem(m.Name, "spacesize");
			return m;
		}

		/// <summary>
		/// 用户所在级别(Level)的字段值，如 "spacesize"、"limit5"、"outlink"；没有时为 ""
		/// </summary>
		public string GetUserLevelItem(string username, string column)
		{
			// The column name is placed inside brackets, and removing ']' keeps it from ending the
			// bracket early, so "spacesize" gives "[Level].[spacesize]". The join matches levels
			// by name, not by id.
			string item = S(column).Replace("]", "");
			return SQLHelperSQL.GetString("select [Level].[" + item + "] from reg inner join [Level] on reg.[level]=[Level].[level] where reg.uusername=?",
				P("uusername", S(username)));
		}

		/// <summary>
		/// 用户角色(Config.userrole，按 reg.role 对应 userrole.id)中项目的值，没有时为 "0"
		/// </summary>
		public string GetUserRoleItem(string username, string item)
		{
			// Loads the full user row only to read role, then scans the role table in order; the
			// item column must exist for a match.
			Model.reg m = GetUserInfo(username);
			if (m == null || Config.userrole == null || Config.userrole.Tables.Count == 0)
			{
				return "0";
			}
			DataTable dt = Config.userrole.Tables[0];
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				// Ids are compared as text, so role "2" matches a row whose id prints as "2".
				if (dt.Rows[i]["id"].ToString() == m.role && dt.Columns.Contains(item))
				{
					return dt.Rows[i][item].ToString();
				}
			}
			return "0";
		}

		/// <summary>
		/// 用户级别可否使用二级域名(Level.TwoUrl='1')
		/// </summary>
		public bool GetTwoUrl(string username)
		{
			return GetUserLevelItem(username, "TwoUrl") == "1";
		}

		/// <summary>
		/// 绑定了此域名(reg.domain)的用户名，没有时为 ""
		/// </summary>
		public string GetAllowUrlUser(string Authority)
		{
			// The domain<>'' condition keeps an empty Authority from matching users who have no
			// domain.
			return SQLHelperSQL.GetString("select uusername from reg where domain=? and domain<>'' order by id", P("domain", S(Authority)));
		}

		/// <summary>
		/// 用户是否使用回收站(删除时只标记 isdel)。库里没有对应的设置，不使用。
		/// </summary>
		public bool GetUserTrash(string user)
		{
			return false;
		}

		/// <summary>
		/// 用户选用的风格文件(style.path)，未选时为默认风格
		/// </summary>
		public string GetUserStyle(string username)
		{
			// The inner join drops users whose style id matches no row, including 0 as set by Add,
			// so those users get the default style.
			string path = SQLHelperSQL.GetString("select style.path from reg inner join style on reg.style=style.id where reg.uusername=?", P("uusername", S(username)));
			if (path == "")
			{
				return GetUserStyleMr().ToString();
			}
			return path;
		}

		/// <summary>
		/// 默认风格(style.mr='1')的风格文件，没有时为 ""
		/// </summary>
		public object GetUserStyleMr()
		{
			return SQLHelperSQL.GetString("select path from style where mr='1' order by id");
		}

		#endregion

		#region 级别、存储组

		/// <summary>
		/// 按 id 取级别记录，没有时为 null
		/// </summary>
		public DataRow GetLevelShow(object levelId)
		{
			if (levelId == null || levelId == DBNull.Value)
			{
				return null;
			}
			int id;
			// Non-integer text such as "x" returns null without a query; "3" looks up id 3.
			if (!int.TryParse(levelId.ToString(), out id))
			{
				return null;
			}
			return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from [Level] where id=?", P("id", id)));
		}

		/// <summary>
		/// 按 id 取存储组记录，没有时为 null
		/// </summary>
		public DataRow GetTeamShow(int id)
		{
			return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from team where id=?", P("id", id)));
		}

		/// <summary>
		/// 用户所在存储组，没有时为 null
		/// </summary>
		public Model.team GetUserPathInfo(string user)
		{
			// team.* supplies every column ToModel reads; a user with no matching group gives null
			// through ToModel.
			return Team.ToModel(SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select team.* from reg inner join team on reg.team=team.Team where reg.uusername=?", P("uusername", S(user)))));
		}

		/// <summary>
		/// 用户所在存储组的网址(TeamURL)，没有时为 ""
		/// </summary>
		public string GetUserTeamURL(string username)
		{
			return SQLHelperSQL.GetString("select team.TeamURL from reg inner join team on reg.team=team.Team where reg.uusername=?", P("uusername", S(username)));
		}

		#endregion

		#region 空间

		/// <summary>
		/// 用户目录 path1 下对所有人共享(Share='2')的文件的总字节数
		/// </summary>
		public long GetCountLength(string username, string path1)
		{
			// Postion must equal the stored directory text exactly. Only file rows (non-empty
			// FileName) shared with everyone count, and a NULL isdel or userdel counts as not
			// deleted.
			object obj = SQLHelperSQL.GetSingle("select sum(FileSize) from AllPath where UserName=? and Postion=? and Share='2' and not FileName is null and FileName<>''" +
				" and (isdel is null or isdel<>'1') and (userdel is null or userdel<>'1')",
				P("UserName", S(username)), P("Postion", S(path1)));
			if (obj == null || obj == DBNull.Value)
			{
				return 0L;
			}
			// The sum goes through decimal, so a fractional total rounds to the nearest even long.
			return Convert.ToInt64(Convert.ToDecimal(obj, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// 用户空间大小(字节)，按级别 spacesize(MB)；0 为不限
		/// </summary>
		public long GetCountLength2(string targetUser)
		{
			long size;
			// Megabytes become bytes, so 100 gives 104857600; a blank or non-numeric spacesize
			// gives 0, which means unlimited.
			if (long.TryParse(GetUserLevelItem(targetUser, "spacesize"), out size))
			{
				return size * 1024L * 1024L;
			}
			return 0L;
		}

		/// <summary>
		/// 写入已用空间(reg.spacetotal，MB)
		/// </summary>
		public void UpdateSize(Model.reg model)
		{
			// Spacetotal is written exactly as it stands on the model.
			SQLHelperSQL.ExecuteSql("update reg set spacetotal=? where uusername=?", P("spacetotal", model.Spacetotal), P("uusername", S(model.Name)));
		}

		#endregion

		#region 注册、修改

		/// <summary>
		/// 新增用户，注册时间为现在
		/// </summary>
		public void Add(Model.reg userModel)
		{
			DateTime enddate = userModel.Enddate;
			if (enddate == DateTime.MinValue)
			{
				// 1900-1-1 is the no-limit marker that DelExpiry skips.
				enddate = new DateTime(1900, 1, 1);
			}
			// There are 41 columns, each bound in the same order, because OLE DB binds by
			// position. Unset fields take defaults: ulock "0", umark "1", and logincount, maxcount
			// and style 0, where style 0 later falls back to the default style. Non-numeric cxnum,
			// jf or money become 0, and the password is stored exactly as given.
			SQLHelperSQL.ExecuteSql("insert into reg (uusername,upassword,uquestion,uanswer,uemail,realname,sex,address,phone,qq,msn,url,company,bm,recommend," +
				"[level],team,ulock,umark,mailmark,passcode,enddate,regdate,spacetotal,cxnum,jf,[money],ip,tjuser," +
				"[mode],allowadd,allowly,allowurl,domain,gg,spacetitle,spacepass,link,logincount,maxcount,style)" +
				" values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
				P("uusername", S(userModel.Name)),
				P("upassword", S(userModel.Password)),
				P("uquestion", S(userModel.Question)),
				P("uanswer", S(userModel.Answer)),
				P("uemail", S(userModel.Mail)),
				P("realname", S(userModel.Realname)),
				P("sex", S(userModel.Sex)),
				P("address", S(userModel.Address)),
				P("phone", S(userModel.Phone)),
				P("qq", S(userModel.QQ)),
				P("msn", S(userModel.Msn)),
				P("url", S(userModel.Url)),
				P("company", S(userModel.Company)),
				P("bm", S(userModel.BM)),
				P("recommend", S(userModel.Recommend)),
				P("level", S(userModel.Level)),
				P("team", S(TeamValue(userModel.Team))),
				P("ulock", userModel.Lock == null ? "0" : userModel.Lock),
				P("umark", userModel.Mark == null ? "1" : userModel.Mark),
				P("mailmark", S(userModel.Mailmark)),
				P("passcode", S(userModel.Passcode)),
				P("enddate", enddate),
				P("regdate", DateTime.Now),
				P("spacetotal", userModel.Spacetotal),
				P("cxnum", ToInt(userModel.cxnum)),
				P("jf", ToInt(userModel.jf)),
				P("money", ToInt(userModel.Money)),
				P("ip", S(userModel.IP)),
				P("tjuser", S(userModel.tjuser)),
				P("mode", S(userModel.mode)),
				P("allowadd", S(userModel.Allowadd)),
				P("allowly", S(userModel.allowly)),
				P("allowurl", S(userModel.allowurl)),
				P("domain", S(userModel.domain)),
				P("gg", S(userModel.GG)),
				P("spacetitle", S(userModel.spacetitle)),
				P("spacepass", S(userModel.spacepass)),
				P("link", S(userModel.link)),
				P("logincount", 0),
				P("maxcount", 0),
				P("style", 0));
		}

		/// <summary>
		/// 用户修改自己的资料(问题、邮箱、性别、网址、QQ、MSN、姓名、电话、地址、公司、部门、介绍)；null 的不改
		/// </summary>
		public void UserUpdate(Model.reg userModel)
		{
			// The user name only selects the row and is never changed; null fields are skipped.
			UpdateFields(userModel.Name,
				new string[] { "uquestion", "uemail", "sex", "url", "qq", "msn", "realname", "phone", "address", "company", "bm", "recommend" },
				new object[] { userModel.Question, userModel.Mail, userModel.Sex, userModel.Url, userModel.QQ, userModel.Msn, userModel.Realname,
					userModel.Phone, userModel.Address, userModel.Company, userModel.BM, userModel.Recommend });
		}

		/// <summary>
		/// 管理员修改用户资料、有效期、点数、积分、审核、锁定、级别、存储组、域名与防盗链网址；null 的不改
		/// </summary>
		public void Update(Model.reg users)
		{
			// A MinValue Enddate becomes null and is kept. Money, jf and cxnum go through
			// IntOrNull, so non-numeric text is written as 0, and the bracketed names escape words
			// the database reserves.
			UpdateFields(users.Name,
				new string[] { "uemail", "sex", "url", "qq", "msn", "realname", "phone", "address", "company", "bm", "enddate",
					"[money]", "jf", "umark", "ulock", "[level]", "recommend", "team", "cxnum", "domain", "allowurl" },
				new object[] { users.Mail, users.Sex, users.Url, users.QQ, users.Msn, users.Realname, users.Phone, users.Address, users.Company, users.BM,
					users.Enddate == DateTime.MinValue ? null : (object)users.Enddate,
					IntOrNull(users.Money), IntOrNull(users.jf), users.Mark, users.Lock, users.Level, users.Recommend, TeamValue(users.Team),
					IntOrNull(users.cxnum), users.domain, users.allowurl });
		}

		/// <summary>
		/// 个人空间设置(公告、加好友方式、留言、空间标题、上传方式、域名、友情链接、空间密码)；null 的不改，
		/// 空间密码为空时保留原密码
		/// </summary>
		public void UserSpaceSetup(Model.reg users)
		{
			string spacepass = users.spacepass;
			// An empty password turns into null so UpdateFields skips it; any other value,
			// including null, goes through as is.
			if (spacepass == "")
			{
				spacepass = null;
			}
			UpdateFields(users.Name,
				new string[] { "gg", "allowadd", "allowly", "spacetitle", "[mode]", "domain", "link", "spacepass" },
				new object[] { users.GG, users.Allowadd, users.allowly, users.spacetitle, users.mode, users.domain, users.link, spacepass });
		}

		/// <summary>
		/// 改密码(info.Password 已加密)
		/// </summary>
		public void ChangePassword(Model.reg info)
		{
			if (info.Password == null || info.Password == "")
			{
				return;
			}
			SQLHelperSQL.ExecuteSql("update reg set upassword=? where uusername=?", P("upassword", info.Password), P("uusername", S(info.Name)));
		}

		/// <summary>
		/// 改密码提示答案(userModel.Answer 已加密)
		/// </summary>
		public void ChangeAnswer(Model.reg userModel)
		{
			if (userModel.Answer == null || userModel.Answer == "")
			{
				return;
			}
			SQLHelperSQL.ExecuteSql("update reg set uanswer=? where uusername=?", P("uanswer", userModel.Answer), P("uusername", S(userModel.Name)));
		}

		/// <summary>
		/// 写入找回密码的校验码(已加密)
		/// </summary>
		public void UpdatePasscode(Model.reg info, string passcode)
		{
			// A null passcode is written as "", which clears the stored code.
			SQLHelperSQL.ExecuteSql("update reg set passcode=? where uusername=?", P("passcode", S(passcode)), P("uusername", S(info.Name)));
		}

		#endregion

		#region 好友

		/// <summary>
		/// 把 friendName 加为 username 的好友
		/// </summary>
		public void AddFriend(string username, string friendName)
		{
			// Does not check for duplicates; MarkFriend calls IsExistFriend before calling this.
			SQLHelperSQL.ExecuteSql("insert into friend (UserName,FriendName) values (?,?)", P("UserName", S(username)), P("FriendName", S(friendName)));
		}

		/// <summary>
		/// uusername 是否已是 username 的好友
		/// </summary>
		public bool IsExistFriend(string username, string uusername)
		{
			return SQLHelperSQL.Exists("select count(id) from friend where UserName=? and FriendName=?", P("UserName", S(username)), P("FriendName", S(uusername)));
		}

		/// <summary>
		/// 处理加好友请求: friendMark 为请求短信的 friend 标记，accept 为 "1" 时同意(发信人把收信人加为好友)；标记用后作废
		/// </summary>
		public void MarkFriend(string friendMark, string accept)
		{
			if (friendMark == null || friendMark == "")
			{
				return;
			}
			// Only the lowest-id message carrying the mark is read; an unknown mark does nothing.
			DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select From_User,To_User from message where friend=? order by id", P("friend", friendMark)));
			if (row == null)
			{
				return;
			}
			string from = SQLHelperSQL.Str(row, "From_User");
			string to = SQLHelperSQL.Str(row, "To_User");
			// Any accept value other than "1" declines. Either way the mark is then cleared on
			// every message carrying it, so a repeated call finds no row.
			if (accept == "1" && !IsExistFriend(from, to))
			{
				AddFriend(from, to);
			}
			SQLHelperSQL.ExecuteSql("update message set friend='' where friend=?", P("friend", friendMark));
		}

		/// <summary>
		/// 用户的全部好友(列 friendname)
		/// </summary>
		public DataSet MyFriendAll(string username)
		{
			return SQLHelperSQL.Query("select FriendName as friendname from friend where UserName=? order by id", P("UserName", S(username)));
		}

		/// <summary>
		/// 其他用户的文件是否已用此提取码（提取码只对应一个用户的文件，pick.aspx 按它取用户）
		/// </summary>
		public bool IsExistPickCode(string username, string pickCode)
		{
			// Rows of the same user are excluded, so a user may reuse a code already on their own
			// files.
			return SQLHelperSQL.Exists("select count(id) from AllPath where UserName<>? and PickCode=?", P("UserName", S(username)), P("PickCode", S(pickCode)));
		}

		#endregion

		#region 定时任务

		/// <summary>
		/// 删除 Downcount 天以前的下载记录；username 为 "" 时为全部用户
		/// </summary>
		public void DelDownCount(string username, string Downcount)
		{
			// Zero, negative or non-numeric day counts delete nothing; "30" deletes records older
			// than now minus 30 days.
			int days = ToInt(Downcount);
			if (days <= 0)
			{
				return;
			}
			DateTime time = DateTime.Now.AddDays(-days);
			if (username == null || username == "")
			{
				SQLHelperSQL.ExecuteSql("delete from DownShow where DownTime<?", P("DownTime", time));
			}
			else
			{
				SQLHelperSQL.ExecuteSql("delete from DownShow where UserName=? and DownTime<?", P("UserName", username), P("DownTime", time));
			}
		}

		/// <summary>
		/// time1 天内到期的用户: 列 0 用户名，1 邮箱，2 到期时间
		/// </summary>
		public DataSet GetExpiry(string time1)
		{
			// The window is after now and up to now plus the given days. A non-numeric count (0)
			// therefore gives an empty window, and the 1900-1-1 marker is never included; users
			// without an email are left out.
			int days = ToInt(time1);
			return SQLHelperSQL.Query("select uusername,uemail,enddate from reg where enddate>? and enddate<=? and uemail<>''",
				P("now", DateTime.Now), P("end", DateTime.Now.AddDays(days)));
		}

		/// <summary>
		/// 删除 time2 天没有登录的用户(从未登录的按注册时间)
		/// </summary>
		public void DelNoLogin(string time2)
		{
			int days = ToInt(time2);
			if (days <= 0)
			{
				return;
			}
			DateTime time = DateTime.Now.AddDays(-days);
			// Selects users whose last login is before the cutoff, plus users with no login value
			// who registered before it.
			List<string> names = UserNames("select uusername from reg where (uplogin>'' and uplogin<?) or ((uplogin is null or uplogin='') and regdate<?)",
				P("uplogin", time), P("regdate", time));
			for (int i = 0; i < names.Count; i++)
			{
				DeleteUser(names[i]);
			}
		}

		/// <summary>
		/// 删除已到期 time3 天的用户(不含不限期的 1900-1-1)
		/// </summary>
		public void DelExpiry(string time3)
		{
			int days = ToInt(time3);
			if (days <= 0)
			{
				return;
			}
			// The lower bound 1900-1-2 excludes the 1900-1-1 no-limit marker; with "7", users
			// whose end date is more than seven days past are deleted.
			List<string> names = UserNames("select uusername from reg where enddate<? and enddate>?",
				P("enddate", DateTime.Now.AddDays(-days)), P("nolimit", new DateTime(1900, 1, 2)));
			for (int i = 0; i < names.Count; i++)
			{
				DeleteUser(names[i]);
			}
		}

		#endregion

		#region 批量管理(后台用户管理，where 为调用方的条件，空时为全部用户)

		/// <summary>
		/// 给满足条件的用户发邮件
		/// </summary>
		public void MailAll(string where, string Title, string Content)
		{
			// Users with a blank email are skipped; each mail is sent separately using the
			// configured server and account.
			DataSet ds = SQLHelperSQL.Query("select uemail from reg" + Where(where));
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
			{
				string mail = ds.Tables[0].Rows[i][0].ToString();
				if (mail != "")
				{
					Tools.SendMail(Config.Mailname, mail, Title, Content, Config.Mailip, Config.Mailusername, Config.Mailpassword);
				}
			}
			ds.Dispose();
		}

		/// <summary>
		/// 给满足条件的用户发系统短信
		/// </summary>
		public void SmsAll(string where, string Title, string Content)
		{
			// The sender is the localized system name. InceptTime is left unset, so GetCount type
			// "4" counts these messages as unread.
			string from = XmlLanguage.GetStr("admin_user/Systemmessage");
			List<string> names = UserNames("select uusername from reg" + Where(where));
			for (int i = 0; i < names.Count; i++)
			{
				SQLHelperSQL.ExecuteSql("insert into message (From_User,To_User,Title,Content,SendTime,[Type]) values (?,?,?,?,?,'1')",
					P("From_User", from), P("To_User", names[i]), P("Title", S(Title)), P("Content", S(Content)), P("SendTime", DateTime.Now));
			}
		}

		/// <summary>
		/// 把用户转到存储组 team(“不指定”为无存储组)，用户目录随之移到新组的目录
		/// </summary>
		public void TeamAll(string username, string team)
		{
			// The new group is resolved first; the old group is read from the user's reg row.
			string newTeam = S(TeamValue(team));
			DataRow row = GetUserShow(username);
			if (row == null)
			{
				return;
			}
			string name = SQLHelperSQL.Str(row, "uusername");
			string oldTeam = SQLHelperSQL.Str(row, "team");
			try
			{
				string from = TeamRoot(oldTeam) + name;
				string to = TeamRoot(newTeam) + name;
				// The folder moves only when the paths differ, the source exists and the target
				// does not. Errors are swallowed, and reg.team is updated even when no move took
				// place.
				if (from != to && Directory.Exists(from) && !Directory.Exists(to))
				{
					// Directory.Move needs the target's parent to exist, so the new group root is
					// created first; moves across volumes throw IOException, which the catch
					// absorbs.
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					Directory.Move(from, to);
				}
			}
			catch
			{
			}
			SQLHelperSQL.ExecuteSql("update reg set team=? where uusername=?", P("team", newTeam), P("uusername", name));
		}

		/// <summary>
		/// 把满足条件的用户转到存储组 team
		/// </summary>
		public void TeamAll2(string where, string team)
		{
			List<string> names = UserNames("select uusername from reg" + Where(where));
			for (int i = 0; i < names.Count; i++)
			{
				// Each user is moved separately, so a folder error for one user does not stop the
				// rest.
				TeamAll(names[i], team);
			}
		}

		/// <summary>
		/// 清空满足条件的用户的文件(目录与 allpath 记录，已用空间归零)
		/// </summary>
		public void ClearAll(string where)
		{
			List<string> names = UserNames("select uusername from reg" + Where(where));
			for (int i = 0; i < names.Count; i++)
			{
				// Database rows are cleared before the folder, so a folder that cannot be deleted
				// still leaves spacetotal at 0 and no allpath rows.
				SQLHelperSQL.ExecuteSql("update reg set spacetotal=0 where uusername=?", P("uusername", names[i]));
				SQLHelperSQL.ExecuteSql("delete from allpath where username=?", P("username", names[i]));
				try
				{
					string dir = Other.GetPath(names[i]);
					if (Directory.Exists(dir))
					{
						Directory.Delete(dir, true);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// 删除满足条件的用户
		/// </summary>
		public void DelAll(string where)
		{
			List<string> names = UserNames("select uusername from reg" + Where(where));
			for (int i = 0; i < names.Count; i++)
			{
				// Each user goes through DeleteUser: the folder first, then the rows in seven
				// tables.
				DeleteUser(names[i]);
			}
		}

		#endregion
	}
}

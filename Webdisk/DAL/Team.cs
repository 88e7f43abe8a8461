/*
 * Reads and writes storage-group rows in team, and tells local groups from remote ones by
 * comparing TeamURL with the current request's host:port. ToModel maps a row to Model.team and is
 * shared with User. UpdateTeam writes the group row first and, on a rename, carries the new name
 * into reg and config, because users are joined to their group by name. Outside a request
 * LocalAuthority yields "", so the remote-group queries then exclude only blank URLs.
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
    /// 存储组(表 team): 每组一个存储目录 TeamPath+TeamFolder，可位于另一台服务器(TeamURL)。
    /// </summary>
    public class Team
    {
        public Team()
        {
        }

        /// <summary>
        /// 执行 SQL 语句
        /// </summary>
        public void ExeSql(string sql)
        {
            SQLHelperSQL.ExecuteSql(sql);
        }

        /// <summary>
        /// 全部存储组
        /// </summary>
        public DataSet TeamAll()
        {
            return SQLHelperSQL.Query("select * from team order by id");
        }

        /// <summary>
        /// 注册时可选的存储组(未隐藏的)
        /// </summary>
        public DataSet TeamList()
        {
            // A null TeamHide counts as visible; "<>'1'" alone would drop those rows, because a
            // comparison with NULL is never true.
            return SQLHelperSQL.Query("select * from team where TeamHide<>'1' or TeamHide is null order by id");
        }

        /// <summary>
        /// 其它服务器上存储组的地址(第 0 列)，不含本服务器
        /// </summary>
        public DataSet TeamAllUrl()
        {
            // distinct lists each remote server once, even when several groups share it.
            return SQLHelperSQL.Query("select distinct TeamURL from team where TeamURL<>'' and TeamURL<>?",
                new OleDbParameter("@TeamURL", LocalAuthority()));
        }

        /// <summary>
        /// 是否有存储组位于其它服务器(TeamURL 不是本站地址)
        /// </summary>
        public bool IsExistOutTeam()
        {
            return SQLHelperSQL.Exists("select count(id) from team where TeamURL<>'' and TeamURL<>?",
                new OleDbParameter("@TeamURL", LocalAuthority()));
        }

        /// <summary>
        /// 按组名取存储组，没有时返回 null
        /// </summary>
        public Model.team GetTeamInfo(string Team)
        {
            // Null or empty names return null without querying.
            if (Team == null || Team == "")
            {
                return null;
            }
            return ToModel(SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from team where Team=?", new OleDbParameter("@Team", Team))));
        }

        /// <summary>
        /// team 表的一行转为 Model.team；row 为 null 时返回 null
        /// </summary>
        internal static Model.team ToModel(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            Model.team model = new Model.team();
            model.Team = SQLHelperSQL.Str(row, "Team");
            model.TeamPath = SQLHelperSQL.Str(row, "TeamPath");
            model.TeamFolder = SQLHelperSQL.Str(row, "TeamFolder");
            model.TeamURL = SQLHelperSQL.Str(row, "TeamURL");
            model.TeamHide = SQLHelperSQL.Str(row, "TeamHide");
            model.TeamMemo = SQLHelperSQL.Str(row, "TeamMemo");
            return model;
        }

        /// <summary>
        /// 添加存储组
        /// </summary>
        public void AddTeam(Model.team model)
        {
            // OLE DB binds "?" placeholders by position, not by name, so the parameters must
            // follow the column list order.
            SQLHelperSQL.ExecuteSql("insert into team (Team,TeamPath,TeamFolder,TeamURL,TeamHide,TeamMemo) values (?,?,?,?,?,?)",
                P("@Team", model.Team),
                P("@TeamPath", model.TeamPath),
                P("@TeamFolder", model.TeamFolder),
                P("@TeamURL", model.TeamURL),
                P("@TeamHide", model.TeamHide),
                P("@TeamMemo", model.TeamMemo));
        }

        /// <summary>
        /// 修改存储组；组名改变时，用户与网站设置中的组名一起改
        /// </summary>
        public void UpdateTeam(Model.team model, string oldTeam)
        {
            // TeamFolder 为 null 时不改它
            List<OleDbParameter> parms = new List<OleDbParameter> { P("@Team", model.Team), P("@TeamPath", model.TeamPath) };
            // The placeholder and its parameter are added under the same condition, which keeps
            // positions aligned: without TeamFolder there are five set placeholders and five
            // parameters before oldTeam.
            if (model.TeamFolder != null)
            {
                parms.Add(P("@TeamFolder", model.TeamFolder));
            }
            parms.Add(P("@TeamURL", model.TeamURL));
            parms.Add(P("@TeamHide", model.TeamHide));
            parms.Add(P("@TeamMemo", model.TeamMemo));
            // oldTeam comes last to match the placeholder in the where clause.
            parms.Add(P("@oldTeam", oldTeam));
            SQLHelperSQL.ExecuteSql("update team set Team=?,TeamPath=?," + (model.TeamFolder != null ? "TeamFolder=?," : "") +
                "TeamURL=?,TeamHide=?,TeamMemo=? where Team=?", parms.ToArray());
            // Cascades only when the name really changed. reg.team and config.team hold group
            // names, so without this step users would no longer join to the renamed row.
            if (oldTeam != null && oldTeam != "" && oldTeam != model.Team)
            {
                SQLHelperSQL.ExecuteSql("update reg set team=? where team=?", P("@team", model.Team), P("@oldTeam", oldTeam));
                SQLHelperSQL.ExecuteSql("update config set team=? where team=?", P("@team", model.Team), P("@oldTeam", oldTeam));
            }
        }

        /// <summary>
        /// 本站地址(host[:port])，与 TeamURL 比较用
        /// </summary>
        private static string LocalAuthority()
        {
            // The catch covers calls with no current request, where HttpContext.Current or its
            // Request is unavailable.
            try
            {
                return HttpContext.Current.Request.Url.Authority;
            }
            catch
            {
                return "";
            }
        }

        private static OleDbParameter P(string name, string value)
        {
            return Config.P(name, value);
        }
    }
}

/*
 * Checks administrator logins, stores new admin passwords and appends audit rows to Admin_Log, all
 * through positional OleDb queries in SQLHelperSQL. Login and ChangePassword both hash with
 * Tools.MD5 using the static Config.passtype, so Config.GetConfig must have loaded the settings
 * first or the hash is built with an empty passtype. WriteLog takes the acting name from the
 * session key adminabcd and the client address from the current request.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// 管理员(表 admin: adminname, adminpass, isadmin, flag)与管理日志(表 Admin_Log)。
    /// 密码以 Tools.MD5(密码, Config.passtype) 保存。
    /// </summary>
    public class Admin
    {
        public Admin()
        {
        }

        /// <summary>
        /// 管理员登录: 用户名与密码(明文)是否正确
        /// </summary>
        public bool Login(string adminname, string adminpass)
        {
            // A null or empty name or password fails at once, without querying the database.
            if (adminname == null || adminname == "" || adminpass == null || adminpass == "")
            {
                return false;
            }
            // OleDb binds "?" placeholders by position, so the parameter name here is only a
            // label.
            object obj = SQLHelperSQL.GetSingle("select adminpass from [admin] where adminname=?", new OleDbParameter("@adminname", adminname));
            // No row, a NULL column or an empty stored value all fail, so an account whose stored
            // hash is blank can never log in.
            if (obj == null || obj == DBNull.Value || obj.ToString() == "")
            {
                return false;
            }
            // Each comparison ignores letter case. A stored value is accepted if it matches the
            // hash for the current passtype or the hash for either fixed form "0" or "1", so one
            // password can have up to three accepted hashes.
            string stored = obj.ToString();
            // 密码可能在修改"密码加密方式"(passtype)之前保存，两种 MD5 形式都认
            return string.Compare(stored, Tools.MD5(adminpass, Config.passtype), true) == 0
                || string.Compare(stored, Tools.MD5(adminpass, "0"), true) == 0
                || string.Compare(stored, Tools.MD5(adminpass, "1"), true) == 0;
        }

        /// <summary>
        /// 管理员信息(isadmin 为 "1" 是超级管理员，否则 flag 是权限代码)
        /// </summary>
        public DataRow GetAdminShow(string adminname)
        {
            // A null name is sent as "" so the parameter is never null; if several rows share a
            // name, only the row FirstRow picks is returned.
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from [admin] where adminname=?", new OleDbParameter("@adminname", adminname == null ? "" : adminname)));
        }

        /// <summary>
        /// 修改管理员密码(新密码为明文)
        /// </summary>
        public void ChangePassword(string adminpass, string adminname)
        {
            // The new password is hashed with the passtype loaded at call time; the parameters
            // must stay in placeholder order, password before name, and an unknown name updates
            // nothing.
            SQLHelperSQL.ExecuteSql("update [admin] set adminpass=? where adminname=?",
                new OleDbParameter("@adminpass", Tools.MD5(adminpass, Config.passtype)),
                new OleDbParameter("@adminname", adminname == null ? "" : adminname));
        }

        /// <summary>
        /// 写管理日志: 操作位置、操作内容，记录当前管理员、IP、时间
        /// </summary>
        public void WriteLog(string actionpostion, string action)
        {
            // Outside a request HttpContext.Current is null, and the row is then written with
            // empty user, ip and host.
            HttpContext http = HttpContext.Current;
            string user = "";
            string ip = "";
            string host = "";
            if (http != null)
            {
                // The session can be null, for example in handlers that have no session state; in
                // that case the row is logged with an empty user.
                if (http.Session != null && http.Session["adminabcd"] != null)
                {
                    user = http.Session["adminabcd"].ToString();
                }
                ip = http.Request.UserHostAddress ?? "";
                host = http.Request.UserHostName ?? "";
            }
            // Values bind by position to the eight placeholders. The type and ToUser columns are
            // always written empty, and ActionTime is the web server's local clock.
            SQLHelperSQL.ExecuteSql("insert into Admin_Log (actionpostion,[action],ActionTime,ip,actionuser,[type],ToUser,hostname) values (?,?,?,?,?,?,?,?)",
                new OleDbParameter("@actionpostion", actionpostion == null ? "" : actionpostion),
                new OleDbParameter("@action", action == null ? "" : action),
                new OleDbParameter("@ActionTime", DateTime.Now),
                new OleDbParameter("@ip", ip),
                new OleDbParameter("@actionuser", user),
                new OleDbParameter("@type", ""),
                new OleDbParameter("@ToUser", ""),
                new OleDbParameter("@hostname", host));
        }
    }
}

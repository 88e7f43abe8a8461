/*
 * Holds one FTP account as properties and writes it to the UserAccounts table. Add and modifypass
 * read the instance's properties, so set those first; the other methods take the user name as an
 * argument. Passwords are stored only in the salted form made by ServUPassword, never as given.
 * Every statement goes through SQLHelperSQL with positional OleDb parameters.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// FTP 帐号(表 UserAccounts，Serv-U 一类 FTP 服务器经 ODBC 读取的用户表)。
    /// 与 Webdisk.Ftp(FTP 上传插件设置)不是同一个类。
    /// </summary>
    public class Ftp
    {
        public Ftp()
        {
        }

        #region 属性
        private string m_UserName = "";
        public string UserName
        {
            set { m_UserName = value; }
            get { return m_UserName; }
        }
        private string m_Password = "";
        /// <summary>
        /// Held as plain text on the object; Add and modifypass convert it with ServUPassword
        /// before writing.
        /// </summary>
        public string Password
        {
            set { m_Password = value; }
            get { return m_Password; }
        }
        /// <summary>
        /// 目录权限，如 "D:\userfiles\bob|RWAMLCDP"
        /// </summary>
        private string m_Access = "";
        public string Access
        {
            set { m_Access = value; }
            get { return m_Access; }
        }
        private string m_HomeDir = "";
        public string HomeDir
        {
            set { m_HomeDir = value; }
            get { return m_HomeDir; }
        }
        /// <summary>
        /// 用户组 = 用户级别名
        /// </summary>
        private string m_Groups = "";
        public string Groups
        {
            set { m_Groups = value; }
            get { return m_Groups; }
        }
        /// <summary>
        /// 下载速度(字节/秒)，0 不限
        /// </summary>
        private int m_MaxDown = 0;
        public int MaxDown
        {
            set { m_MaxDown = value; }
            get { return m_MaxDown; }
        }
        /// <summary>
        /// 上传速度(字节/秒)，0 不限
        /// </summary>
        private int m_MaxUp = 0;
        public int MaxUp
        {
            set { m_MaxUp = value; }
            get { return m_MaxUp; }
        }
        /// <summary>
        /// 是否限制空间 0/1
        /// </summary>
        private int m_QuotaEnable = 0;
        public int QuotaEnable
        {
            set { m_QuotaEnable = value; }
            get { return m_QuotaEnable; }
        }
        /// <summary>
        /// 空间大小(字节)
        /// </summary>
        private float m_QuotaMax = 0;
        /// <summary>
        /// Stored as float here and widened to double when bound in Add.
        /// </summary>
        public float QuotaMax
        {
            set { m_QuotaMax = value; }
            get { return m_QuotaMax; }
        }
        /// <summary>
        /// 到期时间，1980-01-01 为不限
        /// </summary>
        private DateTime m_Expiration = new DateTime(1980, 1, 1);
        public DateTime Expiration
        {
            set { m_Expiration = value; }
            get { return m_Expiration; }
        }
        #endregion

        /// <summary>
        /// 执行 SQL 语句，返回影响的记录数
        /// </summary>
        public int ExeSql(string sql)
        {
            return SQLHelperSQL.ExecuteSql(sql);
        }

        /// <summary>
        /// 按属性添加 FTP 帐号
        /// </summary>
        public void Add()
        {
            // Placeholders bind in order, so the parameters must follow the column list. Disable,
            // LockHomeDir and RelPaths are fixed at 0, 1 and 1 for every new account.
            SQLHelperSQL.ExecuteSql("insert into UserAccounts (UserName,Password,Access,HomeDir,Groups,MaxDown,MaxUp,QuotaEnable,QuotaMax,Expiration,Disable,LockHomeDir,RelPaths) values (?,?,?,?,?,?,?,?,?,?,0,1,1)",
                new OleDbParameter("@UserName", UserName),
                new OleDbParameter("@Password", ServUPassword(Password)),
                new OleDbParameter("@Access", Access),
                new OleDbParameter("@HomeDir", HomeDir),
                new OleDbParameter("@Groups", Groups),
                new OleDbParameter("@MaxDown", MaxDown),
                new OleDbParameter("@MaxUp", MaxUp),
                new OleDbParameter("@QuotaEnable", QuotaEnable),
                new OleDbParameter("@QuotaMax", (double)QuotaMax),
                new OleDbParameter("@Expiration", Expiration));
        }

        /// <summary>
        /// 该用户是否已有 FTP 帐号
        /// </summary>
        public bool IsExist(string username)
        {
            // Answered by a count query on the user name.
            return SQLHelperSQL.Exists("select count(id) from UserAccounts where UserName=?", new OleDbParameter("@UserName", username));
        }

        /// <summary>
        /// 把 UserName 的 FTP 密码改为 Password
        /// </summary>
        public void modifypass()
        {
            // Uses the UserName and Password properties, so both must be set first. Each call
            // draws a fresh salt, so the stored value changes even when the password itself is the
            // same.
            SQLHelperSQL.ExecuteSql("update UserAccounts set Password=? where UserName=?",
                new OleDbParameter("@Password", ServUPassword(Password)),
                new OleDbParameter("@UserName", UserName));
        }

        /// <summary>
        /// 锁定(1)或解锁(0) FTP 帐号
        /// </summary>
        public void UpdateAccounts(int disable, string username)
        {
            // Any value other than 1 is written as 0, which unlocks the account.
            SQLHelperSQL.ExecuteSql("update UserAccounts set Disable=? where UserName=?",
                new OleDbParameter("@Disable", disable == 1 ? 1 : 0),
                new OleDbParameter("@UserName", username));
        }

        /// <summary>
        /// 删除 FTP 帐号
        /// </summary>
        public void DelAccounts(string username)
        {
            SQLHelperSQL.ExecuteSql("delete from UserAccounts where UserName=?", new OleDbParameter("@UserName", username));
        }

        /// <summary>
        /// 取 FTP 帐号
        /// </summary>
        public DataSet GetUserShow(string username)
        {
            return SQLHelperSQL.Query("select * from UserAccounts where UserName=?", new OleDbParameter("@UserName", username));
        }

        /// <summary>
        /// Serv-U 的密码格式: 两个随机小写字母 + MD5(这两个字母+密码) 的大写十六进制
        /// </summary>
        private static string ServUPassword(string pass)
        {
            if (pass == null || pass == "")
            {
                // A null or empty password is stored as an empty string, with no salt.
                return "";
            }
            Random r = new Random();
            // Each call draws two new letters from 'a' to 'z' as salt. For example, salt "kq" with
            // password "abc" stores "kq" followed by the uppercased MD532 of "kqabc", so checking
            // a password means taking the first two stored characters as the salt.
            string salt = ((char)('a' + r.Next(26))).ToString() + ((char)('a' + r.Next(26))).ToString();
            return salt + Tools.MD532(salt + pass).ToUpper();
        }
    }
}

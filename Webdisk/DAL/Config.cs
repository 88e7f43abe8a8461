/*
 * Keeps the site settings as process-wide static strings copied from the single-row config table.
 * GetConfig fills them, Update writes every editable column from an M_Config and then calls
 * GetConfig, and GetAllLevel caches the userrole table as a DataSet. All fields start as "", so
 * code that runs before the first GetConfig sees empty strings, not null. Other classes read these
 * fields directly; Admin's password hashing, for example, depends on passtype.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// 网站设置: config 表(单行)读入的静态设置，程序启动时由 Global 调用 GetConfig() 载入。
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Instances hold no state; every method reads or writes static fields, so calling
        /// GetConfig on any instance updates the settings for the whole application.
        /// </summary>
        public Config()
        {
        }

        #region 设置项(config 表各列，列名 = 字段名)
        /// <summary>
        /// Each field in this group holds the text of the config column with the same name.
        /// GetConfig reads it, and Update writes it from the matching s_ member of M_Config.
        /// </summary>
        public static string Agreement = "";
        public static string AllowType = "";
        public static string Allowreg = "";
        public static string Downcount = "";
        public static string Downmode = "";
        public static string Editfiletype = "";
        public static string Filetype = "";
        public static string Level = "";
        public static string Mailip = "";
        public static string Mailname = "";
        public static string Mailpassword = "";
        public static string Mailusername = "";
        public static string NoTwoUrl = "";
        public static string NoType = "";
        public static string Picfiletype = "";
        public static string Playfiletype = "";
        public static string RegSH = "";
        public static string Team = "";
        public static string Title = "";
        public static string Uploadmode = "";
        /// <summary>
        /// AllPath's comments describe this value as the site user directory used for users without
        /// a storage group path.
        /// </summary>
        public static string Userpath = "";
        public static string ValidateCode = "";
        public static string ValidateCode1 = "";
        public static string ValidateCode2 = "";
        public static string alipayemail = "";
        public static string alipaykey = "";
        public static string alipaypartner = "";
        public static string allowip = "";
        public static string allowregip = "";
        public static string bankcode = "";
        public static string bankmd5 = "";
        public static string banksubmit = "";
        public static string bottom = "";
        public static string dupip = "";
        public static string dupregtime = "";
        public static string editpictype = "";
        public static string expirymail = "";
        public static string expirymailt = "";
        public static string filter = "";
        public static string ftphost = "";
        public static string jf1 = "";
        public static string jf2 = "";
        public static string jf_reg = "";
        public static string jf_tj = "";
        public static string jf_use = "";
        public static string len1 = "";
        public static string len2 = "";
        public static string len3 = "";
        public static string len4 = "";
        public static string linecount = "";
        public static string logo = "";
        public static string mailcontent = "";
        public static string maildowncount = "";
        public static string maildowntime = "";
        public static string mailval = "";
        public static string markmail = "";
        public static string markmailt = "";
        public static string outteam = "";
        public static string passmail = "";
        public static string passmailt = "";
        /// <summary>
        /// Admin.Login and Admin.ChangePassword pass this value to Tools.MD5. Because Update
        /// reloads it, passwords changed after a save are hashed with the new value at once.
        /// </summary>
        public static string passtype = "";
        public static string pickcount = "";
        public static string pickday = "";
        public static string regcount = "";
        public static string regsuccmail = "";
        public static string regsuccmailt = "";
        public static string sendregsucc = "";
        public static string temppath = "";
        public static string time1 = "";
        public static string time2 = "";
        public static string time3 = "";
        public static string time4 = "";
        public static string usechinese = "";
        public static string usepay = "";
        public static string userlist = "";
        public static string usezip = "";
        #endregion

        #region 广告与其它开关(config 表中后台设置页不编辑的列)
        /// <summary>
        /// GetConfig loads the Adv, noshow and userdel columns, but Update never writes them, so
        /// saving settings leaves these columns unchanged in the table.
        /// </summary>
        public static string Adv1 = "";
        public static string Adv2 = "";
        public static string Adv3 = "";
        public static string Adv4 = "";
        public static string Adv5 = "";
        public static string Adv6 = "";
        public static string noshow1 = "";
        public static string noshow2 = "";
        public static string noshow3 = "";
        public static string noshow4 = "";
        public static string noshow5 = "";
        public static string userdel = "";
        #endregion

        #region 运行时变量
        /// <summary>
        /// 是否存在外部服务器上的存储组(Global 启动时由 Team.IsExistOutTeam() 设置)
        /// </summary>
        public static bool OutTeam = false;
        /// <summary>
        /// 当前调用的分布式服务器 ServiceOut.asmx 地址
        /// </summary>
        public static string urlstr = "";
        /// <summary>
        /// 用户角色表 userrole 的全部记录(GetAllLevel 载入)
        /// </summary>
        public static DataSet userrole;
        #endregion

        /// <summary>
        /// 读取 config 表的设置行到静态字段(空值为 "")
        /// </summary>
        public void GetConfig()
        {
            // Only the first row is used. If the table is empty, the method returns and every
            // field keeps its previous value, which is "" on the first load.
            DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from config"));
            if (row == null)
            {
                return;
            }
            // Columns are read by name, so each name must match the column that Update writes; a
            // column missing from the table would fail here rather than be skipped.
            Agreement = SQLHelperSQL.Str(row, "Agreement");
            AllowType = SQLHelperSQL.Str(row, "AllowType");
            Allowreg = SQLHelperSQL.Str(row, "Allowreg");
            Downcount = SQLHelperSQL.Str(row, "Downcount");
            Downmode = SQLHelperSQL.Str(row, "Downmode");
            Editfiletype = SQLHelperSQL.Str(row, "Editfiletype");
            Filetype = SQLHelperSQL.Str(row, "Filetype");
            Level = SQLHelperSQL.Str(row, "Level");
            Mailip = SQLHelperSQL.Str(row, "Mailip");
            Mailname = SQLHelperSQL.Str(row, "Mailname");
            Mailpassword = SQLHelperSQL.Str(row, "Mailpassword");
            Mailusername = SQLHelperSQL.Str(row, "Mailusername");
            NoTwoUrl = SQLHelperSQL.Str(row, "NoTwoUrl");
            NoType = SQLHelperSQL.Str(row, "NoType");
            Picfiletype = SQLHelperSQL.Str(row, "Picfiletype");
            Playfiletype = SQLHelperSQL.Str(row, "Playfiletype");
            RegSH = SQLHelperSQL.Str(row, "RegSH");
            Team = SQLHelperSQL.Str(row, "Team");
            Title = SQLHelperSQL.Str(row, "Title");
            Uploadmode = SQLHelperSQL.Str(row, "Uploadmode");
            Userpath = SQLHelperSQL.Str(row, "Userpath");
            ValidateCode = SQLHelperSQL.Str(row, "ValidateCode");
            ValidateCode1 = SQLHelperSQL.Str(row, "ValidateCode1");
            ValidateCode2 = SQLHelperSQL.Str(row, "ValidateCode2");
            alipayemail = SQLHelperSQL.Str(row, "alipayemail");
            alipaykey = SQLHelperSQL.Str(row, "alipaykey");
            alipaypartner = SQLHelperSQL.Str(row, "alipaypartner");
            allowip = SQLHelperSQL.Str(row, "allowip");
            allowregip = SQLHelperSQL.Str(row, "allowregip");
            bankcode = SQLHelperSQL.Str(row, "bankcode");
            bankmd5 = SQLHelperSQL.Str(row, "bankmd5");
            banksubmit = SQLHelperSQL.Str(row, "banksubmit");
            bottom = SQLHelperSQL.Str(row, "bottom");
            dupip = SQLHelperSQL.Str(row, "dupip");
            dupregtime = SQLHelperSQL.Str(row, "dupregtime");
            editpictype = SQLHelperSQL.Str(row, "editpictype");
            expirymail = SQLHelperSQL.Str(row, "expirymail");
            expirymailt = SQLHelperSQL.Str(row, "expirymailt");
            filter = SQLHelperSQL.Str(row, "filter");
            ftphost = SQLHelperSQL.Str(row, "ftphost");
            jf1 = SQLHelperSQL.Str(row, "jf1");
            jf2 = SQLHelperSQL.Str(row, "jf2");
            jf_reg = SQLHelperSQL.Str(row, "jf_reg");
            jf_tj = SQLHelperSQL.Str(row, "jf_tj");
            jf_use = SQLHelperSQL.Str(row, "jf_use");
            len1 = SQLHelperSQL.Str(row, "len1");
            len2 = SQLHelperSQL.Str(row, "len2");
            len3 = SQLHelperSQL.Str(row, "len3");
            len4 = SQLHelperSQL.Str(row, "len4");
            linecount = SQLHelperSQL.Str(row, "linecount");
            logo = SQLHelperSQL.Str(row, "logo");
            mailcontent = SQLHelperSQL.Str(row, "mailcontent");
            maildowncount = SQLHelperSQL.Str(row, "maildowncount");
            maildowntime = SQLHelperSQL.Str(row, "maildowntime");
            mailval = SQLHelperSQL.Str(row, "mailval");
            markmail = SQLHelperSQL.Str(row, "markmail");
            markmailt = SQLHelperSQL.Str(row, "markmailt");
            outteam = SQLHelperSQL.Str(row, "outteam");
            passmail = SQLHelperSQL.Str(row, "passmail");
            passmailt = SQLHelperSQL.Str(row, "passmailt");
            // This reload is what lets later Admin password hashing follow the most recently saved
            // passtype.
            passtype = SQLHelperSQL.Str(row, "passtype");
            pickcount = SQLHelperSQL.Str(row, "pickcount");
            pickday = SQLHelperSQL.Str(row, "pickday");
            regcount = SQLHelperSQL.Str(row, "regcount");
            regsuccmail = SQLHelperSQL.Str(row, "regsuccmail");
            regsuccmailt = SQLHelperSQL.Str(row, "regsuccmailt");
            sendregsucc = SQLHelperSQL.Str(row, "sendregsucc");
            temppath = SQLHelperSQL.Str(row, "temppath");
            time1 = SQLHelperSQL.Str(row, "time1");
            time2 = SQLHelperSQL.Str(row, "time2");
            time3 = SQLHelperSQL.Str(row, "time3");
            time4 = SQLHelperSQL.Str(row, "time4");
            usechinese = SQLHelperSQL.Str(row, "usechinese");
            usepay = SQLHelperSQL.Str(row, "usepay");
            userlist = SQLHelperSQL.Str(row, "userlist");
            usezip = SQLHelperSQL.Str(row, "usezip");
            // These columns are never written by Update, so a reload after a save simply re-reads
            // their stored values.
            Adv1 = SQLHelperSQL.Str(row, "Adv1");
            Adv2 = SQLHelperSQL.Str(row, "Adv2");
            Adv3 = SQLHelperSQL.Str(row, "Adv3");
            Adv4 = SQLHelperSQL.Str(row, "Adv4");
            Adv5 = SQLHelperSQL.Str(row, "Adv5");
            Adv6 = SQLHelperSQL.Str(row, "Adv6");
            noshow1 = SQLHelperSQL.Str(row, "noshow1");
            noshow2 = SQLHelperSQL.Str(row, "noshow2");
            noshow3 = SQLHelperSQL.Str(row, "noshow3");
            noshow4 = SQLHelperSQL.Str(row, "noshow4");
            noshow5 = SQLHelperSQL.Str(row, "noshow5");
            // Only the columns listed here are copied, so a column added to the table needs its
            // own line here as well as in Update.
            userdel = SQLHelperSQL.Str(row, "userdel");
        }

        /// <summary>
        /// 读取全部用户角色(表 userrole)到 Config.userrole
        /// </summary>
        public void GetAllLevel()
        {
            // The new DataSet is queried before the swap. If the query throws, userrole keeps the
            // old set, and after a successful query userrole points to the new set before the old
            // one is disposed.
            DataSet ds = SQLHelperSQL.Query("select * from userrole order by id");
            DataSet old = userrole;
            userrole = ds;
            // On the first call no earlier set exists, so nothing is disposed.
            if (old != null)
            {
                old.Dispose();
            }
        }

        /// <summary>
        /// 保存网站设置，然后重新载入静态字段
        /// </summary>
        public void Update(Model.M_Config m)
        {
            // The UPDATE has no WHERE clause, so every row of config gets these values; GetConfig
            // reads only the first. The placeholders bind by position, so the P calls must follow
            // the bracketed column order exactly, and adding a setting means inserting both its
            // "[col]=?" and its P call at the same position. The brackets quote the column names
            // so that names which are reserved words in the database still parse.
            SQLHelperSQL.ExecuteSql("update config set " +
                "[Agreement]=?," +
                "[AllowType]=?," +
                "[Allowreg]=?," +
                "[Downcount]=?," +
                "[Downmode]=?," +
                "[Editfiletype]=?," +
                "[Filetype]=?," +
                "[Level]=?," +
                "[Mailip]=?," +
                "[Mailname]=?," +
                "[Mailpassword]=?," +
                "[Mailusername]=?," +
                "[NoTwoUrl]=?," +
                "[NoType]=?," +
                "[Picfiletype]=?," +
                "[Playfiletype]=?," +
                "[RegSH]=?," +
                "[Team]=?," +
                "[Title]=?," +
                "[Uploadmode]=?," +
                "[Userpath]=?," +
                "[ValidateCode]=?," +
                "[ValidateCode1]=?," +
                "[ValidateCode2]=?," +
                "[alipayemail]=?," +
                "[alipaykey]=?," +
                "[alipaypartner]=?," +
                "[allowip]=?," +
                "[allowregip]=?," +
                "[bankcode]=?," +
                "[bankmd5]=?," +
                "[banksubmit]=?," +
                "[bottom]=?," +
                "[dupip]=?," +
                "[dupregtime]=?," +
                "[editpictype]=?," +
                "[expirymail]=?," +
                "[expirymailt]=?," +
                "[filter]=?," +
                "[ftphost]=?," +
                "[jf1]=?," +
                "[jf2]=?," +
                "[jf_reg]=?," +
                "[jf_tj]=?," +
                "[jf_use]=?," +
                "[len1]=?," +
                "[len2]=?," +
                "[len3]=?," +
                "[len4]=?," +
                "[linecount]=?," +
                "[logo]=?," +
                "[mailcontent]=?," +
                "[maildowncount]=?," +
                "[maildowntime]=?," +
                "[mailval]=?," +
                "[markmail]=?," +
                "[markmailt]=?," +
                "[outteam]=?," +
                "[passmail]=?," +
                "[passmailt]=?," +
                "[passtype]=?," +
                "[pickcount]=?," +
                "[pickday]=?," +
                "[regcount]=?," +
                "[regsuccmail]=?," +
                "[regsuccmailt]=?," +
                "[sendregsucc]=?," +
                "[temppath]=?," +
                "[time1]=?," +
                "[time2]=?," +
                "[time3]=?," +
                "[time4]=?," +
                "[usechinese]=?," +
                "[usepay]=?," +
                "[userlist]=?," +
                "[usezip]=?",
                P("@Agreement", m.s_Agreement),
                P("@AllowType", m.s_AllowType),
                P("@Allowreg", m.s_Allowreg),
                P("@Downcount", m.s_Downcount),
                P("@Downmode", m.s_Downmode),
                P("@Editfiletype", m.s_Editfiletype),
                P("@Filetype", m.s_Filetype),
                P("@Level", m.s_Level),
                P("@Mailip", m.s_Mailip),
                P("@Mailname", m.s_Mailname),
                P("@Mailpassword", m.s_Mailpassword),
                P("@Mailusername", m.s_Mailusername),
                P("@NoTwoUrl", m.s_NoTwoUrl),
                P("@NoType", m.s_NoType),
                P("@Picfiletype", m.s_Picfiletype),
                P("@Playfiletype", m.s_Playfiletype),
                P("@RegSH", m.s_RegSH),
                P("@Team", m.s_Team),
                P("@Title", m.s_Title),
                P("@Uploadmode", m.s_Uploadmode),
                P("@Userpath", m.s_Userpath),
                P("@ValidateCode", m.s_ValidateCode),
                P("@ValidateCode1", m.s_ValidateCode1),
                P("@ValidateCode2", m.s_ValidateCode2),
                P("@alipayemail", m.s_alipayemail),
                P("@alipaykey", m.s_alipaykey),
                P("@alipaypartner", m.s_alipaypartner),
                P("@allowip", m.s_allowip),
                P("@allowregip", m.s_allowregip),
                P("@bankcode", m.s_bankcode),
                P("@bankmd5", m.s_bankmd5),
                P("@banksubmit", m.s_banksubmit),
                P("@bottom", m.s_bottom),
                P("@dupip", m.s_dupip),
                P("@dupregtime", m.s_dupregtime),
                P("@editpictype", m.s_editpictype),
                P("@expirymail", m.s_expirymail),
                P("@expirymailt", m.s_expirymailt),
                P("@filter", m.s_filter),
                P("@ftphost", m.s_ftphost),
                P("@jf1", m.s_jf1),
                P("@jf2", m.s_jf2),
                P("@jf_reg", m.s_jf_reg),
                P("@jf_tj", m.s_jf_tj),
                P("@jf_use", m.s_jf_use),
                P("@len1", m.s_len1),
                P("@len2", m.s_len2),
                P("@len3", m.s_len3),
                P("@len4", m.s_len4),
                P("@linecount", m.s_linecount),
                P("@logo", m.s_logo),
                P("@mailcontent", m.s_mailcontent),
                P("@maildowncount", m.s_maildowncount),
                P("@maildowntime", m.s_maildowntime),
                P("@mailval", m.s_mailval),
                P("@markmail", m.s_markmail),
                P("@markmailt", m.s_markmailt),
                P("@outteam", m.s_outteam),
                P("@passmail", m.s_passmail),
                P("@passmailt", m.s_passmailt),
                P("@passtype", m.s_passtype),
                P("@pickcount", m.s_pickcount),
                P("@pickday", m.s_pickday),
                P("@regcount", m.s_regcount),
                P("@regsuccmail", m.s_regsuccmail),
                P("@regsuccmailt", m.s_regsuccmailt),
                P("@sendregsucc", m.s_sendregsucc),
                P("@temppath", m.s_temppath),
                P("@time1", m.s_time1),
                P("@time2", m.s_time2),
                P("@time3", m.s_time3),
                P("@time4", m.s_time4),
                P("@usechinese", m.s_usechinese),
                P("@usepay", m.s_usepay),
                P("@userlist", m.s_userlist),
                P("@usezip", m.s_usezip));
            // The reload puts the saved values into the static fields at once, so the rest of the
            // application sees the new settings without a restart.
            GetConfig();
        }

        /// <summary>
        /// Unlike AllPath.P, the name is used as given (callers include the "@"), and null becomes
        /// "" rather than DBNull, so a cleared setting is stored as an empty string and not as
        /// NULL.
        /// </summary>
        internal static OleDbParameter P(string name, string value)
        {
            return new OleDbParameter(name, value == null ? "" : value);
        }
    }
}

/*
 * Wraps access to the site's Access database. Every query method builds an ACE OLE DB connection
 * string from the conn app setting and hands the SQL text, plus any positional parameters, to
 * OleDbHelper. Alongside these are small builders that return Access-dialect SQL fragments (date
 * literals, InStr tests, DateAdd filters, TOP, bracketed names) for callers to splice into their
 * statements. GetMaxID and Exists read one scalar through GetSingle and turn it into an id or a
 * yes/no answer.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Data.OleDb;
using Microsoft.ApplicationBlocks.Data;
using System.Web.SessionState;


namespace Webdisk.DBUtility
{
    public class SQLHelperSQL
    {
        /// <summary>
        /// Holds the database file path relative to the site root, read once when the class is
        /// first used; each call maps it to a physical path.
        /// </summary>
        protected static string connectionString = ConfigurationManager.AppSettings["conn"];       

        public static string GetStringDate()
        {
            // The day interval for DateAdd, used by otime.
            return "'d'";
        }

        public static string GetStringDateCov(string str)
        {
            return "format(" + str + ",'yyyy-mm-dd')";
        }

        public static string GetStringSum(string str)
        {
            return "SUM(" + str + ")";
        }

        /// <summary>
        /// Wraps a value in # signs, which is Access's date literal form. ConvertSQL2 adds 23:59:59
        /// so that an upper bound on a day takes in the whole day, e.g. "X" becomes #X 23:59:59#.
        /// </summary>
        public static string ConvertSQL1(string str)
        {
            return "#" + str + "#";
        }

        public static string ConvertSQL2(string str)
        {
            return "#" + str + " 23:59:59#";
        }

        public static string GetStringSub(string str, string str1)
        {
            // Returns the tail of the postion column from character str1 onward; the length
            // len(postion)+1 reaches past the end, so nothing is cut off.
            return "mid(postion," + str1 + ",len(postion)+1)";
        }

        public static string GetStringIndex(string str, string str1)
        {
            // True in SQL when the text str occurs anywhere in str1; str is placed inside single
            // quotes exactly as given.
            return "InStr(" + str1 + ",'" + str + "')>0";
        }

        public static string GetStringIndex2(string str, string str1)
        {
            // Matches a whole item of a comma-separated list. With str1 holding 3,12,7 and str
            // "12", it searches ",3,12,7," for ",12,", so "1" would not match.
            return "InStr(','+" + str1 + "+',', ','+rtrim(" + str + ")+',')>0";
        }

        public static string GetStringFormat(string str)
        {
            return "format(" + str + ",'yyyy-mm-dd')";
        }

        public static string oshare()
        {
            return "";
        }

        public static string oshow(string str)
        {
            return str;
        }

        public static string order(string str)
        {
            // Square brackets let a reserved word or a name with spaces be used as an Access
            // column name.
            return "[" + str + "]";
        }

        public static string GetConcatOperator()
        {
            // Access joins strings with +.
            return "+";
        }

        public static string odate(string str)
        {
            return "'" + str + "'";
        }

        public static string opath(string str)
        {
            return str;
        }

        public static string GetStringField(string str)
        {
            return str;
        }

        public static string onull(string str)
        {
            return str;
        }

        public static string otime(string str, string day, string type)
        {
            // Adds an AND condition comparing str shifted by day days against today's date. For
            // example, day "7" with type "<" keeps rows where str plus seven days is before today.
            // Today's date is written with the server culture's ToString format.
            return " and DateAdd(" + GetStringDate() + "," + day + "," + str + ")" + type + "'" + DateTime.Today.ToString() + "'";
        }

        public static string GetTopClause(string str)
        {
            // Returns " top n", meant to go straight after SELECT.
            return " top " + str;
        }

        public static string otop1(string str)
        {
            return "";
        }

        public static string otop2(string str, string top, string filed)
        {
            return "";
        }

        /// <summary>
        /// 获取当前空间最大ID
        /// </summary>
        /// <param name="FieldName">字段名</param>
        /// <param name="TableName">数据表名</param>
        public static int GetMaxID(string FieldName, string TableName)
        {

            // max+1 is computed in SQL, so a highest value of 41 gives 42. An empty table gives
            // NULL and hence 1.
            object obj = GetSingle("select max(" + FieldName + ")+1 from " + TableName + "");
            if (obj == null || obj == DBNull.Value)
            {
                return 1;
            }
            else
            {
                return int.Parse(obj.ToString());
            }
        }

        /// <summary>
        /// 判断某字段是否存在
        /// </summary>
        /// <param name="strSql">SQL语句</param>        
        public static bool Exists(string strSql)
        {
            object obj = GetSingle(strSql);
            int cmdresult;
            // A null or DBNull scalar counts as 0. Any other value must parse as an int or
            // int.Parse throws, and any non-zero number means true.
            if ((Object.Equals(obj, null)) || (Object.Equals(obj, System.DBNull.Value)))
            {
                cmdresult = 0;
            }
            else
            {
                cmdresult = int.Parse(obj.ToString());
            }
            if (cmdresult == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        /// <param name="OleDbString">SQL语句</param>
        /// <returns></returns>
        public static int ExecuteSql(string OleDbString)
        {
            // Each call builds a fresh connection string; HostingEnvironment.MapPath also works
            // when no request is in progress.
            return OleDbHelper.ExecuteNonQuery("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.Web.Hosting.HostingEnvironment.MapPath("~/" + connectionString),
                CommandType.Text, OleDbString);
        }

        /// <summary>
        /// 执行查询语句，返回Object
        /// </summary>
        /// <param name="OleDbString">SQL语句</param>
        /// <returns></returns>
        public static Object GetSingle(string OleDbString)
        {
            return OleDbHelper.ExecuteScalar("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.Web.Hosting.HostingEnvironment.MapPath("~/" + connectionString),
                CommandType.Text, OleDbString);
        }


        /// <summary>
        /// 执行查询语句，返回OleDbDataReader
        /// </summary>
        /// <param name="strOleDb">查询语句</param>
        /// <returns></returns>
        public static OleDbDataReader ExecuteReader(string strOleDb)
        {
            // The reader is IDisposable and is handed to the caller to close.
            return OleDbHelper.ExecuteReader("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.Web.Hosting.HostingEnvironment.MapPath("~/" + connectionString), CommandType.Text, strOleDb);
        }

        public static DataSet Query(string OleDbString)
        {
            return OleDbHelper.ExecuteDataset("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.Web.Hosting.HostingEnvironment.MapPath("~/" + connectionString),
                CommandType.Text, OleDbString);
        }

        /// <summary>
        /// 行中某列的文本，没有该列或值为空时返回 ""
        /// </summary>
        public static string Str(DataRow row, string column)
        {
            // Checks the row, then the column's presence, then DBNull, in that order, so a missing
            // column never throws.
            if (row == null || !row.Table.Columns.Contains(column) || row.IsNull(column))
            {
                return "";
            }
            return row[column].ToString();
        }

        /// <summary>
        /// 查询结果的第一行，没有时返回 null
        /// </summary>
        public static DataRow FirstRow(DataSet ds)
        {
            // Only the first table is looked at.
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            return ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// 带参数查询单个值的文本，没有或为空时返回 ""
        /// </summary>
        public static string GetString(string sql, params OleDbParameter[] parms)
        {
            // Goes through the parameterised GetSingle below.
            object obj = GetSingle(sql, parms);
            if (obj == null || obj == DBNull.Value)
            {
                return "";
            }
            return obj.ToString();
        }

        public static string ostr(string str)
        {
            return str;
        }

        /// <summary>
        /// 带参数执行SQL语句（参数按 ? 的顺序），返回影响的记录数
        /// </summary>
        public static int ExecuteSql(string OleDbString, params OleDbParameter[] parms)
        {
            return OleDbHelper.ExecuteNonQuery("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.Web.Hosting.HostingEnvironment.MapPath("~/" + connectionString),
                CommandType.Text, OleDbString, parms);
        }

        /// <summary>
        /// Same as GetSingle above, with the parameters bound by position to the ? marks.
        /// </summary>
        public static Object GetSingle(string OleDbString, params OleDbParameter[] parms)
        {
            return OleDbHelper.ExecuteScalar("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.Web.Hosting.HostingEnvironment.MapPath("~/" + connectionString),
                CommandType.Text, OleDbString, parms);
        }

        public static DataSet Query(string OleDbString, params OleDbParameter[] parms)
        {
            return OleDbHelper.ExecuteDataset("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.Web.Hosting.HostingEnvironment.MapPath("~/" + connectionString),
                CommandType.Text, OleDbString, parms);
        }

        public static bool Exists(string strSql, params OleDbParameter[] parms)
        {
            object obj = GetSingle(strSql, parms);
            // Unlike the unparameterised Exists, the scalar is not parsed: any value whose text is
            // not exactly 0 counts as true, "00" included.
            return !(obj == null || obj == DBNull.Value || obj.ToString() == "0");
        }

    }
}

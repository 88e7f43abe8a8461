/*
 * Reads and writes the two-level category table kind, where root is 0 for a top-level category or
 * else the parent's id. String ids are trimmed and parsed first. A value that is not an integer
 * short-circuits to a fixed result (0, "-1", null or the unfiltered list) instead of filtering by
 * it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// 共享业务分类(表 kind: id, kind, korder, root)。root=0 为一级分类，否则为所属一级分类的 id。
    /// </summary>
    public class Kind
    {
        public Kind()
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
        /// 全部一级分类
        /// </summary>
        public DataSet Kind1All()
        {
            return SQLHelperSQL.Query("select * from kind where root=0 order by korder,id");
        }

        /// <summary>
        /// 一级分类 kind1 下的二级分类；kind1 不是分类 id 时(空或"全部")返回全部二级分类。
        /// rootkind1 = 分类名, rootkind2 = 所属一级分类名, rootkind3 = 分类 id
        /// </summary>
        public DataSet Kind2All(string kind1)
        {
            // The left join keeps second-level rows whose parent row is missing, with rootkind2
            // null.
            string sql = "select a.id,a.kind,a.korder,a.root,a.kind as rootkind1,b.kind as rootkind2,a.id as rootkind3 " +
                "from kind a left join kind b on a.root=b.id where a.root<>0";
            int root;
            // kind1 " 3 " filters to the children of 3; "" or any non-number lists all
            // second-level rows grouped by parent.
            if (kind1 != null && int.TryParse(kind1.Trim(), out root))
            {
                return SQLHelperSQL.Query(sql + " and a.root=? order by a.korder,a.id", new OleDbParameter("@root", root));
            }
            return SQLHelperSQL.Query(sql + " order by a.root,a.korder,a.id");
        }

        /// <summary>
        /// 分类 Kind 所属的一级分类 id；Kind 本身是一级分类或不存在时为 0
        /// </summary>
        public int GetKind1ID(string Kind)
        {
            int id;
            if (Kind == null || !int.TryParse(Kind.Trim(), out id))
            {
                return 0;
            }
            object obj = SQLHelperSQL.GetSingle("select root from kind where id=?", new OleDbParameter("@id", id));
            int root;
            if (obj == null || obj == DBNull.Value || !int.TryParse(obj.ToString(), out root))
            {
                return 0;
            }
            // A top-level category has root 0, so its result looks the same as "not found".
            return root;
        }

        /// <summary>
        /// 一级分类 kind1 及其全部二级分类的 id，逗号分隔(用于 kind in (...))
        /// </summary>
        public string GetKind2ID(string kind1)
        {
            int id;
            if (kind1 == null || !int.TryParse(kind1.Trim(), out id))
            {
                // Non-numeric input gives "-1", so an "in (...)" list still has one value.
                return "-1";
            }
            string ids = id.ToString();
            DataSet ds = SQLHelperSQL.Query("select id from kind where root=? order by korder,id", new OleDbParameter("@root", id));
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // kind1 "3" with children 7 and 9 gives "3,7,9", and with no children just "3".
                // Whether 3 itself exists is not checked.
                ids += "," + Convert.ToInt64(ds.Tables[0].Rows[i]["id"]).ToString();
            }
            ds.Dispose();
            return ids;
        }

        /// <summary>
        /// 一个分类的记录；不存在时为 null
        /// </summary>
        public DataRow GetKindShow(string id)
        {
            int kid;
            if (id == null || !int.TryParse(id.Trim(), out kid))
            {
                return null;
            }
            return SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from kind where id=?", new OleDbParameter("@id", kid)));
        }
    }
}

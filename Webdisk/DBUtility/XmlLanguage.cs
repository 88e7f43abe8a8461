/*
 * Looks up interface text in ~/language/language.xml, which is loaded into a static DataSet on
 * first use and kept for the application's life.
 */
using System;
using System.Data;
using System.Web;
using System.Data.OleDb;
using Microsoft.ApplicationBlocks.Data;
using System.Web.SessionState;


namespace Webdisk.DBUtility
{
    public class XmlLanguage
    {
        public XmlLanguage()
        {
        }

        public static DataSet lang1;
        public static string GetStr(string path)
        {
            if (lang1 == null)
            {
                DataSet ds = new DataSet();
                ds.ReadXml(HttpContext.Current.Server.MapPath("~/language/language.xml"));
                lang1 = ds;
            }
            // The key splits at the first slash: DAL/Total reads column Total of row 0 in table
            // DAL.
            return lang1.Tables[path.Substring(0, path.IndexOf("/"))].Rows[0][path.Substring(path.IndexOf("/") + 1, path.Length - (path.IndexOf("/") + 1))].ToString();

        }
    }
}

/*
 * Validates prepaid cards in the card table. checkcard requires a matching code and password on a
 * card whose username is NULL or empty, while GetInfo returns the card's money value as text
 * whether or not the card has been used.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
    /// <summary>
    /// 充值卡(表 card: cardcode, cardpass, money, username, datetime)。
    /// 未使用的卡 username 为空；充值后页面写入使用者与时间。
    /// </summary>
    public class Card
    {
        public Card()
        {
        }

        /// <summary>
        /// 卡号与卡密正确且卡未被使用
        /// </summary>
        public bool checkcard(string cardcode, string cardpass)
        {
            // Exists runs the count query; both values are sent as "" when null.
            return SQLHelperSQL.Exists("select count(*) from card where cardcode=? and cardpass=? and ([username] is null or [username]='')",
                new OleDbParameter("@cardcode", cardcode == null ? "" : cardcode),
                new OleDbParameter("@cardpass", cardpass == null ? "" : cardpass));
        }

        /// <summary>
        /// 卡的面值(金额)；卡不存在时为 "0"
        /// </summary>
        public string GetInfo(string cardcode, string cardpass)
        {
            object obj = SQLHelperSQL.GetSingle("select [money] from card where cardcode=? and cardpass=?",
                new OleDbParameter("@cardcode", cardcode == null ? "" : cardcode),
                new OleDbParameter("@cardpass", cardpass == null ? "" : cardpass));
            // An unknown card, or a NULL or empty money value, gives "0" rather than null.
            if (obj == null || obj == DBNull.Value || obj.ToString() == "")
            {
                return "0";
            }
            return obj.ToString();
        }
    }
}

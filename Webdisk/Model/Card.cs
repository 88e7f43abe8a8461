/*
 * Holds one card record as five plain strings, each exposed through a get/set property that stores
 * and returns the value unchanged, with no checks or conversion.
 */
#region Using


#endregion

namespace Webdisk.Model
{
    /// <summary>
    /// 卡密表 。
    /// </summary>
    public class Card
    {
        /// <summary>
        /// Backing fields stay null until their property is set.
        /// </summary>
        private string m_cardcode;
        private string m_cardpass;
        /// <summary>
        /// The amount is kept as text, so callers must parse it before doing arithmetic.
        /// </summary>
        private string m_money;
        private string m_username;
        /// <summary>
        /// Time is also text, and no format is enforced.
        /// </summary>
        private string m_datetime;

        #region 构造函数

        /// <summary>
        /// Leaves every field null, so each value must be assigned through its property.
        /// </summary>
        public Card()
        {
        }
        
        #endregion

        #region 公共属性

        /// <summary>
        /// (卡号)
        /// </summary>
        public string cardcode
        {
            get{return m_cardcode;}
            set{m_cardcode=value;}
        }
        /// <summary>
        /// (卡密)
        /// </summary>
        public string cardpass
        {
            get{return m_cardpass;}
            set{m_cardpass=value;}
        }
        /// <summary>
        /// (金额)
        /// </summary>
        public string money
        {
            get{return m_money;}
            set{m_money=value;}
        }
        public string username
        {
            get{return m_username;}
            set{m_username=value;}
        }
        /// <summary>
        /// (时间)
        /// </summary>
        public string datetime
        {
            get{return m_datetime;}
            set{m_datetime=value;}
        }
    #endregion
   }//End Class
}//End Namespace

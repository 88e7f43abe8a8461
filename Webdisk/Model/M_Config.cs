/*
 * Site-wide settings entity in which every setting is a string held in a private field and
 * returned unchanged by a trivial property. Nothing here parses, validates or defaults a value.
 * Settings whose names look like counts, times, lengths or lists still arrive as plain text, and
 * the caller must parse or compare them.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// M_Config:网站设置实体类
    /// </summary>
    public class M_Config
    {
        /// <summary>
        /// The empty constructor leaves every setting null, so a new object reports null, not empty
        /// text, for anything not yet assigned.
        /// </summary>
        public M_Config()
        {}

        /// <summary>
        /// Names mix casings, such as s_Allowreg beside s_allowregip and s_Level beside
        /// s_linecount; C# is case-sensitive, so each must be written exactly as declared.
        /// </summary>
        private string m_s_Agreement;
        public string s_Agreement
        {
            set { m_s_Agreement = value; }
            get { return m_s_Agreement; }
        }
        private string m_s_AllowType;
        public string s_AllowType
        {
            set { m_s_AllowType = value; }
            get { return m_s_AllowType; }
        }
        private string m_s_Allowreg;
        public string s_Allowreg
        {
            set { m_s_Allowreg = value; }
            get { return m_s_Allowreg; }
        }
        private string m_s_Downcount;
        public string s_Downcount
        {
            set { m_s_Downcount = value; }
            get { return m_s_Downcount; }
        }
        private string m_s_Downmode;
        public string s_Downmode
        {
            set { m_s_Downmode = value; }
            get { return m_s_Downmode; }
        }
        private string m_s_Editfiletype;
        public string s_Editfiletype
        {
            set { m_s_Editfiletype = value; }
            get { return m_s_Editfiletype; }
        }
        private string m_s_Filetype;
        public string s_Filetype
        {
            set { m_s_Filetype = value; }
            get { return m_s_Filetype; }
        }
        private string m_s_Level;
        public string s_Level
        {
            set { m_s_Level = value; }
            get { return m_s_Level; }
        }
        /// <summary>
        /// s_Mailip, s_Mailname, s_Mailpassword and s_Mailusername are four independent strings;
        /// the class does not require them to be set together.
        /// </summary>
        private string m_s_Mailip;
        public string s_Mailip
        {
            set { m_s_Mailip = value; }
            get { return m_s_Mailip; }
        }
        private string m_s_Mailname;
        public string s_Mailname
        {
            set { m_s_Mailname = value; }
            get { return m_s_Mailname; }
        }
        /// <summary>
        /// s_Mailpassword is held as plain text exactly as assigned, and the getter hands back the
        /// same string.
        /// </summary>
        private string m_s_Mailpassword;
        public string s_Mailpassword
        {
            set { m_s_Mailpassword = value; }
            get { return m_s_Mailpassword; }
        }
        private string m_s_Mailusername;
        public string s_Mailusername
        {
            set { m_s_Mailusername = value; }
            get { return m_s_Mailusername; }
        }
        private string m_s_NoTwoUrl;
        public string s_NoTwoUrl
        {
            set { m_s_NoTwoUrl = value; }
            get { return m_s_NoTwoUrl; }
        }
        private string m_s_NoType;
        public string s_NoType
        {
            set { m_s_NoType = value; }
            get { return m_s_NoType; }
        }
        private string m_s_Picfiletype;
        public string s_Picfiletype
        {
            set { m_s_Picfiletype = value; }
            get { return m_s_Picfiletype; }
        }
        private string m_s_Playfiletype;
        public string s_Playfiletype
        {
            set { m_s_Playfiletype = value; }
            get { return m_s_Playfiletype; }
        }
        private string m_s_RegSH;
        public string s_RegSH
        {
            set { m_s_RegSH = value; }
            get { return m_s_RegSH; }
        }
        private string m_s_Team;
        public string s_Team
        {
            set { m_s_Team = value; }
            get { return m_s_Team; }
        }
        private string m_s_Title;
        public string s_Title
        {
            set { m_s_Title = value; }
            get { return m_s_Title; }
        }
        private string m_s_Uploadmode;
        public string s_Uploadmode
        {
            set { m_s_Uploadmode = value; }
            get { return m_s_Uploadmode; }
        }
        private string m_s_Userpath;
        public string s_Userpath
        {
            set { m_s_Userpath = value; }
            get { return m_s_Userpath; }
        }
        /// <summary>
        /// s_ValidateCode, s_ValidateCode1 and s_ValidateCode2 are distinct fields, and nothing
        /// here links their values.
        /// </summary>
        private string m_s_ValidateCode;
        public string s_ValidateCode
        {
            set { m_s_ValidateCode = value; }
            get { return m_s_ValidateCode; }
        }
        private string m_s_ValidateCode1;
        public string s_ValidateCode1
        {
            set { m_s_ValidateCode1 = value; }
            get { return m_s_ValidateCode1; }
        }
        private string m_s_ValidateCode2;
        public string s_ValidateCode2
        {
            set { m_s_ValidateCode2 = value; }
            get { return m_s_ValidateCode2; }
        }
        /// <summary>
        /// s_alipayemail, s_alipaykey and s_alipaypartner are separate strings; nothing here checks
        /// that all three are present before use.
        /// </summary>
        private string m_s_alipayemail;
        public string s_alipayemail
        {
            set { m_s_alipayemail = value; }
            get { return m_s_alipayemail; }
        }
        private string m_s_alipaykey;
        public string s_alipaykey
        {
            set { m_s_alipaykey = value; }
            get { return m_s_alipaykey; }
        }
        private string m_s_alipaypartner;
        public string s_alipaypartner
        {
            set { m_s_alipaypartner = value; }
            get { return m_s_alipaypartner; }
        }
        /// <summary>
        /// s_allowip and s_allowregip are plain text; any list format inside them is read by the
        /// caller, not by this class.
        /// </summary>
        private string m_s_allowip;
        public string s_allowip
        {
            set { m_s_allowip = value; }
            get { return m_s_allowip; }
        }
        private string m_s_allowregip;
        public string s_allowregip
        {
            set { m_s_allowregip = value; }
            get { return m_s_allowregip; }
        }
        /// <summary>
        /// s_bankcode, s_bankmd5 and s_banksubmit are likewise independent and unchecked.
        /// </summary>
        private string m_s_bankcode;
        public string s_bankcode
        {
            set { m_s_bankcode = value; }
            get { return m_s_bankcode; }
        }
        private string m_s_bankmd5;
        public string s_bankmd5
        {
            set { m_s_bankmd5 = value; }
            get { return m_s_bankmd5; }
        }
        private string m_s_banksubmit;
        public string s_banksubmit
        {
            set { m_s_banksubmit = value; }
            get { return m_s_banksubmit; }
        }
        private string m_s_bottom;
        public string s_bottom
        {
            set { m_s_bottom = value; }
            get { return m_s_bottom; }
        }
        private string m_s_dupip;
        public string s_dupip
        {
            set { m_s_dupip = value; }
            get { return m_s_dupip; }
        }
        private string m_s_dupregtime;
        public string s_dupregtime
        {
            set { m_s_dupregtime = value; }
            get { return m_s_dupregtime; }
        }
        private string m_s_editpictype;
        public string s_editpictype
        {
            set { m_s_editpictype = value; }
            get { return m_s_editpictype; }
        }
        /// <summary>
        /// Several settings come in pairs whose second name ends in t: s_expirymail and
        /// s_expirymailt, s_markmail and s_markmailt, s_passmail and s_passmailt, s_regsuccmail and
        /// s_regsuccmailt. Each member of a pair is its own field and can be set without the other.
        /// </summary>
        private string m_s_expirymail;
        public string s_expirymail
        {
            set { m_s_expirymail = value; }
            get { return m_s_expirymail; }
        }
        private string m_s_expirymailt;
        public string s_expirymailt
        {
            set { m_s_expirymailt = value; }
            get { return m_s_expirymailt; }
        }
        private string m_s_filter;
        public string s_filter
        {
            set { m_s_filter = value; }
            get { return m_s_filter; }
        }
        private string m_s_ftphost;
        public string s_ftphost
        {
            set { m_s_ftphost = value; }
            get { return m_s_ftphost; }
        }
        /// <summary>
        /// s_jf1, s_jf2 and the s_jf_ settings below are strings, so any arithmetic on them needs a
        /// parse, which fails on null or non-numeric text.
        /// </summary>
        private string m_s_jf1;
        public string s_jf1
        {
            set { m_s_jf1 = value; }
            get { return m_s_jf1; }
        }
        private string m_s_jf2;
        public string s_jf2
        {
            set { m_s_jf2 = value; }
            get { return m_s_jf2; }
        }
        private string m_s_jf_reg;
        public string s_jf_reg
        {
            set { m_s_jf_reg = value; }
            get { return m_s_jf_reg; }
        }
        private string m_s_jf_tj;
        public string s_jf_tj
        {
            set { m_s_jf_tj = value; }
            get { return m_s_jf_tj; }
        }
        private string m_s_jf_use;
        public string s_jf_use
        {
            set { m_s_jf_use = value; }
            get { return m_s_jf_use; }
        }
        /// <summary>
        /// s_len1 to s_len4 and, further down, s_time1 to s_time4 are numbered siblings with no
        /// array behind them; code that walks them must name each property.
        /// </summary>
        private string m_s_len1;
        public string s_len1
        {
            set { m_s_len1 = value; }
            get { return m_s_len1; }
        }
        private string m_s_len2;
        public string s_len2
        {
            set { m_s_len2 = value; }
            get { return m_s_len2; }
        }
        private string m_s_len3;
        public string s_len3
        {
            set { m_s_len3 = value; }
            get { return m_s_len3; }
        }
        private string m_s_len4;
        public string s_len4
        {
            set { m_s_len4 = value; }
            get { return m_s_len4; }
        }
        /// <summary>
        /// s_linecount is a string like the rest, so turning it into a number takes a parse, which
        /// throws on null or non-digit text.
        /// </summary>
        private string m_s_linecount;
        public string s_linecount
        {
            set { m_s_linecount = value; }
            get { return m_s_linecount; }
        }
        private string m_s_logo;
        public string s_logo
        {
            set { m_s_logo = value; }
            get { return m_s_logo; }
        }
        private string m_s_mailcontent;
        public string s_mailcontent
        {
            set { m_s_mailcontent = value; }
            get { return m_s_mailcontent; }
        }
        private string m_s_maildowncount;
        public string s_maildowncount
        {
            set { m_s_maildowncount = value; }
            get { return m_s_maildowncount; }
        }
        private string m_s_maildowntime;
        public string s_maildowntime
        {
            set { m_s_maildowntime = value; }
            get { return m_s_maildowntime; }
        }
        private string m_s_mailval;
        public string s_mailval
        {
            set { m_s_mailval = value; }
            get { return m_s_mailval; }
        }
        private string m_s_markmail;
        public string s_markmail
        {
            set { m_s_markmail = value; }
            get { return m_s_markmail; }
        }
        private string m_s_markmailt;
        public string s_markmailt
        {
            set { m_s_markmailt = value; }
            get { return m_s_markmailt; }
        }
        private string m_s_outteam;
        public string s_outteam
        {
            set { m_s_outteam = value; }
            get { return m_s_outteam; }
        }
        private string m_s_passmail;
        public string s_passmail
        {
            set { m_s_passmail = value; }
            get { return m_s_passmail; }
        }
        private string m_s_passmailt;
        public string s_passmailt
        {
            set { m_s_passmailt = value; }
            get { return m_s_passmailt; }
        }
        private string m_s_passtype;
        public string s_passtype
        {
            set { m_s_passtype = value; }
            get { return m_s_passtype; }
        }
        private string m_s_pickcount;
        public string s_pickcount
        {
            set { m_s_pickcount = value; }
            get { return m_s_pickcount; }
        }
        private string m_s_pickday;
        public string s_pickday
        {
            set { m_s_pickday = value; }
            get { return m_s_pickday; }
        }
        private string m_s_regcount;
        public string s_regcount
        {
            set { m_s_regcount = value; }
            get { return m_s_regcount; }
        }
        private string m_s_regsuccmail;
        public string s_regsuccmail
        {
            set { m_s_regsuccmail = value; }
            get { return m_s_regsuccmail; }
        }
        private string m_s_regsuccmailt;
        public string s_regsuccmailt
        {
            set { m_s_regsuccmailt = value; }
            get { return m_s_regsuccmailt; }
        }
        private string m_s_sendregsucc;
        public string s_sendregsucc
        {
            set { m_s_sendregsucc = value; }
            get { return m_s_sendregsucc; }
        }
        /// <summary>
        /// s_temppath and s_Userpath are stored exactly as given; no separator is appended and no
        /// existence check is made.
        /// </summary>
        private string m_s_temppath;
        public string s_temppath
        {
            set { m_s_temppath = value; }
            get { return m_s_temppath; }
        }
        private string m_s_time1;
        public string s_time1
        {
            set { m_s_time1 = value; }
            get { return m_s_time1; }
        }
        private string m_s_time2;
        public string s_time2
        {
            set { m_s_time2 = value; }
            get { return m_s_time2; }
        }
        private string m_s_time3;
        public string s_time3
        {
            set { m_s_time3 = value; }
            get { return m_s_time3; }
        }
        private string m_s_time4;
        public string s_time4
        {
            set { m_s_time4 = value; }
            get { return m_s_time4; }
        }
        /// <summary>
        /// s_usechinese, s_usepay and s_usezip are strings rather than bools, so any test on them
        /// is a text comparison, and an unset null matches no non-null literal.
        /// </summary>
        private string m_s_usechinese;
        public string s_usechinese
        {
            set { m_s_usechinese = value; }
            get { return m_s_usechinese; }
        }
        private string m_s_usepay;
        public string s_usepay
        {
            set { m_s_usepay = value; }
            get { return m_s_usepay; }
        }
        private string m_s_userlist;
        public string s_userlist
        {
            set { m_s_userlist = value; }
            get { return m_s_userlist; }
        }
        private string m_s_usezip;
        public string s_usezip
        {
            set { m_s_usezip = value; }
            get { return m_s_usezip; }
        }
    }
}

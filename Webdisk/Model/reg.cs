/*
 * Entity for one row of the user table. It holds credentials, a question and answer, contact and
 * profile text, group, level, lock and mark values, space size and total, points and money, and
 * personal-space options. Enddate is a DateTime and Spacetotal is an int. Every other value is a
 * string, stored and returned unchanged through a trivial property with no validation.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// reg:用户表实体类
    /// </summary>
    public class reg
    {
        /// <summary>
        /// The empty constructor leaves strings null, Spacetotal at 0 and Enddate at
        /// DateTime.MinValue, so a caller that never sets Enddate reads year 1 rather than null.
        /// </summary>
        public reg()
        {}

        private string m_Name;
        public string Name
        {
            set { m_Name = value; }
            get { return m_Name; }
        }
        /// <summary>
        /// Password, Question and Answer are held exactly as assigned; no hashing, trimming or
        /// checking happens here.
        /// </summary>
        private string m_Password;
        public string Password
        {
            set { m_Password = value; }
            get { return m_Password; }
        }
        private string m_Question;
        public string Question
        {
            set { m_Question = value; }
            get { return m_Question; }
        }
        private string m_Answer;
        public string Answer
        {
            set { m_Answer = value; }
            get { return m_Answer; }
        }
        private string m_Mail;
        public string Mail
        {
            set { m_Mail = value; }
            get { return m_Mail; }
        }
        private string m_Realname;
        public string Realname
        {
            set { m_Realname = value; }
            get { return m_Realname; }
        }
        private string m_Sex;
        public string Sex
        {
            set { m_Sex = value; }
            get { return m_Sex; }
        }
        private string m_Address;
        public string Address
        {
            set { m_Address = value; }
            get { return m_Address; }
        }
        private string m_Phone;
        public string Phone
        {
            set { m_Phone = value; }
            get { return m_Phone; }
        }
        private string m_QQ;
        public string QQ
        {
            set { m_QQ = value; }
            get { return m_QQ; }
        }
        private string m_Msn;
        public string Msn
        {
            set { m_Msn = value; }
            get { return m_Msn; }
        }
        private string m_Url;
        public string Url
        {
            set { m_Url = value; }
            get { return m_Url; }
        }
        private string m_Company;
        public string Company
        {
            set { m_Company = value; }
            get { return m_Company; }
        }
        private string m_BM;
        public string BM
        {
            set { m_BM = value; }
            get { return m_BM; }
        }
        private string m_Recommend;
        public string Recommend
        {
            set { m_Recommend = value; }
            get { return m_Recommend; }
        }
        private string m_Level;
        public string Level
        {
            set { m_Level = value; }
            get { return m_Level; }
        }
        private string m_Team;
        public string Team
        {
            set { m_Team = value; }
            get { return m_Team; }
        }
        /// <summary>
        /// Lock is a string, so callers test it by text comparison, and null means it was never
        /// set.
        /// </summary>
        private string m_Lock;
        public string Lock
        {
            set { m_Lock = value; }
            get { return m_Lock; }
        }
        private string m_Mark;
        public string Mark
        {
            set { m_Mark = value; }
            get { return m_Mark; }
        }
        private string m_Mailmark;
        public string Mailmark
        {
            set { m_Mailmark = value; }
            get { return m_Mailmark; }
        }
        /// <summary>
        /// Enddate is a non-nullable DateTime, so it can never be null and comparisons against it
        /// need no null check.
        /// </summary>
        private System.DateTime m_Enddate;
        public System.DateTime Enddate
        {
            set { m_Enddate = value; }
            get { return m_Enddate; }
        }
        /// <summary>
        /// Spacetotal is an int while Spacesize below is a string, so arithmetic mixing them needs
        /// a parse first; being an int, Spacetotal also tops out at 2,147,483,647.
        /// </summary>
        private int m_Spacetotal;
        public int Spacetotal
        {
            set { m_Spacetotal = value; }
            get { return m_Spacetotal; }
        }
        private string m_cxnum;
        public string cxnum
        {
            set { m_cxnum = value; }
            get { return m_cxnum; }
        }
        /// <summary>
        /// jf and Money are strings, so sums or comparisons on them are text operations unless the
        /// caller parses them; an unset value is null, not zero.
        /// </summary>
        private string m_jf;
        public string jf
        {
            set { m_jf = value; }
            get { return m_jf; }
        }
        private string m_Money;
        public string Money
        {
            set { m_Money = value; }
            get { return m_Money; }
        }
        private string m_IP;
        public string IP
        {
            set { m_IP = value; }
            get { return m_IP; }
        }
        private string m_tjuser;
        public string tjuser
        {
            set { m_tjuser = value; }
            get { return m_tjuser; }
        }
        private string m_mode;
        public string mode
        {
            set { m_mode = value; }
            get { return m_mode; }
        }
        private string m_Spacesize;
        public string Spacesize
        {
            set { m_Spacesize = value; }
            get { return m_Spacesize; }
        }
        private string m_Allowadd;
        public string Allowadd
        {
            set { m_Allowadd = value; }
            get { return m_Allowadd; }
        }
        private string m_allowly;
        public string allowly
        {
            set { m_allowly = value; }
            get { return m_allowly; }
        }
        private string m_allowurl;
        public string allowurl
        {
            set { m_allowurl = value; }
            get { return m_allowurl; }
        }
        private string m_domain;
        public string domain
        {
            set { m_domain = value; }
            get { return m_domain; }
        }
        private string m_GG;
        public string GG
        {
            set { m_GG = value; }
            get { return m_GG; }
        }
        private string m_spacetitle;
        public string spacetitle
        {
            set { m_spacetitle = value; }
            get { return m_spacetitle; }
        }
        private string m_spacepass;
        public string spacepass
        {
            set { m_spacepass = value; }
            get { return m_spacepass; }
        }
        private string m_link;
        public string link
        {
            set { m_link = value; }
            get { return m_link; }
        }
        private string m_Passcode;
        public string Passcode
        {
            set { m_Passcode = value; }
            get { return m_Passcode; }
        }
        /// <summary>
        /// role is free-form text; nothing here limits it to a fixed set of values.
        /// </summary>
        private string m_role;
        public string role
        {
            set { m_role = value; }
            get { return m_role; }
        }
    }
}

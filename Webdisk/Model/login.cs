/*
 * Entity for a sub-account, holding a string id, username and password and fifteen numbered limit
 * fields. All of them are strings stored and returned unchanged through trivial properties, so an
 * unset one reads as null.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// login:子帐号实体类
    /// </summary>
    public class login
    {
        public login()
        {}

        /// <summary>
        /// id is a string, not an int, so callers must parse it or compare it as text.
        /// </summary>
        private string m_id;
        public string id
        {
            set { m_id = value; }
            get { return m_id; }
        }
        private string m_username;
        public string username
        {
            set { m_username = value; }
            get { return m_username; }
        }
        /// <summary>
        /// The password is kept exactly as assigned; nothing in this class hashes, trims or checks
        /// it.
        /// </summary>
        private string m_password;
        public string password
        {
            set { m_password = value; }
            get { return m_password; }
        }
        /// <summary>
        /// limit1 through limit15 are fifteen separate string fields with no array or index behind
        /// them. Code that walks them must name each one, and adding another limit means adding a
        /// new field and property.
        /// </summary>
        private string m_limit1;
        public string limit1
        {
            set { m_limit1 = value; }
            get { return m_limit1; }
        }
        private string m_limit2;
        public string limit2
        {
            set { m_limit2 = value; }
            get { return m_limit2; }
        }
        private string m_limit3;
        public string limit3
        {
            set { m_limit3 = value; }
            get { return m_limit3; }
        }
        private string m_limit4;
        public string limit4
        {
            set { m_limit4 = value; }
            get { return m_limit4; }
        }
        private string m_limit5;
        public string limit5
        {
            set { m_limit5 = value; }
            get { return m_limit5; }
        }
        private string m_limit6;
        public string limit6
        {
            set { m_limit6 = value; }
            get { return m_limit6; }
        }
        private string m_limit7;
        public string limit7
        {
            set { m_limit7 = value; }
            get { return m_limit7; }
        }
        private string m_limit8;
        public string limit8
        {
            set { m_limit8 = value; }
            get { return m_limit8; }
        }
        private string m_limit9;
        public string limit9
        {
            set { m_limit9 = value; }
            get { return m_limit9; }
        }
        private string m_limit10;
        public string limit10
        {
            set { m_limit10 = value; }
            get { return m_limit10; }
        }
        private string m_limit11;
        public string limit11
        {
            set { m_limit11 = value; }
            get { return m_limit11; }
        }
        private string m_limit12;
        public string limit12
        {
            set { m_limit12 = value; }
            get { return m_limit12; }
        }
        private string m_limit13;
        public string limit13
        {
            set { m_limit13 = value; }
            get { return m_limit13; }
        }
        private string m_limit14;
        public string limit14
        {
            set { m_limit14 = value; }
            get { return m_limit14; }
        }
        private string m_limit15;
        public string limit15
        {
            set { m_limit15 = value; }
            get { return m_limit15; }
        }
    }
}

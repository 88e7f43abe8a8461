/*
 * Plain data holder for one directory's sharing settings: seven string properties, each backed by
 * a private field whose setter stores the value and whose getter returns it unchanged, with no
 * checks and no defaults.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// Allpath:目录共享设置
    /// </summary>
    public class Allpath
    {
        public Allpath()
        {}

        /// <summary>
        /// Every property is a string rather than a bool or a number, Share included, so an
        /// instance fresh from the empty constructor returns null for each one until a caller sets
        /// it.
        /// </summary>
        private string m_Share;
        public string Share
        {
            set { m_Share = value; }
            get { return m_Share; }
        }
        private string m_OpenPass;
        public string OpenPass
        {
            set { m_OpenPass = value; }
            get { return m_OpenPass; }
        }
        private string m_Kind;
        public string Kind
        {
            set { m_Kind = value; }
            get { return m_Kind; }
        }
        private string m_UploadCode;
        public string UploadCode
        {
            set { m_UploadCode = value; }
            get { return m_UploadCode; }
        }
        private string m_AddFile;
        public string AddFile
        {
            set { m_AddFile = value; }
            get { return m_AddFile; }
        }
        private string m_EditFile;
        public string EditFile
        {
            set { m_EditFile = value; }
            get { return m_EditFile; }
        }
        private string m_DelFile;
        public string DelFile
        {
            set { m_DelFile = value; }
            get { return m_DelFile; }
        }
    }
}

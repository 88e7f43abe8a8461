/*
 * Value type describing one client file: name, extension, three date stamps held as text and a
 * size as a long. Because it is a struct, an element of a FileDetail array can be set in place, as
 * arr[i].FileName = x, but a copy taken into a local is independent of the array.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// FileDetail:客户端文件信息（结构：fileSummary 直接给数组元素赋值）
    /// </summary>
    public struct FileDetail
    {
        private string m_FileName;
        public string FileName
        {
            set { m_FileName = value; }
            get { return m_FileName; }
        }
        private string m_Ext;
        public string Ext
        {
            set { m_Ext = value; }
            get { return m_Ext; }
        }
        private string m_Cdate;
        public string Cdate
        {
            set { m_Cdate = value; }
            get { return m_Cdate; }
        }
        private string m_Mdate;
        public string Mdate
        {
            set { m_Mdate = value; }
            get { return m_Mdate; }
        }
        private string m_Adate;
        public string Adate
        {
            set { m_Adate = value; }
            get { return m_Adate; }
        }
        /// <summary>
        /// Size is the only non-string member, so a default FileDetail has Size 0 and every string
        /// null.
        /// </summary>
        private long m_Size;
        public long Size
        {
            set { m_Size = value; }
            get { return m_Size; }
        }
    }
}

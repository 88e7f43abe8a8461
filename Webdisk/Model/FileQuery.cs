/*
 * Holds one file-list result: an integer Ending code, a ResultCount and the FileDetail array of
 * entries.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// FileQuery:客户端文件列表结果
    /// </summary>
    public class FileQuery
    {
        public FileQuery()
        {}

        private int m_Ending;
        public int Ending
        {
            set { m_Ending = value; }
            get { return m_Ending; }
        }
        /// <summary>
        /// ResultCount is set separately from ResultElements, so nothing here keeps it equal to the
        /// array's Length.
        /// </summary>
        private int m_ResultCount;
        public int ResultCount
        {
            set { m_ResultCount = value; }
            get { return m_ResultCount; }
        }
        private FileDetail[] m_ResultElements;
        public FileDetail[] ResultElements
        {
            set { m_ResultElements = value; }
            get { return m_ResultElements; }
        }
    }
}

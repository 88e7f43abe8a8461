/*
 * Wraps one operation result as an integer Ending plus a FileResultElement that carries an ID.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// FileResult:客户端操作结果
    /// </summary>
    public class FileResult
    {
        public FileResult()
        {
            // Created up front so callers can set ResultElement.ID at once without a null check;
            // the setter can still replace it, even with null.
            m_ResultElement = new FileResultElement();
        }

        private int m_Ending;
        public int Ending
        {
            set { m_Ending = value; }
            get { return m_Ending; }
        }
        private FileResultElement m_ResultElement;
        public FileResultElement ResultElement
        {
            set { m_ResultElement = value; }
            get { return m_ResultElement; }
        }
    }
}

/*
 * Carries only the integer ID of an operation result, which reads as 0 until it is set.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// FileResultElement:客户端操作结果的编号
    /// </summary>
    public class FileResultElement
    {
        public FileResultElement()
        {}

        private int m_ID;
        public int ID
        {
            set { m_ID = value; }
            get { return m_ID; }
        }
    }
}

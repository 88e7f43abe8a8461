/*
 * Entity for a storage group: a name plus its path, folder, URL, hide setting and memo, all
 * strings passed through trivial properties with no validation.
 */
namespace Webdisk.Model
{
    /// <summary>
    /// team:存储组实体类
    /// </summary>
    public class team
    {
        public team()
        {}

        private string m_Team;
        public string Team
        {
            set { m_Team = value; }
            get { return m_Team; }
        }
        /// <summary>
        /// TeamPath, TeamFolder and TeamURL are separate fields; nothing here keeps them consistent
        /// with each other.
        /// </summary>
        private string m_TeamPath;
        public string TeamPath
        {
            set { m_TeamPath = value; }
            get { return m_TeamPath; }
        }
        private string m_TeamFolder;
        public string TeamFolder
        {
            set { m_TeamFolder = value; }
            get { return m_TeamFolder; }
        }
        private string m_TeamURL;
        public string TeamURL
        {
            set { m_TeamURL = value; }
            get { return m_TeamURL; }
        }
        private string m_TeamHide;
        public string TeamHide
        {
            set { m_TeamHide = value; }
            get { return m_TeamHide; }
        }
        private string m_TeamMemo;
        public string TeamMemo
        {
            set { m_TeamMemo = value; }
            get { return m_TeamMemo; }
        }
    }
}

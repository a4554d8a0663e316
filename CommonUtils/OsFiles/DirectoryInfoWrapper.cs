/*
 * Thin wrapper over DirectoryInfo, bound to one path through Init, so directory reads can be
 * faked.
 */
using System.IO;

namespace CommonUtils.OsFiles
{
    public class DirectoryInfoWrapper : DirectoryInfoWrapperInterface
    {
        private DirectoryInfo m_directoryInfo;

        /// <summary>
        /// Init must run first, since the other members read the field it sets.
        /// </summary>
        public void Init(string path) { m_directoryInfo = new DirectoryInfo(path); }
        public bool Exists() { return m_directoryInfo.Exists; }
        public DirectoryInfo[] GetDirectories() { return m_directoryInfo.GetDirectories(); }
        public FileInfo[] GetFiles() { return m_directoryInfo.GetFiles(); }
    }

}

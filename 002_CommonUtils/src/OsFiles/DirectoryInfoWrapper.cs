using System.IO;

namespace CommonUtils.OsFiles
{
    /// <summary>
    /// Wraps DirectoryInfo so directory checks can be faked in tests.
    /// </summary>
    public class DirectoryInfoWrapper : DirectoryInfoWrapperInterface
    {
        private DirectoryInfo m_direcoryInfo;

        /// <summary>
        /// Init must be called before any other member, or they dereference a null field.
        /// </summary>
        public void Init(string path) { m_direcoryInfo = new DirectoryInfo(path); }
        public bool Exists() { return m_direcoryInfo.Exists; }
        public DirectoryInfo[] GetDirectories() { return m_direcoryInfo.GetDirectories(); }
        public FileInfo[] GetFiles() { return m_direcoryInfo.GetFiles(); }
    }

}

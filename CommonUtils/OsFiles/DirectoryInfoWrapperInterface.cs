using System.IO;

namespace CommonUtils.OsFiles
{
    /// <summary>
    /// Wrapper around .NET API DirectoryInfo for unit testing
    /// </summary>
    public interface DirectoryInfoWrapperInterface
    {
        /// <summary>
        /// Must be called first; the other members act on the path given here.
        /// </summary>
        void Init(string path);
        bool Exists();
        DirectoryInfo[] GetDirectories();
        FileInfo[] GetFiles();
    }
}

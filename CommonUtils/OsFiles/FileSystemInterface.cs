using System.IO;

namespace CommonUtils.OsFiles
{
    /// <summary>
    /// Common file sytem wrapper intrface for multiple
    /// file systems with non POSIX calls.
    /// </summary>
    public interface FileSystemInterface
    {
        /// <summary>
        /// File copy
        /// </summary>
        /// <param name="sourceFileName">Source file name</param>
        /// <param name="destFileName">Destination file name</param>
        /// <param name="overwrite">True to overwrite</param>
        void FileCopy(string sourceFileName, string destFileName, bool overwrite);

        /// <summary>
        /// Does file exists?
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>true if exists</returns>
        bool FileExists(string path);

        /// <summary>
        /// Deletes a file
        /// </summary>
        /// <param name="path">Path to file</param>
        void DeleteFile(string path);

        /// <summary>
        /// Search/replace string from file
        /// </summary>
        /// <param name="filename">File to search/replace from</param>
        /// <param name="search">Search pattern string</param>
        /// <param name="replace">Replace with string</param>
        /// <returns>true when done</returns>
        bool ReplaceStringInFile(string filename, string search, string replace);

        /// <summary>
        /// Calculate MD5 of a file
        /// </summary>
        /// <param name="filename">File name to calculate</param>
        /// <returns>MD5 hash string</returns>
        string CalculateMD5(string filename);

        /// <summary>
        /// Directory copy
        /// </summary>
        /// <param name="sourceDirName">Source directory</param>
        /// <param name="destDirName">Destination directory</param>
        /// <param name="copySubDirs">true to copy sub directories</param>
        void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs);

        /// <summary>
        /// Does directory exists?
        /// </summary>
        /// <param name="path">Directory path</param>
        /// <returns>true if exists</returns>
        bool DirectoryExists(string path);

        /// <summary>
        /// Create directory
        /// </summary>
        /// <param name="path">Directory path</param>
        /// <returns>Created directory</returns>
        DirectoryInfo CreateDirectory(string path);

        /// <summary>
        /// Delete directory
        /// </summary>
        /// <param name="path">Path to directory</param>
        /// <param name="recursive">true to remove all subdirectories, otherwise not</param>
        void DeleteDirectory(string path, bool recursive);

        /// <summary>
        /// Fetch a list of filenames from directory
        /// </summary>
        /// <param name="path">Path to directory</param>
        /// <param name="searchPattern">File name matching pattern</param>
        /// <param name="searchOption">This or TopLevel directory only</param>
        /// <returns></returns>
        string[] GetFilesFromDirectory(string path, string searchPattern, SearchOption searchOption);

        /// <summary>
        /// Get version number from a .inf file
        /// </summary>
        /// <param name="path">.inf file path</param>
        /// <returns>version string, null if not extension .inf file</returns>
        string GetVersionFromINF(string path);


        /// <summary>
        /// Get extension id from a .inf file
        /// </summary>
        /// <param name="path">.inf file path</param>
        /// <returns>extension id string, null if not extension .inf file</returns>
        string GetExtensionIDFromINF(string path);
    }    
}

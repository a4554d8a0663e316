using System;
using System.IO;

namespace CommonUtils.OsFiles
{
    /// <summary>
    /// Windows file system
    /// System calls specific to the WIn32 API
    /// </summary>
    public class FileSystem : IFileSystem
    {
        private DirectoryInfoWrapperInterface m_directoryInfo;

        /// <summary>
        /// Directories are read through the given wrapper, so they can be faked in tests.
        /// </summary>
        public FileSystem(DirectoryInfoWrapperInterface directoryInfo) { m_directoryInfo = directoryInfo; }

        /// <summary>
        /// File copy
        /// </summary>
        /// <param name="sourceFileName">Source file name</param>
        /// <param name="destFileName">Destination file name</param>
        /// <param name="overwrite">True to overwrite</param>
        public void FileCopy(string sourceFileName, string destFileName, bool overwrite) { File.Copy(sourceFileName, destFileName, overwrite); }

        /// <summary>
        /// Does file exists?
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>true if exists</returns>
        public bool FileExists(string path) { return File.Exists(path); }

        /// <summary>
        /// Deletes a file
        /// </summary>
        /// <param name="path">Path to file</param>
        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Search/replace string from file
        /// </summary>
        /// <param name="filename">File to search/replace from</param>
        /// <param name="search">Search pattern string</param>
        /// <param name="replace">Replace with string</param>
        /// <returns>true when done</returns>
        public bool ReplaceStringInFile(string filename, string search, string replace)
        {
            // The whole file is held in memory, so this suits only files that fit comfortably in
            // RAM.
            string content = File.ReadAllText(filename);
            // The search argument is a regular expression, not a literal, so characters like '.'
            // or '(' must be escaped for a plain match.
            content = System.Text.RegularExpressions.Regex.Replace(content, search, replace);
            File.WriteAllText(filename, content);
            // Always returns true; failures surface as exceptions from the read, replace or write.
            return true;
        }

        /// <summary>
        /// Calculate MD5 of a file
        /// </summary>
        /// <param name="filename">File name to calculate</param>
        /// <returns>MD5 hash string</returns>
        public string CalculateMD5(string filename)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                using (var stream = File.OpenRead(filename))
                {
                    var hash = md5.ComputeHash(stream);
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // Each byte becomes two lowercase hex digits, so the 16-byte MD5 yields a
                    // 32-character string.
                    for (int i = 0; i < hash.Length; i++) sb.Append(hash[i].ToString("x2"));
                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// Directory copy
        /// </summary>
        /// <param name="sourceDirName">Source directory</param>
        /// <param name="destDirName">Destination directory</param>
        /// <param name="copySubDirs">true to copy sub directories</param>
        public void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            m_directoryInfo.Init(sourceDirName);
            // Subdirectories are listed before the destination is created, so a destination nested
            // inside the source is not copied into itself.
            DirectoryInfo[] dirs = m_directoryInfo.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName)) Directory.CreateDirectory(destDirName);

            // Get the file contents of the directory to copy.
            FileInfo[] files = m_directoryInfo.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so an existing file with the same name in the destination
                // throws and stops the copy partway.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // Recursion passes the flag down, so the whole tree is copied when it is true.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Does directory exists?
        /// </summary>
        /// <param name="path">Directory path</param>
        /// <returns>true if exists</returns>
        public bool DirectoryExists(string path) { return Directory.Exists(path); }

        /// <summary>
        /// Create directory
        /// </summary>
        /// <param name="path">Directory path</param>
        /// <returns>Created directory</returns>
        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Delete directory
        /// </summary>
        /// <param name="path">Path to directory</param>
        /// <param name="recursive">true to remove all subdirectories, otherwise not</param>
        public void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// Fetch a list of filenames from directory
        /// </summary>
        /// <param name="path">Path to directory</param>
        /// <param name="searchPattern">File name matching pattern</param>
        /// <param name="searchOption">This or TopLevel directory only</param>
        /// <returns></returns>
        public string[] GetFilesFromDirectory(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        /// <summary>
        /// Returns the text after the first '=' on the first line containing "extension_version",
        /// untrimmed; for "extension_version = 1.2" this gives " 1.2".
        /// </summary>
        public string GetVersionFromINF(string path)
        {
            foreach (var line in File.ReadLines(path))
            {
                if (line.Contains("extension_version"))
                {
                    // A matching line with no '=' leaves only one element, so this index throws.
                    return line.Split('=')[1];
                }
            }
            // Null means no line mentioned the key.
            return null;
        }

        /// <summary>
        /// Same scan as GetVersionFromINF, but the value is trimmed, so "extension_id = abc" gives
        /// "abc".
        /// </summary>
        public string GetExtensionIDFromINF(string path)
        {
            foreach (var line in File.ReadLines(path))
            {
                if (line.Contains("extension_id"))
                {
                    return line.Split('=')[1].Trim();
                }
            }
            return null;
        }
    }
}

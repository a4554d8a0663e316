/*
 * Forwards archive creation and extraction to ZipFile, so callers can work through an interface.
 */
using System.IO.Compression;

namespace CommonUtils.OsFiles
{
    public class ZipFileWrapper : ZipFileWrapperInterface
    {
        public void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName)
        {
            ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName);
        }

        public void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            // Throws if an extracted file already exists in the destination, because this overload
            // does not overwrite.
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
        }
    }
}

/*
 * Contract for zipping a directory into an archive and extracting one back.
 */
namespace CommonUtils.OsFiles
{
    public interface ZipFileWrapperInterface
    {
        void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName);
        void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName);
    }

}

namespace CommonUtils.OsFiles
{
    /// <summary>
    /// Newer name of FileSystemInterface.
    /// </summary>
    public interface IFileSystem : FileSystemInterface
    {
    }
}

namespace CommonUtils.OsExecute
{
    /// <summary>
    /// OS launcher app interface
    /// </summary>
    public interface OsExecuteInterface
    {
        /// <summary>
        /// Given a specified file name or URL open it using
        /// the associated application with any arguments
        /// </summary>
        /// <param name="openFile">File name or URL</param>
        /// <param name="args">Arguments for the file</param>
        /// <returns>Won't return until application exited,
        /// if fails to open or any system failures it returns error code</returns>
        int Run(string openFile, string args);
    }
}

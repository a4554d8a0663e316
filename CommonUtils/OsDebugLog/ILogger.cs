namespace CommonUtils.OsDebugLog
{
    /// <summary>
    /// Newer name of LoggerInterface.
    /// </summary>
    public interface ILogger : LoggerInterface
    {
    }
}

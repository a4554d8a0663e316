/*
 * Contract for writing a message or an exception at a given level.
 */
using System;

namespace CommonUtils.OsDebugLog
{
    public interface LoggerInterface
    {
        void Log(LogLevel level, string msg);
        void Log(LogLevel level, Exception ex);
    }

}

using System;
using System.IO;

namespace CommonUtils.OsDebugLog
{
    /// <summary>
    /// Process-wide logger. Lines go to the console until LogFilePath is set, then they are
    /// appended to that file, each with its time and level.
    /// </summary>
    public class Logger : ILogger
    {
        private static readonly string[] LevelNames = { "NOLOG", "ERROR", "WARNING", "INFO", "DEBUG" };
        private readonly object m_lock = new object();

        public static Logger Instance { get; } = new Logger();

        public string LogFilePath { get; set; }

        public void Log(LogLevel level, string msg)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, LevelNames[(int)level], msg);
            lock (m_lock)
            {
                if (string.IsNullOrEmpty(LogFilePath))
                {
                    Console.WriteLine(line);
                }
                else
                {
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
            }
        }

        public void Log(LogLevel level, Exception ex)
        {
            Log(level, ex.ToString());
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Log entry types from most to least severe, so a Level of Message passes every entry.
    /// </summary>
    public enum LogMessageType
    {
        Error,
        Warning,
        Notice,
        Message
    }

    /// <summary>
    /// Base log entry. A null or empty message yields an empty Message and drops the prefix.
    /// </summary>
    class LogMessage
    {
        public LogMessageType Type { get; protected set; }
        public string Message { get; private set; }

        // Constructor that initializes message with empty string.
        public LogMessage(string message = null, string prefix = null)
        {
            // Default the type to normal message.
            Type = LogMessageType.Message;

            // Check to see if a prefix was specified.
            if (!String.IsNullOrEmpty(message))
            {
                // The prefix is added only to a non-empty message. For example, "disk full" with
                // "Warning" becomes "Warning: disk full".
                if (!String.IsNullOrEmpty(prefix))
                    Message = prefix + ": " + message;
                else
                    Message = message;
            }
            else
                Message = "";
        }

        // Override the ToString to return just the message.
        public override string ToString()
        {
            return Message;
        }
    }

    /// <summary>
    /// Contain a notice log message.
    /// </summary>
    class LogNotice : LogMessage
    {
        public LogNotice(string notice = null)
            : base(notice, "Notice")
        {
            Type = LogMessageType.Notice;
        }
    }

    /// <summary>
    /// Contain a warning log message.
    /// </summary>
    class LogWarning : LogMessage
    {
        public LogWarning(string warning = null)
            : base(warning, "Warning")
        {
            Type = LogMessageType.Warning;
        }
    }

    /// <summary>
    /// Contain an error log message.
    /// </summary>
    class LogError : LogMessage
    {
        public LogError(string error = null)
            : base(error, "Error")
        {
            Type = LogMessageType.Error;
        }
    }

    /// <summary>
    /// Buffers entries in memory until a Burn engine is set, then forwards each new entry to the
    /// engine instead.
    /// </summary>
    static class Log
    {
        // Contains all log messages.
        static List<LogMessage> Messages { get; set; }

        /// <summary>
        /// Detail level of the log, set to normal by default.
        /// </summary>
        public static LogMessageType Level { get; set; }

        /// <summary>
        /// Create empty log.
        /// </summary>
        static Log()
        {
            Messages = new List<LogMessage>();
            BurnEngine = null;

            // Default to normal.
            Level = LogMessageType.Message;
        }

        /// <summary>
        /// Add normal message to the log.
        /// </summary>
        /// <param name="message">The message to add to the log.</param>
        public static void Message(string message, params Object[] args)
        {
            AddEntry(new LogMessage(StringFormat(message, args)));
        }

        /// <summary>
        /// Add notice message to the log.
        /// </summary>
        /// <param name="notice">The message to add to the log.</param>
        public static void Notice(string notice, params Object[] args)
        {
            AddEntry(new LogNotice(StringFormat(notice, args)));
        }

        /// <summary>
        /// Add warning message to the log.
        /// </summary>
        /// <param name="warning">The message to add to the log.</param>
        public static void Warning(string warning, params Object[] args)
        {
            AddEntry(new LogWarning(StringFormat(warning, args)));
        }

        /// <summary>
        /// Add error message to the log.
        /// </summary>
        /// <param name="error">The message to add to the log.</param>
        public static void Error(string error, params Object[] args)
        {
            AddEntry(new LogError(StringFormat(error, args)));
        }

        /// <summary>
        /// Add an exception to the log.
        /// </summary>
        /// <param name="ex">The exception to add to the log.</param>
        public static void Error(Exception ex)
        {
            // The exception's message and stack trace are logged as two separate error entries.
            AddEntry(new LogError(ex.Message));
            AddEntry(new LogError(ex.StackTrace));
        }

        /// <summary>
        /// Quickly format a string without data errors.  Useful when message strings may contain {} characters.
        /// </summary>
        public static string StringFormat(string str, params Object[] args)
        {
            // Every brace is doubled before formatting, so String.Format emits the text with its
            // braces unchanged; for example, "a {b}" stays "a {b}". A null str throws before any
            // formatting.
            return String.Format(str.Replace("{", "{{").Replace("}", "}}"), args);
        }

        /// <summary>
        /// Return all messages in log and remove them from log.
        /// </summary>
        /// <returns>List of log messages.</returns>
        public static List<LogMessage> Flush(bool attemptFlushToBurnEngine = true)
        {
            // Return messages.
            List<LogMessage> messages = Messages;

            // Clean up message list.
            Messages = new List<LogMessage>();

            // If the BurnEngine is set, attempt to flush contents of Messages to engine as well (if permitted) 
            if(attemptFlushToBurnEngine && BurnEngine != null)
            {
                // The list was swapped out above, so entries logged while forwarding go into the
                // new list, not into this loop.
                foreach(var message in messages)
                {
                    LogMessageToEngine(message);
                }
            }

            // Forwarded entries are still returned to the caller, whether or not the engine
            // accepted them.
            return messages;
        }

        /// <summary>
        /// Logs the given LogMessage to the burn engine as well
        /// </summary>
        /// <param name="logMessage">the message</param>
        /// <returns>true if handled, false otherwise</returns>
        private static bool LogMessageToEngine(LogMessage logMessage)
        {
            var handled = false;
            // Only entries whose type is at or below Level reach the engine. Every entry is sent
            // at Burn's Verbose level, regardless of its own type.
            if(logMessage != null && BurnEngine != null && logMessage.Type <= Level)
            {
                BurnEngine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, logMessage.Message);

                handled = true;
            }

            return handled;
        }

        /// <summary>
        /// Add log entry to the log.
        /// </summary>
        /// <param name="entry">Message to add to the log.</param>
        private static void AddEntry(LogMessage entry)
        {
            // Once an engine is set, nothing is buffered. Leftover entries are flushed first so
            // the engine receives them in their original order.
            if(BurnEngine != null)
            {
                if(Messages.Count > 0)
                {
                    // If there's any messages, they must have been left behind somehow
                    // since it's the engine's job to display them when it's set. Clean
                    // up to be safe.
                    Flush(attemptFlushToBurnEngine: true);
                }
                LogMessageToEngine(entry);
            }
            else
            {
                // Without an engine, entries accumulate until Flush is called.
                Messages.Add(entry);
            }
        }

        /// <summary>
        /// Null until SetBurnEngine is called; setting it back to null returns to buffering.
        /// </summary>
        private static Engine BurnEngine
        {
            get;
            set;
        }

        /// <summary>
        /// Setting the engine does not flush by itself. Buffered entries go out on the next
        /// AddEntry or Flush call.
        /// </summary>
        public static void SetBurnEngine(Engine burnEngine)
        {
            BurnEngine = burnEngine;
        }
    }
}

using System;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    /// <summary>
    /// Wrapper for Logging framework
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static class Log
    {
        /// <summary>
        /// Gets and sets the Log Utility instance
        /// </summary>
        public static Common.Log LogInstance { private get; set; }

        /// <summary>
        /// Sets the level of verbosity of the Logging
        /// </summary>
        /// <param name="level">Specified the message type</param>
        public static void SetVerbosity(Common.Log.LogMsgType level)
        {
            // Until LogInstance is set, verbosity changes are ignored.
            if(LogInstance != null)
                LogInstance.Verbosity = level;
        }

        /// <summary>
        /// Writes the Log message of Specified Msg type
        /// </summary>
        /// <param name="msgType">The Log Msg Type</param>
        /// <param name="message">The message to be written</param>
        public static void WriteLog(Common.Log.LogMsgType msgType, string message)
        {
            // Every level helper writes through here. With no LogInstance set, messages are
            // dropped silently.
            LogInstance?.Write(msgType, message);
        }

        /// <summary>
        /// Writes the Log message with the dump type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Dump(string message)
        {
            WriteLog(Common.Log.LogMsgType.Dump, message);
        }

        /// <summary>
        ///  Writes the Log message with the Fatal type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Fatal(string message)
        {
            WriteLog(Common.Log.LogMsgType.Fatal, message);
        }

        /// <summary>
        /// Writes the Log message with the Error type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Error(string message)
        {
            WriteLog(Common.Log.LogMsgType.Error, message);
        }

        /// <summary>
        /// Writes the Log message with the Warning type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Warning(string message)
        {
            WriteLog(Common.Log.LogMsgType.Warning, message);
        }

        /// <summary>
        ///  Writes the Log message with the Info type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Info(string message)
        {
            WriteLog(Common.Log.LogMsgType.Info, message);
        }

        /// <summary>
        ///  Writes the Log message with the Verbose type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Verbose(string message)
        {
            WriteLog(Common.Log.LogMsgType.Verbose, message);
        }

        /// <summary>
        ///  Writes the Log message with the Trace type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Trace(string message)
        {
            WriteLog(Common.Log.LogMsgType.Trace, message);
        }

        /// <summary>
        ///  Writes the Log message with the Debug type
        /// </summary>
        /// <param name="message">The message to be written</param>
        public static void Debug(string message)
        {
            WriteLog(Common.Log.LogMsgType.Debug, message);
        }

        /// <summary>
        /// Writes the Exception in the log as Error
        /// </summary>
        /// <param name="ex">The Exception to be logged</param>
        public static void Exception(Exception ex)
        {
            // Passing null makes the first line the exception message alone, with no prefix.
            Exception(null, ex);
        }

        /// <summary>
        /// Write the Exception in the log as Error with an associated message
        /// </summary>
        /// <param name="message">The message associated with the exception</param>
        /// <param name="ex">The Exception to be logged</param>
        public static void Exception(string message, Exception ex)
        {
            // Walks the InnerException chain and logs one Error line per level. The caller's
            // message prefixes only the first line. For example, "Install" with exception "A"
            // wrapping "B" logs "Install - A" and then "Inner exception - B".
            Exception exception = ex;
            string messagePrefix = message;

            while (exception != null)
            {
                string logMessage = !String.IsNullOrWhiteSpace(messagePrefix)
                    ? messagePrefix + " - " + exception.Message
                    : exception.Message;
                LogInstance?.Error(logMessage);

                exception = exception.InnerException;
                messagePrefix = "Inner exception";
            }

            // Logs the outermost exception's full text, including inner exceptions and stack
            // traces, once at Trace level.
            LogInstance?.Trace(ex.ToString());
        }
    }
}

using System;
using System.IO;
using Torritix.Client.Framework.Common.LogFile;

namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// Log file of an agent: one line per message, a new file per day with the daily scheme.
    /// </summary>
    public class Log
    {
        private readonly object _Lock = new object();

        private readonly string _Folder;

        private readonly string _Name;

        private readonly RolloverScheme _Scheme;

        public Log(string folder, string name, RolloverScheme scheme)
        {
            _Folder = folder;
            _Name = name;
            _Scheme = scheme;
        }

        public LogMsgType Verbosity { get; set; } = LogMsgType.Debug;

        public string FilePath
        {
            get
            {
                string suffix = _Scheme == RolloverScheme.Daily ? "_" + DateTime.Now.ToString("yyyyMMdd") : string.Empty;
                return Path.Combine(_Folder, _Name + suffix + ".log");
            }
        }

        public void Write(LogMsgType msgType, string message)
        {
            if (msgType > Verbosity)
            {
                return;
            }

            lock (_Lock)
            {
                Directory.CreateDirectory(_Folder);
                File.AppendAllText(FilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{msgType}] {message}{Environment.NewLine}");
            }
        }

        public void Error(string message)
        {
            Write(LogMsgType.Error, message);
        }

        public void Trace(string message)
        {
            Write(LogMsgType.Trace, message);
        }

        /// <summary>
        /// Message types, most severe first; a message is written when its type is not above <see cref="Verbosity"/>.
        /// </summary>
        public enum LogMsgType
        {
            Fatal,
            Error,
            Warning,
            Info,
            Verbose,
            Trace,
            Debug,
            Dump,
        }
    }
}

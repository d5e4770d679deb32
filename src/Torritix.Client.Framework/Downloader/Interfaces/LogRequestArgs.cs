using System;

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// A log entry the downloader asks its client to write.
    /// </summary>
    public class LogRequestArgs : EventArgs
    {
        public enum LogLevel
        {
            Error,
            Warning,
            Info,
            Debug
        }

        public LogRequestArgs(LogLevel level, string moduleId, string entry)
        {
            Level = level;
            ModuleId = moduleId;
            Entry = entry;
        }

        public LogLevel Level { get; }

        public string ModuleId { get; }

        public string Entry { get; }
    }
}

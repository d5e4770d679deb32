using System;

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// Producer of log entries that its client writes.
    /// </summary>
    public interface ILogger
    {
        event EventHandler<LogRequestArgs> LogEntryRequest;
    }
}

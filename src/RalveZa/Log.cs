/*
 * Sets up the application's three log outputs in one call: debug output, a condensed rolling text
 * log, and an XML performance-feed log. After that, it seeds the feed with a welcome entry when
 * the feed is found to be empty. Configure has to run before anything logs, because the welcome
 * entry itself travels through the configured appenders. IsPerformanceFeedEmpty only reads the
 * feed file and does not write to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.Logger;
using Torritix.Obviria.Logger.Appender;
using Torritix.Obviria.Logger.Filter;
using Torritix.Obviria.Logger.Layout;
using Torritix.Enterprise.Client.Framework.Extension;
using LorveVan;

namespace RalveZa.Service
{
    static class Log
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Log));
        private const int PerformanceFeedBufferLength = 64;

        /// <summary>
        /// Builds each condensed-log line as "[yyyy-MM-dd HH:mm:ss] {Level @ LoggerName} message".
        /// The doubled braces in the interpolated string produce literal braces around the level
        /// and logger name.
        /// </summary>
        private static readonly Func<LoggingEvent, string> _ProvidedExceptionsPattern = @event =>
        {
            var timestamp = $"{@event.Timestamp:yyyy-MM-dd HH:mm:ss}";
            var level = @event.Level;
            var loggerName = @event.LoggerName;
            var message = @event.Message;
            return $"[{timestamp}] {{{level} @ {loggerName}}} {message}";
        };

        /// <summary>
        ///     Configures application logging.
        /// </summary>
        internal static void Configure()
        {
            // These file names are resolved again in IsPerformanceFeedEmpty, so a rename here must
            // also be made there.
            string serviceLogPath = ApplicationData.GetLocalPathName("Service.log");
            string perfLogPath = ApplicationData.GetLocalPathName("PerformanceFeed.log");

            Assembly assembly = typeof(Main).Assembly;
            // The debug appender takes events that pass a Debug-level match filter. The condensed
            // log takes Info through Fatal. The feed takes the performance-feed levels Diagnostic
            // through Normal. Both file appenders keep at most two files, capped at 12 MiB and 5
            // MiB (12 × 1024 × 1024 and 5 × 1024 × 1024 bytes). Both use an inter-process lock,
            // and the feed file is written as UTF-16.
            LogManager.Configure(assembly, new LogAppender[]
            {
                // Entire log
                new DebugAppender
                {
                    Layout = new SimpleLayout(), FilterList = { new LevelMatchFilter { LogLevelToMatch = LogLevel.Debug } }
                },

                // Condensed log
                new RollingFileAppender
                {
                    File = serviceLogPath,
                    RollingStyle = RollingFileAppender.RollingMode.Unlimited,
                    MaxFileCount = 2,
                    MaxFileSize = (SizeUnit)(12L * 1024 * 1024),
                    LockingModel = new FileAppender.InterProcessLock(),
                    Layout = new PatternLayout(_ProvidedExceptionsPattern) {IgnoresException = false},
                    FilterList = {new LevelRangeFilter {LogLevelMax = LogLevel.Fatal, LogLevelMin = LogLevel.Info}}
                },

                // PerfFeed log
                new RollingFileAppender
                {
                    File = perfLogPath,
                    RollingStyle = RollingFileAppender.RollingMode.Unlimited,
                    MaxFileCount = 2,
                    MaxFileSize = (SizeUnit)(5L * 1024 * 1024),
                    LockingModel = new FileAppender.InterProcessLock(),
                    Encoding = System.Text.Encoding.Unicode,
                    Layout = new XmlLayout(loggingEvent =>
                    {
                        // Any missing Status, Category, CategoryId, MessageId or message becomes
                        // an empty element, and trace is always empty. Each entry in the Data
                        // dictionary becomes a child element named by its key, so keys must be
                        // valid XML names. When there is no Data, the data element stays empty.
                        return new XElement("LogEntry",
                            new XElement("level", loggingEvent.Level),
                            new XElement("status", loggingEvent.Properties["Status"] ?? string.Empty),
                            new XElement("timestamp", loggingEvent.Timestamp),
                            new XElement("category", loggingEvent.Properties["Category"] ?? string.Empty),
                            new XElement("categoryId", loggingEvent.Properties["CategoryId"] ?? string.Empty),
                            new XElement("message", loggingEvent.Message ?? string.Empty),
                            new XElement("messageId", loggingEvent.Properties["MessageId"] ?? string.Empty),
                            new XElement("trace", string.Empty),
                            new XElement("data", ((ILogPropertyDictionary)loggingEvent.Properties["Data"])?.Select(item => new XElement(item.Key, item.Value))));
                    })
                    {
                        // Every LogEntry is written inside this LogEntries root, which carries the
                        // version and app attributes.
                        Root = new XElement("LogEntries", new XAttribute("version", "1.0"), new XAttribute("appname", "RalveZa"), new XAttribute("appversion", "1.0"))
                    },
                    FilterList = { new LevelRangeFilter { LogLevelMax = PerformanceFeedLogLevel.Normal, LogLevelMin = PerformanceFeedLogLevel.Diagnostic } }
                }
            });

            //write Welcome Event to Performance Feed
            if (IsPerformanceFeedEmpty())
            {
                // Title and description are each given as a key followed by display text. Status
                // None marks the entry as purely informational.
                PerformanceFeedLogExtension.ActivityNormal(_Logger, PerformanceFeedStatus.None,
                    "PerfFeed_Welcome_Title", "WELCOME TO RALVEZA",
                    "PerfFeed_Welcome_Description", "This is where we will inform you about what RalveZa is doing to elevate your PC experience",
                    new LogPropertyDictionary(), null, null);
            }
        }

        /// <summary>
        /// Returns true when the feed file does not exist or the first read of up to 64 characters
        /// returns nothing. FileShare.ReadWrite lets the file be opened while the feed appender may
        /// hold it for writing.
        /// </summary>
        private static bool IsPerformanceFeedEmpty()
        {
            string perfLogPath = ApplicationData.GetLocalPathName("PerformanceFeed.log");
            if (!File.Exists(perfLogPath))
            {
                return true;
            }
            using (var fileStream = new FileStream(perfLogPath, FileMode.Open, FileAccess.Read,
                                                   FileShare.ReadWrite))
            using (var textReader = new StreamReader(fileStream))
            {
                var buffer = new char[PerformanceFeedBufferLength];
                Array.Clear(buffer, 0, buffer.Length);
                try
                {
                    if (textReader.Read(buffer, 0, buffer.Length) == 0)
                    {
                        return true;
                    }
                }
                catch
                {
                    _Logger.Error("Failed to fetch performance feeds.");
                    // A failed read counts as not empty, so no welcome entry is written in that
                    // case.
                    return false;
                }
            }
            return false;
        }
    }
}

using Torritix.Obviria.Logger;
using System;

namespace Torritix.Enterprise.Client.Framework.Extension
{
    /// <summary>
    /// Categorizes the status of performance feedback messages for the do-cli command line tool
    /// </summary>
    public enum PerformanceFeedStatus
    {
        /// <summary>
        /// Everything OK
        /// </summary>
        OK,
        /// <summary>
        /// Normal, possibly reflected in color blue, be happy about something
        /// </summary>
        Info,
        /// <summary>
        /// Scale to medium severity, possibly reflected in color yellow, draw attention, user might expect something else
        /// </summary>
        Warning,
        /// <summary>
        /// Critical, possibly reflected in color red
        /// </summary>
        Critical,
        None,
        OFF
    }

    internal static class PerformanceFeedLogLevel
    {
        public static readonly LogLevel Normal = new LogLevel(38000, "Normal");
        public static readonly LogLevel Diagnostic = new LogLevel(35000, "Diagnostic");
    }

    public static class PerformanceFeedLogExtension
    {
        /// <summary>
        /// Provides user and administrator visible information about currently ongoing actions
        /// </summary>
        public static void ActivityNormal(this ILog log, PerformanceFeedStatus status, string categoryId, string category, string messageId, string message, LogPropertyDictionary data = null, LogPropertyDictionary dataType = null, LogPropertyDictionary dataFormatter = null)
        {
            log.Activity(PerformanceFeedLogLevel.Normal, status, categoryId, category, messageId, message, data, dataType, dataFormatter);
        }

        /// <summary>
        /// Provides technical information about the internal logic flow for diagnosis purposes
        /// </summary>
        public static void ActivityDiagnostic(this ILog log, PerformanceFeedStatus status, string categoryId, string category, string messageId, string message, LogPropertyDictionary data = null, LogPropertyDictionary dataType = null, LogPropertyDictionary dataFormatter = null)
        {
            log.Activity(PerformanceFeedLogLevel.Diagnostic, status, categoryId, category, messageId, message, data, dataType, dataFormatter);
        }

        private static void Activity(this ILog log, LogLevel logLevel, PerformanceFeedStatus status, string categoryId, string category, string messageId, string message, LogPropertyDictionary data = null, LogPropertyDictionary dataType = null, LogPropertyDictionary dataFormatter = null)
        {
            ILogCustom logCustom = (ILogCustom)log;
            LogPropertyDictionary innerContext = new LogPropertyDictionary();
            innerContext.Add("Status", Enum.GetName(typeof(PerformanceFeedStatus), status));
            innerContext.Add("Category", category);
            innerContext.Add("CategoryId", categoryId);
            innerContext.Add("MessageId", messageId);

            LogPropertyDictionary context = innerContext;

            if(dataType != null && data != null)
            {
                foreach(var entry in dataType)
                {
                    data.Add("dataType_" + entry.Key, entry.Value);
                }
            }

            if (dataFormatter != null && data != null)
            {
                foreach (var entry in dataFormatter)
                {
                    data.Add("dataFormatter_" + entry.Key, entry.Value);
                }
            }

            if (data != null)
            {
                context.Add("Data", data);
            }

            logCustom.Custom(new LoggingEvent(logLevel, message, null, log.Name, context));
        }
    }
}

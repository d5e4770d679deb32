/*
 * Wraps a log4net LoggingEvent, which is either built here from a level, message, exception,
 * logger name and properties or taken from log4net, and exposes its fields through the program's
 * own types. Log passes the wrapped event to log4net in ILogCustom.Custom.
 */
using log4net.Core;
using log4net.Util;
using System;
using System.Collections.Generic;


namespace Torritix.Obviria.Logger
{

    public sealed class LoggingEvent
    {

        readonly log4net.Core.LoggingEvent _LoggingEvent;

        internal log4net.Core.LoggingEvent BaseLoggingEvent => _LoggingEvent;

        /// <summary>
        /// level must not be null, because its BaseLevel is read while the event data is built.
        /// </summary>
        public LoggingEvent(LogLevel level, object message, Exception exception, string loggerName, ILogPropertyDictionary properties)
        {

            PropertiesDictionary propertiesDictionary;

            // Properties are copied into a new PropertiesDictionary, so later changes to the
            // caller's dictionary do not reach the event. Null properties pass null into the event
            // data.
            if (properties != null)
            {

                propertiesDictionary = new PropertiesDictionary();

                foreach (KeyValuePair<string, object> keyValue in properties)
                {

                    propertiesDictionary[keyValue.Key] = keyValue.Value;

                }

            }

            else
            {

                propertiesDictionary = null;

            }

            // The timestamp is taken in UTC at construction. The message and exception are stored
            // only as their ToString text, and null stays null.
            _LoggingEvent = new log4net.Core.LoggingEvent(new LoggingEventData {

                                                                                   TimeStampUtc = DateTime.UtcNow,
                                                                                   Level = level.BaseLevel,
                                                                                   Message = message?.ToString(),
                                                                                   ExceptionString = exception?.ToString(),
                                                                                   LoggerName = loggerName,
                                                                                   Properties = propertiesDictionary

                                                                               });

        }

        internal LoggingEvent(log4net.Core.LoggingEvent loggingEvent)
        {

            _LoggingEvent = loggingEvent;

        }

        public LogLevel Level => new LogLevel(_LoggingEvent.Level);

        public string Message => _LoggingEvent.RenderedMessage;

        public DateTime Timestamp => _LoggingEvent.TimeStamp;

        public string LoggerName => _LoggingEvent.LoggerName;

        public string Exception => _LoggingEvent.GetExceptionString();

        /// <summary>
        /// Each read wraps the event's Properties in a new DictionaryContainer.
        /// </summary>
        public ILogPropertyDictionary Properties => new DictionaryContainer(_LoggingEvent.Properties);

    }

}

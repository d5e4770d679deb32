/*
 * Adapts a log4net logger to the program's ILog and ILogCustom interfaces. The standard level
 * methods and the Is...Enabled checks forward straight to the log4net ILog. The ILogCustom members
 * can be reached only through that interface, and they go to the underlying log4net Logger, so any
 * LogLevel can be checked and logged, including one made with the public LogLevel constructor.
 */
using Torritix.Obviria.Logger.Log4NetLib.Layout;
using log4net.Appender;
using System;


namespace Torritix.Obviria.Logger
{
    sealed class Log : ILog, ILogCustom
    {

        readonly log4net.ILog _Log;

        public string Name => _Log.Logger.Name;

        public bool IsDebugEnabled => _Log.IsDebugEnabled;
        public bool IsInfoEnabled => _Log.IsInfoEnabled;
        public bool IsWarnEnabled => _Log.IsWarnEnabled;
        public bool IsErrorEnabled => _Log.IsErrorEnabled;
        public bool IsFatalEnabled => _Log.IsFatalEnabled;

        public Log(log4net.ILog log)
        {

            _Log = log;

        }

        bool ILogCustom.IsCustomEnabled(LogLevel level)
        {

            // Asks the underlying logger whether it would log this level, which lets callers skip
            // building costly messages.
            return _Log.Logger.IsEnabledFor(level.BaseLevel);

        }

        void ILogCustom.Custom(LogLevel level, object message)
        {

            // typeof(Log) is passed as the stack boundary type, so log4net's caller location data
            // points at the code that called this wrapper rather than at this class.
            _Log.Logger.Log(typeof(Log), level.BaseLevel, message, null);

        }

        void ILogCustom.Custom(LogLevel level, object message, Exception exception)
        {

            _Log.Logger.Log(typeof(Log), level.BaseLevel, message, exception);

        }

        void ILogCustom.Custom(LoggingEvent loggingEvent)
        {

            // The prebuilt event goes to the logger as is. Its level, time, logger name and
            // properties are the ones set when the LoggingEvent was made.
            _Log.Logger.Log(loggingEvent.BaseLoggingEvent);

        }

        public void Debug(object message)
        {

            _Log.Debug(message);

        }

        public void Debug(object message, Exception exception)
        {

            _Log.Debug(message, exception);

        }

        public void Info(object message)
        {

            _Log.Info(message);

        }

        public void Info(object message, Exception exception)
        {

            _Log.Info(message, exception);

        }

        public void Warn(object message)
        {

            _Log.Warn(message);

        }

        public void Warn(object message, Exception exception)
        {

            _Log.Warn(message, exception);

        }

        public void Error(object message)
        {

            _Log.Error(message);

        }

        public void Error(object message, Exception exception)
        {

            _Log.Error(message, exception);

        }

        public void Fatal(object message)
        {

            _Log.Fatal(message);

        }

        public void Fatal(object message, Exception exception)
        {

            _Log.Fatal(message, exception);

        }

    }

}

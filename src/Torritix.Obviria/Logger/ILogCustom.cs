using System;


namespace Torritix.Obviria.Logger
{
    public interface ILogCustom
    {

        bool IsCustomEnabled(LogLevel level);

        void Custom(LogLevel level, object message);

        void Custom(LogLevel level, object message, Exception exception);

        void Custom(LoggingEvent loggingEvent);

    }

}

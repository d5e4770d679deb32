using log4net.Layout;
using System;
using Torritix.Obviria.Logger.Log4NetLib.Layout;


namespace Torritix.Obviria.Logger.Layout
{
    public sealed class PatternLayout : LogLayout
    {

        readonly PlainPatternLayout _Layout;

        internal override ILayout BaseLayout => _Layout;

        public PatternLayout(Func<LoggingEvent, string> format)
        {

            _Layout = new PlainPatternLayout(loggingEvent => format(new LoggingEvent(loggingEvent)));

        }

        public bool IgnoresException
        {

            get => _Layout.IgnoresException;
            set => _Layout.IgnoresException = value;

        }

    }

}

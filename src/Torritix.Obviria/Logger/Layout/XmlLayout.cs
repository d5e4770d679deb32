using log4net.Layout;
using System;
using System.Xml.Linq;
using Torritix.Obviria.Logger.Log4NetLib.Layout;


namespace Torritix.Obviria.Logger.Layout
{
    public sealed class XmlLayout : LogLayout
    {

        readonly XmlPatternLayout _Layout;

        internal override ILayout BaseLayout => _Layout;

        public XmlLayout(Func<LoggingEvent, XElement> format)
        {

            _Layout = new XmlPatternLayout(loggingEvent => format(new LoggingEvent(loggingEvent)));

        }

        public XElement Root
        {

            get => _Layout.Root;
            set => _Layout.Root = value;

        }

    }

}

/*
 * Formats each already-sanitized event into one line of text, using a formatting delegate supplied
 * at construction, and writes that string followed by the writer's newline.
 */
using log4net.Core;
using log4net.Layout;
using System;
using System.IO;


namespace Torritix.Obviria.Logger.Log4NetLib.Layout
{
    sealed class PlainPatternLayout : SanitizedLayout
    {

        readonly Func<log4net.Core.LoggingEvent, string> _Format;

        public PlainPatternLayout(Func<log4net.Core.LoggingEvent, string> format)
        {

            _Format = format;

        }

        /// <summary>
        /// There is nothing to activate, because all formatting comes from the delegate.
        /// </summary>
        public override void ActivateOptions()
        {

        }

        protected override void FormatMessage(TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
        {

            writer.WriteLine(_Format(loggingEvent));

        }

    }

}

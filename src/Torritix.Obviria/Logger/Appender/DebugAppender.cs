namespace Torritix.Obviria.Logger.Appender
{
    public sealed class DebugAppender : LogAppender
    {

        public DebugAppender() : base(new log4net.Appender.DebugAppender()) { }

    }

}

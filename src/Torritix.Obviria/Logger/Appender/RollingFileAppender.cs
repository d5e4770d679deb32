namespace Torritix.Obviria.Logger.Appender
{
    public sealed class RollingFileAppender : FileAppender
    {

        readonly log4net.Appender.RollingFileAppender _Appender;

        public RollingFileAppender() : this(new log4net.Appender.RollingFileAppender()) { }

        RollingFileAppender(log4net.Appender.RollingFileAppender appender) : base(appender)
        {

            _Appender = appender;

        }

        public RollingMode RollingStyle { get; set; }

        public int MaxFileCount
        {

            get => _Appender.MaxSizeRollBackups;
            set => _Appender.MaxSizeRollBackups = value;

        }

        public SizeUnit MaxFileSize
        {

            get => (SizeUnit) _Appender.MaxFileSize;
            set => _Appender.MaxFileSize = value.Bytes;

        }

        internal override void OnLoad()
        {

            _Appender.AppendToFile = true;

            //Unlimited: roll by size only, never by date
            _Appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;

            base.OnLoad();

        }

        public enum RollingMode
        {

            Unlimited

        }

    }

}

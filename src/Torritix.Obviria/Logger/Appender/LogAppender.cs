using log4net.Appender;
using Torritix.Obviria.Logger.Layout;


namespace Torritix.Obviria.Logger.Appender
{
    public abstract class LogAppender
    {

        readonly AppenderSkeleton _Appender;

        internal IAppender BaseAppender => _Appender;

        internal LogAppender(AppenderSkeleton appender)
        {

            _Appender  = appender;
            FilterList = new LogFilterList(appender);

        }

        public LogLayout Layout { get; set; }

        public LogFilterList FilterList { get; }

        internal virtual void OnLoad()
        {

            if (Layout != null)
                _Appender.Layout = Layout.BaseLayout;

            _Appender.ActivateOptions();

        }

    }

}

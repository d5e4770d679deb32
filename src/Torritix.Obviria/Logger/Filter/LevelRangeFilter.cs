/*
 * Wraps a log4net LevelRangeFilter so its lower and upper bounds are set and read as LogLevel
 * values, while the appender reaches the log4net filter itself through BaseFilter.
 */
namespace Torritix.Obviria.Logger.Filter
{
    public sealed class LevelRangeFilter : LogFilter
    {

        readonly log4net.Filter.LevelRangeFilter _Filter;

        internal override log4net.Filter.FilterSkeleton BaseFilter => _Filter;

        public LevelRangeFilter() : this(new log4net.Filter.LevelRangeFilter()) { }

        internal LevelRangeFilter(log4net.Filter.LevelRangeFilter filter)
        {

            _Filter = filter;

        }

        public LogLevel LogLevelMax
        {

            // Each read builds a new LogLevel, and if the wrapped filter holds a null bound, the
            // LogLevel constructor throws.
            get => new LogLevel(_Filter.LevelMax);
            set => _Filter.LevelMax = value.BaseLevel;

        }

        public LogLevel LogLevelMin
        {

            get => new LogLevel(_Filter.LevelMin);
            set => _Filter.LevelMin = value.BaseLevel;

        }

    }

}

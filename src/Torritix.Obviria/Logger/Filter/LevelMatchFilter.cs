/*
 * Wraps a log4net LevelMatchFilter so that callers set and read the level to match as a LogLevel.
 * The internal constructor lets LogFilter.Create wrap an existing log4net filter.
 */
namespace Torritix.Obviria.Logger.Filter
{
    public sealed class LevelMatchFilter : LogFilter
    {

        readonly log4net.Filter.LevelMatchFilter _Filter;

        internal override log4net.Filter.FilterSkeleton BaseFilter => _Filter;

        public LevelMatchFilter() : this(new log4net.Filter.LevelMatchFilter()) { }

        internal LevelMatchFilter(log4net.Filter.LevelMatchFilter filter)
        {

            _Filter = filter;

        }

        public LogLevel LogLevelToMatch
        {

            get => new LogLevel(_Filter.LevelToMatch);
            set => _Filter.LevelToMatch = value.BaseLevel;

        }

    }

}

/*
 * Base for the level filter wrappers. Each wrapper exposes its log4net filter through BaseFilter,
 * and Create turns a log4net filter back into the matching wrapper.
 */
using log4net.Filter;


namespace Torritix.Obviria.Logger.Filter
{

    public abstract class LogFilter
    {

        internal LogFilter() { }

        internal abstract FilterSkeleton BaseFilter { get; }

        /// <summary>
        /// LogFilterList.Add calls this after attaching the filter, so ActivateOptions applies any
        /// settings made beforehand.
        /// </summary>
        internal virtual void OnLoad()
        {

            BaseFilter.ActivateOptions();

        }

        internal static LogFilter Create(FilterSkeleton filterSkeleton)
        {

            switch (filterSkeleton)
            {

                case log4net.Filter.LevelMatchFilter matchFilter:
                    return new LevelMatchFilter(matchFilter);

                case log4net.Filter.LevelRangeFilter rangeFilter:
                    return new LevelRangeFilter(rangeFilter);

                default:
                    // Only the two level filter types are mapped, and any other log4net filter is
                    // rejected.
                    throw new System.ArgumentOutOfRangeException(nameof(filterSkeleton));

            }

        }

    }

}

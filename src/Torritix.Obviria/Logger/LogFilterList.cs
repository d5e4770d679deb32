/*
 * Keeps the LogFilter wrappers attached to one appender. Add registers the underlying log4net
 * filter on that appender and then activates it, and enumeration lists only the filters added
 * through this list.
 */
using Torritix.Obviria.Logger.Filter;
using log4net.Appender;
using System.Collections;
using System.Collections.Generic;


namespace Torritix.Obviria.Logger
{
    public sealed class LogFilterList : IEnumerable<LogFilter>
    {

        readonly AppenderSkeleton _Appender;
        readonly List<LogFilter> _FilterList = new List<LogFilter>();

        internal LogFilterList(AppenderSkeleton appender)
        {

            _Appender = appender;

        }

        public void Add(LogFilter logFilter)
        {

            _FilterList.Add(logFilter);

            // log4net consults an appender's filters in the order they were added, so the order of
            // Add calls matters.
            _Appender.AddFilter(logFilter.BaseFilter);

            logFilter.OnLoad();

        }

        public IEnumerator<LogFilter> GetEnumerator()
        {

            return _FilterList.GetEnumerator();

        }

        IEnumerator IEnumerable.GetEnumerator()
        {

            return GetEnumerator();

        }

    }

}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Torritix.Obviria.Logger;
using Torritix.Obviria.Scheduler.Storage;


namespace Torritix.Obviria.Scheduler
{
    /// <summary>
    ///     Raises <see cref="EventExpired" /> when a registered event falls due; the registrations are kept in a file.
    ///     One scheduler per file: <see cref="GetScheduler" />.
    /// </summary>
    public sealed class Scheduler : IScheduler
    {

        static readonly ILog _Logger = LogManager.GetLogger(typeof(Scheduler));

        static readonly ConcurrentDictionary<string, Scheduler> _Schedulers = new ConcurrentDictionary<string, Scheduler>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        ///     The longest wait between two checks, so that a change of the clock is noticed.
        /// </summary>
        static readonly TimeSpan _MaxWait = TimeSpan.FromMinutes(1);

        readonly string _Path;
        readonly IEventStore _Store;
        readonly List<IScheduledEvent> _Events;
        readonly object _Lock = new object();
        Timer _Timer;

        public event SchedulerEventHandler EventExpired;

        public event DataChangedEventHandler EventDataChanged;

        Scheduler(string path)
        {

            _Path = path;
            _Store = new FileEventStore(path);
            _Events = _Store.LoadOrCreate();

        }

        /// <summary>
        ///     The scheduler whose registrations are kept in <paramref name="path" />.
        /// </summary>
        public static IScheduler GetScheduler(string path)
        {

            return _Schedulers.GetOrAdd(Path.GetFullPath(path), fullPath => new Scheduler(fullPath));

        }

        public bool Start()
        {

            lock (_Lock)
            {
                if (_Timer == null)
                {
                    _Timer = new Timer(OnTimer, null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
                }
            }

            return true;

        }

        public bool Stop()
        {

            lock (_Lock)
            {
                _Timer?.Dispose();
                _Timer = null;
            }

            return true;

        }

        public IScheduledEvent RegisterMonthlyEvent(string appID, EventID eventID, int day, TimeSpan time)
        {

            if (day < 1 || day > 28)
            {
                return null;
            }

            return Register(new ScheduledEvent {AppID = appID, EventID = eventID, RecurrenceType = RecurrenceType.Monthly, Day = day, TimeOfDay = time});

        }

        public IScheduledEvent RegisterWeeklyEvent(string appID, EventID eventID, DayOfWeek dayOfWeek, TimeSpan time)
        {

            return Register(new ScheduledEvent {AppID = appID, EventID = eventID, RecurrenceType = RecurrenceType.Weekly, DayOfWeek = dayOfWeek, TimeOfDay = time});

        }

        public IScheduledEvent RegisterEveryNumberOfDaysEvent(string appID, EventID eventID, int dayInterval, TimeSpan time)
        {

            if (dayInterval < 1)
            {
                return null;
            }

            return Register(new ScheduledEvent {AppID = appID, EventID = eventID, RecurrenceType = RecurrenceType.EveryNumberOfDays, DayInterval = dayInterval, TimeOfDay = time});

        }

        public IScheduledEvent RegisterOneTimeEvent(string appID, EventID eventID, DateTime time)
        {

            return Register(new ScheduledEvent {AppID = appID, EventID = eventID, RecurrenceType = RecurrenceType.OneTimeOnly, ExactTime = time, TimeOfDay = time.TimeOfDay});

        }

        public bool UnregisterEvent(string appID, EventID eventID)
        {

            lock (_Lock)
            {
                if (_Events.RemoveAll(item => item.AppID == appID && item.EventID == eventID) == 0)
                {
                    return false;
                }

                _Store.Save(_Events);
            }

            OnDataChanged();

            return true;

        }

        public IReadOnlyList<IScheduledEvent> GetEvents(string appID)
        {

            lock (_Lock)
            {
                return _Events.Where(item => item.AppID == appID).Select(item => (IScheduledEvent)item.Clone()).ToList().AsReadOnly();
            }

        }

        public void Dispose()
        {

            Stop();
            _Schedulers.TryRemove(_Path, out _);
            _Store.Dispose();

        }

        IScheduledEvent Register(ScheduledEvent scheduledEvent)
        {

            scheduledEvent.CreatedTime = DateTime.Now;

            lock (_Lock)
            {
                _Events.RemoveAll(item => item.AppID == scheduledEvent.AppID && item.EventID == scheduledEvent.EventID);
                _Events.Add(scheduledEvent);
                _Store.Save(_Events);
                _Timer?.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
            }

            OnDataChanged();

            return (IScheduledEvent)scheduledEvent.Clone();

        }

        void OnTimer(object state)
        {

            DateTime now = DateTime.Now;
            List<SchedulerEventArgs> expired = new List<SchedulerEventArgs>();

            lock (_Lock)
            {
                foreach (ScheduledEvent scheduledEvent in _Events.Cast<ScheduledEvent>())
                {
                    DateTime? next = scheduledEvent.GetNextOccurrence();
                    if (next <= now)
                    {
                        scheduledEvent.LastTriggeredTime = now;
                        expired.Add(new SchedulerEventArgs((IScheduledEvent)scheduledEvent.Clone(), next.Value));
                    }
                }

                // a one-time event is done once it has fired
                if (_Events.RemoveAll(item => item.RecurrenceType == RecurrenceType.OneTimeOnly && item.LastTriggeredTime.HasValue) > 0 || expired.Count > 0)
                {
                    try
                    {
                        _Store.Save(_Events);
                    }
                    catch (IOException ex)
                    {
                        _Logger.Error($"Saving the events to {_Path} failed", ex);
                    }
                }
            }

            foreach (SchedulerEventArgs args in expired)
            {
                try
                {
                    EventExpired?.Invoke(this, args);
                }
                catch (Exception ex)
                {
                    _Logger.Error($"Handling event {args.ScheduledEvent.EventID} of {args.ScheduledEvent.AppID} failed", ex);
                }
            }

            lock (_Lock)
            {
                DateTime? next = _Events.Cast<ScheduledEvent>().Select(item => item.GetNextOccurrence()).Where(item => item.HasValue).Min();
                TimeSpan wait = next.HasValue ? next.Value - DateTime.Now : _MaxWait;
                wait = wait < TimeSpan.Zero ? TimeSpan.Zero : wait > _MaxWait ? _MaxWait : wait;
                _Timer?.Change(wait, Timeout.InfiniteTimeSpan);
            }

        }

        void OnDataChanged()
        {

            EventDataChanged?.Invoke(this, new DataChangedEventArgs(ChangeSource.Internal));

        }

    }

}

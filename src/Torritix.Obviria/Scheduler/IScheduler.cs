using System;
using System.Collections.Generic;

namespace Torritix.Obviria.Scheduler
{
    /// <summary>
    /// Contract for scheduling per-appID events and being told when they fire. Each Register method
    /// matches one RecurrenceType: one-time takes an exact DateTime, the others take a local time
    /// of day plus a day interval, weekday or day of month. The monthly day is limited to 1 to 28
    /// so that the day exists in every month, February included; day 31 would fall outside that
    /// range. Register methods return null on failure, so check the result before keeping it as a
    /// reference. A slow EventExpired handler delays every event raised after it. The scheduler is
    /// disposable, so whoever creates it owns its lifetime alongside Start and Stop.
    /// </summary>
    public interface IScheduler : IDisposable
    {
        /// <summary>
        /// Triggered when any one event published by Scheduler has raised.
        /// Scheduler will not publish an event raised until this has done, so be mindful of consumer that take time to consume the event received.
        /// </summary>
        event SchedulerEventHandler EventExpired;

        /// <summary>
        /// Triggered when any registeration happen, either unregister or register event.
        /// </summary>
        event DataChangedEventHandler EventDataChanged;

        /// <summary>
        /// Start Scheduler Service.
        /// </summary>
        /// <returns>true on success</returns>
        bool Start();

        /// <summary>
        /// register to get monthly event
        /// </summary>
        /// <param name="appID">appid of event registrer</param>
        /// <param name="eventID">eventid of event registerer</param>
        /// <param name="day">days of the month. This value must be within the range of 1 to 28.</param>
        /// <param name="time">Specify the time of day (local time) to get event trigger for.</param>
        /// <returns><c>IScheduledEvent</c> object for reference on success. Null on failure.</returns>
        IScheduledEvent RegisterMonthlyEvent(string appID, EventID eventID, int day, TimeSpan time);

        /// <summary>
        /// Register to get weekly event
        /// </summary>
        /// <param name="appID">appid of event registrer</param>
        /// <param name="eventID">eventid of event registerer</param>
        /// <param name="dayOfWeek">Specify the day of the week from System.DayOfWeek</param>
        /// <param name="time">Specify the time of day (local time) to get event trigger for.</param>
        /// <returns><c>IScheduledEvent</c> object for reference on success. Null on failure.</returns>
        IScheduledEvent RegisterWeeklyEvent(string appID, EventID eventID, DayOfWeek dayOfWeek, TimeSpan time);

        /// <summary>
        /// Register to get daily event every number of days at specified time
        /// </summary>
        /// <param name="appID">appid of event registrer</param>
        /// <param name="eventID">eventid of event registerer</param>
        /// <param name="dayInterval">Specify interval of days between each trigger event</param>
        /// <param name="time">Specify the time of day (local time) to get event trigger for.</param>
        /// <returns><c>IScheduledEvent</c> object for reference on success. Null on failure.</returns>
        IScheduledEvent RegisterEveryNumberOfDaysEvent(string appID, EventID eventID, int dayInterval, TimeSpan time);

        /// <summary>
        /// Register to get one time event only
        /// </summary>
        /// <param name="appID">appid of event registrer</param>
        /// <param name="eventID">eventid of event registerer</param>
        /// <param name="time">Specify the time (local time) to get event trigger for.</param>
        /// <returns><c>IScheduledEvent</c> object for reference on success. Null on failure.</returns>
        IScheduledEvent RegisterOneTimeEvent(string appID, EventID eventID, DateTime time);

        /// <summary>
        /// Unregister to event
        /// </summary>
        /// <param name="appID">appid of event registrer</param>
        /// <param name="eventID">eventid of event registerer</param>
        /// <returns>true on success</returns>
        bool UnregisterEvent(string appID, EventID eventID);

        /// <summary>
        /// Get events by appid.
        /// </summary>
        /// <param name="appID">appid of event registrer</param>
        /// <returns>
        /// A read-only list of <c>IScheduledEvent</c> values in the Scheduler that are belong to the caller.
        /// The list will not be null. However, if the caller has no registered events then it will be empty.
        /// </returns>
        IReadOnlyList<IScheduledEvent> GetEvents(string appID);

        /// <summary>
        /// Stop scheduler
        /// </summary>
        /// <returns>true on success</returns>
        bool Stop();
    }
}

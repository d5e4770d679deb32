/*
 * Gives one plugin type its own view of an IScheduler. Every call is forwarded with TPlugin's
 * contract name as the owner key, and results come back wrapped as plugin-side event objects.
 * Expiry notifications pass on only for events whose AppID equals that name, while data-change
 * notifications pass on unfiltered. The constructor subscribes to the scheduler and Dispose
 * unsubscribes. Dispose then also disposes the scheduler unless leaveActive was set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.Scheduler;
using RalveZa.Contract;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public sealed class PluginScheduler<TPlugin> : IPluginScheduler
        where TPlugin : IContract
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type, so each plugin type
        /// computes and keeps its own contract name.
        /// </summary>
        private static readonly string _ContractName;
        /// <summary>
        /// When true, Dispose detaches this wrapper but leaves the underlying scheduler undisposed.
        /// </summary>
        private readonly bool _LeaveActive;
        private readonly IScheduler _Scheduler;

        public event PluginSchedulerEventHandler EventExpired;

        public event PluginDataChangedEventHandler EventDataChanged;

        static PluginScheduler()
        {
            _ContractName = PluginMetadata<TPlugin>.ContractType.Name;
        }

        public PluginScheduler(IScheduler scheduler, bool leaveActive)
        {
            _LeaveActive = leaveActive;
            _Scheduler = scheduler ?? throw new ArgumentNullException("scheduler");

            _Scheduler.EventExpired += Scheduler_EventExpired;
            _Scheduler.EventDataChanged += Scheduler_EventDataChanged;
        }

        public void Dispose()
        {
            // Unhooking first means the scheduler no longer references this instance or raises its
            // events, even when the scheduler itself stays alive.
            _Scheduler.EventExpired -= Scheduler_EventExpired;
            _Scheduler.EventDataChanged -= Scheduler_EventDataChanged;

            if (_LeaveActive)
                return;
            _Scheduler.Dispose();
        }

        public IPluginScheduledEvent RegisterMonthlyEvent(int eventID, int day, TimeSpan time)
        {
            // The int id is cast to EventID, and the lambda receives the contract name from
            // Delegate rather than capturing it.
            return DelegateRegister(contractName => _Scheduler.RegisterMonthlyEvent(contractName, (EventID)eventID, day, time));
        }

        public IPluginScheduledEvent RegisterWeeklyEvent(int eventID, DayOfWeek dayOfWeek, TimeSpan time)
        {
            return DelegateRegister(contractName => _Scheduler.RegisterWeeklyEvent(contractName, (EventID)eventID, dayOfWeek, time));
        }

        public IPluginScheduledEvent RegisterEveryNumberOfDaysEvent(int eventID, int dayInterval, TimeSpan time)
        {
            return DelegateRegister(contractName => _Scheduler.RegisterEveryNumberOfDaysEvent(contractName, (EventID)eventID, dayInterval, time));
        }

        public IPluginScheduledEvent RegisterOneTimeEvent(int eventID, DateTime time)
        {
            return DelegateRegister(contractName => _Scheduler.RegisterOneTimeEvent(contractName, (EventID)eventID, time));
        }

        public bool UnregisterEvent(int eventID)
        {
            // The scheduler's bool is passed through unchanged by the identity translation.
            return Delegate(contractName => _Scheduler.UnregisterEvent(contractName, (EventID)eventID),
                            result => result
                            );
        }

        public IReadOnlyList<IPluginScheduledEvent> GetEvents()
        {
            // Each scheduler event is wrapped, and ToList copies the results into a new list
            // before AsReadOnly, so callers get a read-only list of their own.
            return Delegate(contractName => _Scheduler.GetEvents(contractName),
                            result => result.Select(item => new PluginScheduledEvent(item)).ToList().AsReadOnly()
                            );
        }

        private void Scheduler_EventExpired(object source, SchedulerEventArgs e)
        {
            // Filters by owner: with contract name "X", an expired event whose AppID is "Y" is
            // dropped here.
            if (e.ScheduledEvent.AppID == _ContractName)
            {
                OnEventExpired(new PluginSchedulerEventArgs(e));
            }
        }

        private void Scheduler_EventDataChanged(object source, DataChangedEventArgs e)
        {
            // Unlike expiry, data changes are not filtered by owner, so subscribers see changes
            // for every plugin's events.
            OnEventDataChanged(new PluginDataChangedEventArgs(e));
        }

        private void OnEventExpired(PluginSchedulerEventArgs e)
        {
            // The null-conditional call skips raising when nothing is subscribed.
            EventExpired?.Invoke(this, e);
        }

        private void OnEventDataChanged(PluginDataChangedEventArgs e)
        {
            EventDataChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Shared by the four Register methods: each scheduler event returned is wrapped as a
        /// PluginScheduledEvent.
        /// </summary>
        private IPluginScheduledEvent DelegateRegister(Func<string, IScheduledEvent> execute)
        {
            return Delegate(execute,
                            result => new PluginScheduledEvent(result)
                            );
        }

        private TResult Delegate<TResult, TOriginalResult>(Func<string, TOriginalResult> execute, Func<TOriginalResult, TResult> translate)
        {
            // Runs the scheduler call with this plugin's contract name, then translates its
            // result; every public operation goes through here.
            return translate.Invoke(execute.Invoke(_ContractName));
        }
    }
}

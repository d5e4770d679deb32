/*
 * Exposes a core scheduled event to plugins through the plugin interface. Every property reads the
 * wrapped event each time it is accessed rather than copying values at construction, and the
 * recurrence type is translated to the plugin enum on each read.
 */
using System;
using Torritix.Obviria.Scheduler;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
	internal sealed class PluginScheduledEvent : IPluginScheduledEvent
	{
		public EventID EventID => _ScheduledEvent.EventID;

		/// <summary>
		/// The recurrence type
		/// </summary>
		public PluginRecurrenceType RecurrenceType => _ScheduledEvent.RecurrenceType.Translate();

		public TimeSpan TimeOfDay => _ScheduledEvent.TimeOfDay;
		public DateTime? ExactTime => _ScheduledEvent.ExactTime;
		public int? DayInterval => _ScheduledEvent.DayInterval;
		public int? Day => _ScheduledEvent.Day;
		public DayOfWeek? DayOfWeek => _ScheduledEvent.DayOfWeek;
		public DateTime CreatedTime => _ScheduledEvent.CreatedTime;
		public DateTime? LastTriggeredTime => _ScheduledEvent.LastTriggeredTime;

		public PluginScheduledEvent(IScheduledEvent scheduledEvent)
		{
			_ScheduledEvent = scheduledEvent;
		}

		/// <summary>
		/// Set once in the constructor; every property getter depends on it.
		/// </summary>
		private readonly IScheduledEvent _ScheduledEvent;
	}
}

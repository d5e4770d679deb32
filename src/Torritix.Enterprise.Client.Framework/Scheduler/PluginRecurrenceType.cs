/*
 * Plugin-side recurrence kinds, converted to and from the scheduler's RecurrenceType by
 * RecurrenceTypeEx.
 */
namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public enum PluginRecurrenceType
    {
        OneTimeOnly,

        EveryNumberOfDays,

        Weekly,

        Monthly,
    }
}

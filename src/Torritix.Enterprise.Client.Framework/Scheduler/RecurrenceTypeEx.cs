/*
 * Extension methods converting between the scheduler's RecurrenceType and PluginRecurrenceType in
 * either direction. Both delegate to the same EnumConverter type for that enum pair.
 */
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.Scheduler;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    internal static class RecurrenceTypeEx
    {
        public static PluginRecurrenceType Translate(this RecurrenceType value)
        {
            return EnumConverter<RecurrenceType, PluginRecurrenceType>.Translate(value);
        }

        public static RecurrenceType Translate(this PluginRecurrenceType value)
        {
            return EnumConverter<RecurrenceType, PluginRecurrenceType>.Translate(value);
        }
    }
}

/*
 * Describes a span between two instants that the constructor stores in UTC. Factories build it
 * from a length reaching back from now, from two given dates, or as the widest possible range.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Update
{
    [DataContract(Name = "TimeRange")]
    [Serializable]
    internal struct TimeRange
    {
        [DataMember(Name = "From")]
        public DateTime From { get; private set; }

        [DataMember(Name = "To")]
        public DateTime To { get; private set; }

        private TimeRange(DateTime dateFrom, DateTime dateTo)
        {
            // Local and Unspecified kinds both go through ToUniversalTime, which treats
            // Unspecified as local time.
            From = (dateFrom.Kind == DateTimeKind.Utc) ? dateFrom : dateFrom.ToUniversalTime();
            To = (dateTo.Kind == DateTimeKind.Utc) ? dateTo : dateTo.ToUniversalTime();
        }

        public static TimeRange Last(TimeSpan lastTimeSpan)
        {
            DateTime utcNow = DateTime.UtcNow;
            // Last of one hour at 12:00 UTC gives 11:00 to 12:00 UTC; a span reaching back past
            // DateTime.MinValue makes the subtraction throw.
            return new TimeRange(utcNow - lastTimeSpan, utcNow);
        }

        public static TimeRange Range(DateTime dateFrom, DateTime dateTo)
        {
            return new TimeRange(dateFrom, dateTo);
        }

        public static TimeRange All()
        {
            // Marking the extremes as UTC skips conversion, which could otherwise overflow at the
            // ends of the range.
            return new TimeRange(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc), DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Utc));
        }
    }
}

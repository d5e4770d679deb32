using System;
using System.Numerics;


namespace Torritix.Obviria.Scheduler
{
    /// <summary>
    ///     The number a registrant gives its event; converts to and from <see cref="int" /> (and from an int-based enum).
    /// </summary>
    public struct EventID : IEventID, IEquatable<EventID>
    {

        int _Value;

        public EventID(int value)
        {

            _Value = value;

        }

        public BigInteger Translate()
        {

            return _Value;

        }

        public void Translate(BigInteger bigInteger)
        {

            _Value = (int)bigInteger;

        }

        public bool Equals(EventID other)
        {

            return _Value == other._Value;

        }

        public override bool Equals(object obj)
        {

            return obj is EventID other && Equals(other);

        }

        public override int GetHashCode()
        {

            return _Value;

        }

        public override string ToString()
        {

            return _Value.ToString();

        }

        public static bool operator ==(EventID left, EventID right)
        {

            return left.Equals(right);

        }

        public static bool operator !=(EventID left, EventID right)
        {

            return !left.Equals(right);

        }

        public static implicit operator EventID(int value)
        {

            return new EventID(value);

        }

        public static implicit operator int(EventID value)
        {

            return value._Value;

        }

        public static explicit operator EventID(Enum value)
        {

            return new EventID(Convert.ToInt32(value));

        }

    }

}

using System;
using System.Runtime.Serialization;


namespace Torritix.Obviria.FrameworkCore
{
    /// <summary>
    ///     A value that may be absent; <c>default</c> is an invalid (absent) optional.
    /// </summary>
    [Serializable]
    [DataContract(Name = "OptionalOf{0}")]
    public struct Optional<T>
    {

        [DataMember(Name = "IsValid")]
        public bool IsValid { get; private set; }

        [DataMember(Name = "Value")]
        public T Value { get; private set; }

        public bool HasValue => IsValid;

        public Optional(T value)
        {

            IsValid = true;
            Value = value;

        }

        public static implicit operator Optional<T>(T value)
        {

            return new Optional<T>(value);

        }

        public static explicit operator T(Optional<T> optional)
        {

            return optional.Value;

        }

        public override string ToString()
        {

            return IsValid ? Value?.ToString() : string.Empty;

        }

    }

}

using Torritix.Obviria.FrameworkCore;
using Serialize.Linq.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace RalveZa.Contract.Notification
{
    /// <summary>
    /// Provides a simple "name = value" pair containing a notification argument.
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "NotificationArgument")]
    public sealed class NotificationArgument
    {
        /// <summary>
        /// The argument name.
        /// </summary>
        [DataMemberAttribute(Name = "Name")]
        public string Name { get; }

        /// <summary>
        /// The value associated with the argument name.
        /// </summary>
        [DataMemberAttribute(Name = "Value")]
        public object Value { get; }

        /// <summary>
        /// Initializes a new <see cref="NotificationArgument"/> with the specified name and value.
        /// </summary>
        /// <param name="name">The notification argument name.</param>
        /// <param name="value">The notification argument value.</param>
        public NotificationArgument(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Returns the hash code for this <see cref="NotificationArgument"/>.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            return ObjectEx.CombineHashCode(Name, Value);
        }

        /// <summary>
        /// Indicates whether this <see cref="NotificationArgument"/> is equal to another object.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>A Boolean value indicating whether the values are equal.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as NotificationArgument;
            return (other != null) && Name == other.Name && Equals(Value, other.Value);
        }

        /// <summary>
        /// Returns a string representation of this <see cref="NotificationArgument"/>.
        /// </summary>
        /// <returns>The string value "<i>Name</i>: "<i>Value</i>"".</returns>
        public override string ToString()
        {
            var valueString = Value?.ToString() ?? "<null>";
            return Name + ": \"" + valueString + "\"";
        }
    }

    /// <summary>
    /// Provides extension methods to simplify managing collections of notification arguments.
    /// </summary>
    public static class NotificationArgumentList
    {
        /// <summary>
        /// Adds a new <see cref="NotificationArgument"/> to this list.
        /// </summary>
        /// <param name="list">This <see cref="IList{T}"/> instance.</param>
        /// <param name="name">The name of the argument to add.</param>
        /// <param name="value">The value associated with the argument name.</param>
        public static void Add(this IList<NotificationArgument> list, string name, object value)
        {
            list.Add(new NotificationArgument(name, value));
        }
    }
}

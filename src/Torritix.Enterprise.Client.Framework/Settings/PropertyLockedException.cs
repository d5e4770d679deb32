using System;
using System.Diagnostics.CodeAnalysis;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Represents the exception thrown when changes to the locked settings property not allowed.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class PropertyLockedException : SettingsException
    {
        /// <summary>
        /// Initializes new instance of the <see cref="PropertyLockedException" /> exception.
        /// </summary>
        public PropertyLockedException() { }

        /// <summary>
        /// Initializes new instance of the <see cref="PropertyLockedException" /> exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public PropertyLockedException(string message) : base(message) { }

        /// <summary>
        /// Initializes new instance of the <see cref="PropertyLockedException" /> exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception which causes the current exception.</param>
        public PropertyLockedException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Creates new instance of the <see cref="PropertyLockedException" /> exception with predefined message.
        /// </summary>
        /// <param name="name">The name of the property which is causing the exception.</param>
        /// <returns>The new instance of the <see cref="PropertyLockedException" /> exception.</returns>
        public static PropertyLockedException Create(SettingsName name)
        {
            // The message embeds the name through string.Format, so its text is whatever
            // SettingsName.ToString produces. Callers that catch SettingsException also catch this
            // type.
            return new PropertyLockedException(string.Format("Settings property \"{0}\" is locked and cannot be changed", name));
        }
    }
}

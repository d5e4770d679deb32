using System;
using System.Diagnostics.CodeAnalysis;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Represents the exception thrown when privileged access to internal settings properties denied.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class InternalPropertyException : SettingsException
    {
        /// <summary>
        /// Initializes the new instance of the <see cref="InternalPropertyException" /> exception.
        /// </summary>
        public InternalPropertyException() { }

        /// <summary>
        /// Initializes the new instance of the <see cref="InternalPropertyException" /> exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public InternalPropertyException(string message) : base(message) { }

        /// <summary>
        /// Initializes the new instance of the <see cref="InternalPropertyException" /> exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public InternalPropertyException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Creates the new instance of the <see cref="InternalPropertyException" /> exception with predefined message.
        /// </summary>
        /// <param name="name">The name of the property that causes the exception.</param>
        /// <returns>The new instance of the <see cref="InternalPropertyException" /> exception.</returns>
        public static InternalPropertyException Create(SettingsName name)
        {
            // The message embeds the name through string.Format, so its text is whatever
            // SettingsName.ToString produces. Callers that catch SettingsException also catch this
            // type.
            return new InternalPropertyException(string.Format("Access to internal settings property \"{0}\" is denied", name));
        }
    }
}

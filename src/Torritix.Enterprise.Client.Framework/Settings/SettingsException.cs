using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Represents the exception created by error in the API.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SettingsException : Exception
    {
        /// <summary>
        /// Initializes new instance of the SettingsException exception.
        /// </summary>
        public SettingsException() { }

        /// <summary>
        /// Initializes new instance of the SettingsException exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public SettingsException(string message) : base(message) { }

        /// <summary>
        /// Initializes new instance of the SettingsException exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">Inner exception which is causing the current exception.</param>
        public SettingsException(string message, Exception innerException) : base(message, innerException) { }
    }
}

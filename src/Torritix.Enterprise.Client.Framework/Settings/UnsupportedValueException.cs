using System;
using System.Diagnostics.CodeAnalysis;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Thrown when the value is not supported.  It can be caused by the value not being in the supported values list or not matching the settings' type (for example, string for a numeric setting)
	/// </summary>
	/// <seealso cref="Torritix.Enterprise.Client.Framework.Settings.SettingsException" />
	[ExcludeFromCodeCoverage]
	public sealed class UnsupportedValueException : SettingsException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnsupportedValueException"/> class.
		/// </summary>
		public UnsupportedValueException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UnsupportedValueException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public UnsupportedValueException(String message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UnsupportedValueException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		public UnsupportedValueException(String message, Exception innerException) : base(message, innerException)
		{
		}
	}
}

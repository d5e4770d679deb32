using System.ComponentModel;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Class ValueChangingEventArgs.
	/// Implements the <see cref="CancelEventArgs" />
	/// </summary>
	/// <seealso cref="System.EventArgs" />
	/// <seealso cref="CancelEventArgs" />
	public class ValueChangingEventArgs : CancelEventArgs
	{
		#region Properties
		/// <summary>
		/// The name
		/// </summary>
		public SettingsName Name { get; }

		/// <summary>
		/// From value
		/// </summary>
		public object ValueFrom { get; }

		/// <summary>
		/// To value
		/// </summary>
		public object ValueTo { get; }
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueChangingEventArgs"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="valueFrom">The value from.</param>
		/// <param name="valueTo">The value to.</param>
		internal ValueChangingEventArgs(SettingsName name, object valueFrom, object valueTo)
		{
			// Cancel is inherited from CancelEventArgs and starts false. Handlers may set it. The
			// constructor is internal, and values are stored as given and may be null.
			Name = name;
			ValueFrom = valueFrom;
			ValueTo = valueTo;
		}
	}
}

using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Holds a settings item
	/// </summary>
	public sealed class ProxySettingsItem
	{
		#region Properties

		/// <summary>
		/// The name of the item
		/// </summary>
		/// <value>The name.</value>
		public SettingsName Name { get; }

		/// <summary>
		/// The set value delegate
		/// </summary>
		private readonly SetProxyValueDelegate _SetValue;

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>System.Object.</returns>
		public object GetValue()
		{
			// The item holds no value of its own. Reads and writes go to whoever supplied the
			// delegates. Delegates are not checked at construction, so a null one fails only when
			// invoked.
			return _GetValue();
		}

		/// <summary>
		/// The get value delegate
		/// </summary>
		private readonly GetProxyValueDelegate _GetValue;

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Result.</returns>
		public Result SetValue(object value)
		{
			return _SetValue(value);
		}

		/// <summary>
		/// Determines whether the specified name is active.
		/// </summary>
		/// <returns><c>true</c> if the specified name is active; otherwise, <c>false</c>.</returns>
		public bool IsActive()
		{
			// Constructors without an isActive argument pass () => true, so such items always
			// report active.
			return _IsActive();
		}

		/// <summary>
		/// Indicates if the item value is active relative to other items.  Called when other item is set and plugin is notified.
		/// Optional, if not specified, item is always considered as Active.
		/// </summary>
		private readonly IsActivePropertyDelegate _IsActive;

		/// <summary>
		/// The item's metadata
		/// </summary>
		/// <value>The metadata.</value>
		public SettingsMetadata Metadata
		{
			// Only code in this assembly can replace the metadata. Other callers can only read it.
			get; internal set;
		}

		#endregion

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="ProxySettingsItem"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="setValue">The set value.</param>
		/// <param name="getValue">The get value.</param>
		/// <param name="metadata">The metadata.</param>
		public ProxySettingsItem(SettingsName name, SimpleSetProxyValueDelegate setValue, GetProxyValueDelegate getValue, SettingsMetadata metadata)
		: this(name, setValue, getValue, () => true, metadata)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxySettingsItem"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="setValue">The set value.</param>
		/// <param name="getValue">The get value.</param>
		/// <param name="metadata">The metadata.</param>
		public ProxySettingsItem(SettingsName name, SetProxyValueDelegate setValue, GetProxyValueDelegate getValue, SettingsMetadata metadata) :
			this(name, setValue, getValue, () => true, metadata)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxySettingsItem"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="setValue">The set value.</param>
		/// <param name="getValue">The get value.</param>
		/// <param name="isActive">The is active.</param>
		/// <param name="metadata">The metadata.</param>
		public ProxySettingsItem(SettingsName name, SimpleSetProxyValueDelegate setValue, GetProxyValueDelegate getValue, IsActivePropertyDelegate isActive, SettingsMetadata metadata)
		{
			Name = name;
			// The simple setter is wrapped so that it always reports Success once it returns. Any
			// exception from setValue passes through uncaught.
			_SetValue = value =>
			{
				setValue(value);
				return SettingsChangeResult.Success();
			};
			_GetValue = getValue;
			_IsActive = isActive;
			Metadata = metadata;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxySettingsItem"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="setValue">The set value.</param>
		/// <param name="getValue">The get value.</param>
		/// <param name="isActive">The is active.</param>
		/// <param name="metadata">The metadata.</param>
		public ProxySettingsItem(SettingsName name, SetProxyValueDelegate setValue, GetProxyValueDelegate getValue, IsActivePropertyDelegate isActive, SettingsMetadata metadata)
		{
			Name = name;
			// Here the setter's own Result is returned unchanged to SetValue callers.
			_SetValue = setValue;
			_GetValue = getValue;
			_IsActive = isActive;
			Metadata = metadata;
		}

		#endregion
	}
}

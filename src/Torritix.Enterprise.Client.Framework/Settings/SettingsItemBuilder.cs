/*
 * Turns persistent items, proxy items or raw values into SettingsItem objects that carry both raw
 * and display values. Persistent items work out their value and flags by calling their functions
 * with a modifier context. Proxy items supply their stored value and metadata directly. Both
 * routes end in the general Create, which picks localization by owner and adds the builder's
 * contract name in front of names that start with a different non-empty part. It also maps the
 * value and supported values through the localization value map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Torritix.Enterprise.Client.Framework.Communication;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Builds settings item
	/// </summary>
	public class SettingsItemBuilder
	{
		#region Private Read-only Fields

		private readonly IAggregatedSettings _AggregatedSettings;
		private readonly string _ContractName;
		private readonly ISettingsLocalization _CentralLocalization;
		private readonly ISettingsLocalization _CustomLocalization;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SettingsItemBuilder class
		/// </summary>
		/// <param name="aggregatedSettings">Aggregated settings instance</param>
		public SettingsItemBuilder(IAggregatedSettings aggregatedSettings, string contractName, ISettingsLocalization settingsLocalization = null)
		{
			this._AggregatedSettings = aggregatedSettings;
			this._ContractName = contractName;

			// The central localization is always present; the custom one may be null, so it is
			// reached with ?. below.
			this._CentralLocalization = new SettingsLocalization();
			this._CustomLocalization = settingsLocalization;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Builds the settings item from the specified persistent item
		/// </summary>
		/// <param name="persistentItem">Persistent item</param>
		/// <returns>Settings item</returns>
		internal SettingsItem Create(PersistentSettingsItem persistentItem)
		{
			// The context gives each item function access to the aggregated settings and to the
			// item itself.
			var context = new SettingsModifierContext(this._AggregatedSettings, persistentItem);

			return this.Create(SettingsOwner.Plugin,
				persistentItem.Name,
				Execute(() => persistentItem.ValueFunction(context), "ValueFunction"),
				persistentItem.Metadata.Description,
				persistentItem.Metadata.SupportedValues,
				Execute(() => persistentItem.Metadata.IsReadOnlyFunction(context), "IsReadOnlyFunction"),
				Execute(() => persistentItem.Metadata.IsInternalFunction(context), "IsInternalFunction"),
				Execute(() => persistentItem.Metadata.IsLockedFunction(context), "IsLockedFunction"));
		}

		/// <summary>
		/// Builds the settings item from the specified proxy item
		/// </summary>
		/// <param name="proxyItem">Proxy item</param>
		/// <returns>Settings item</returns>
		public SettingsItem Create(ProxySettingsItem proxyItem)
		{
			return this.Create(SettingsOwner.Framework,
				proxyItem.Name,
				proxyItem.GetValue(),
				proxyItem.Metadata.Description,
				proxyItem.Metadata.SupportedValues,
				proxyItem.Metadata.IsReadOnly,
				proxyItem.Metadata.IsInternal,
				proxyItem.Metadata.IsLocked);
		}

		public SettingsItem Create(SettingsOwner owner, SettingsName name, object value, string description, string[] supportedValues, bool isReadOnly, bool isInternal, bool isLocked )
		{
			if (name.IsEmpty)
			{
				throw new ArgumentException("Settings name must not be empty", nameof(name));
			}

			LocalizedSettingsItem localizedSettingsItem;
			switch (owner)
			{
				case SettingsOwner.Plugin:
					// Plugin settings try the central localization first and fall back to the
					// custom one. Framework settings use only the custom one.
					localizedSettingsItem = this._CentralLocalization.Get(name) ?? this._CustomLocalization?.Get(name);
					break;
				case SettingsOwner.Framework:
					localizedSettingsItem = this._CustomLocalization?.Get(name);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(owner), owner, null);
			}

			string contractName = name[0];
			// Names with an empty first part, or one that already equals the builder's contract
			// name, are kept as they are. Any other name gets the contract name added in front of
			// the whole name.
			if ((contractName != string.Empty) && (contractName != this._ContractName))
			{
				// Update the settings with contract name as their own
				name = new SettingsName(this._ContractName, name);
			}

			string localizedName;
			string localizedDescription;
			string valueString;
			IEnumerable<string> localizedSupportedValues;
			if (localizedSettingsItem != null)
			{
				localizedName = localizedSettingsItem.Name;
				localizedDescription = localizedSettingsItem.Description;
				// With a value map, the value's string form is looked up and passes through
				// unchanged if it is missing. For example, map {"1": "On"} shows 1 as "On" and 2
				// as "2".
				valueString = value != null ? (localizedSettingsItem.ValueMap != null ? Map(value) : value.ToString()) : null;
				localizedSupportedValues = localizedSettingsItem.ValueMap != null ? supportedValues?.Select(Map) : supportedValues?.Select(item => item.ToString());
			}
			else
			{
				// Without localization, the display name is the name itself and the display
				// description is the raw description.
				localizedName = name;
				valueString = value != null ? value.ToString() : null;
				localizedDescription = description;
				localizedSupportedValues = supportedValues?.Select(item =>
				{
					return item?.ToString();
				});
			}

			return new SettingsItem(owner,
						new DisplayableValue<SettingsName>(name, localizedName),
						new DisplayableValue<object>(value, valueString),
						new SettingsItemMetadata(new DisplayableValue<string>(description, localizedDescription),
							supportedValues != null ? supportedValues.Zip(localizedSupportedValues, (left, right) => new DisplayableValue<string>(left, right)).ToArray() : null,
							isReadOnly,
							isInternal,
							isLocked)
						);

			string Map(object val)
			{
				return localizedSettingsItem.ValueMap.TryGetValue(val.ToString(), out string result) ? result : val.ToString();
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Runs the item function inside a RequestContext. Any exception breaks into an attached
		/// debugger and is then rethrown unchanged.
		/// </summary>
		private T Execute<T>(Func<T> method, string functionName)
		{
			T value = default(T);

			try
			{
				using (RequestContext.Create())
				{
					value = method();
				}
			}
			catch (Exception)
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				throw;
			}

			return value;
		}

		#endregion
	}
}

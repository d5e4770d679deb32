/*
 * Serves plugin settings requests from a static Config<TSettings> object. OnCreate binds that
 * config type to an XML file named after the contract and the settings type. Set, metadata and get
 * requests map the settings name to a config path; they return null when the name does not map or
 * the path does not exist. The lifecycle hooks forward to the SettingsProxy of the same type
 * around the base calls.
 */
using System;
using System.Text;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.IO;
using Torritix.Obviria.Logger;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Class StaticSettingsHandler.
	/// </summary>
	public sealed class StaticSettingsHandler<TSettings> : SettingsRequestHandler where TSettings : Config<TSettings>, IConfig, new()
	{
		#region Initialization

		/// <summary>
		/// Controls TranslateName. When true, the default, a name is used as the config path as it
		/// stands; when false, the name must begin with the settings type's name.
		/// </summary>
		private readonly bool _SkipRootClassName;

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticSettingsHandler{TSettings}" /> class.
		/// </summary>
		/// <param name="skipRootClassName">if set to <c>true</c> [skip root class name].</param>
		public StaticSettingsHandler(Boolean skipRootClassName = true)
		{
			_SkipRootClassName = skipRootClassName;
		}
		#endregion

		#region Implementation

		/// <summary>
		/// Called when the framework is created.  Derived class can override this method to inspect aggregator
		/// </summary>
		/// <param name="aggregator">The aggregator.</param>
		protected internal override void OnCreate(IPluginSettingsAggregator aggregator)
		{
			base.OnCreate(aggregator);

			// Builds the file name from the contract name without one leading "I", whatever
			// follows it, plus the settings type name. For example, contract "IUpdater" with type
			// "NetSettings" gives "Updater.NetSettings.cfg".
			string contractName = aggregator.ContractName;
			StringBuilder configFileName = new StringBuilder();
			configFileName.Append(contractName.StartsWith("I") ? contractName.Substring(1) : contractName);
			configFileName.Append('.');
			configFileName.Append(typeof(TSettings).Name);
			configFileName.Append(".cfg");

			string configFilePath = ApplicationData.GetLocalPathName(configFileName.ToString());
			ConfigManager.Configure(typeof(TSettings), new FirstReadLastWriteSelector(new XmlFileStorage(configFilePath)), true);
		}

		/// <summary>
		/// The proxy is told before the base handler on adding, while on removing the base handler
		/// runs first, so the proxy calls wrap the base work.
		/// </summary>
		protected internal override void OnAdding(IPluginSettingsAggregator aggregator)
		{
			SettingsProxy<TSettings>.OnAdding();
			base.OnAdding(aggregator);
		}

		protected internal override void OnAdded(IPluginSettingsAggregator aggregator)
		{
			SettingsProxy<TSettings>.OnAdded();
			base.OnAdded(aggregator);
		}

		protected internal override void OnRemoving(IPluginSettingsAggregator aggregator)
		{
			base.OnRemoving(aggregator);
			SettingsProxy<TSettings>.OnRemoving();
		}

		protected internal override void OnRemoved(IPluginSettingsAggregator aggregator)
		{
			base.OnRemoved(aggregator);
			SettingsProxy<TSettings>.OnRemoved();
		}

		protected internal override Result OnSetValue(SettingsName name, object value)
		{
			Path<Dot>? path = TranslateName(name);
			if (path != null && Config<TSettings>.Exists(path.Value))
			{
				// A SetValue return that is not a Result, including null, is reported as success.
				Result result = Config<TSettings>.SetValue(path.Value, value) as Result;
				return result ?? SettingsChangeResult.Success();
			}

			return null;
		}

		protected internal override Result OnSetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
		{
			Path<Dot>? path = TranslateName(name);
			if (path != null && Config<TSettings>.Exists(path.Value))
			{
				// The cast throws InvalidCastException if the stored metadata is not a
				// SettingsMetadata. Update then builds a new metadata object from the stored one
				// and the incoming values, and that new object is what gets saved.
				SettingsMetadata itemMetadata = (SettingsMetadata) Config<TSettings>.GetMetadata(path.Value);
				Result result = Config<TSettings>.SetMetadata(path.Value, itemMetadata.Update(metadata)) as Result;
				return result ?? SettingsChangeResult.Success();
			}

			return null;
		}

		protected internal override SettingsItem OnGetItem(SettingsName name)
		{
			Path<Dot>? path = TranslateName(name);
			if (path != null && Config<TSettings>.Exists(path.Value))
			{
				object value = Config<TSettings>.GetValue(path.Value);
				ConfigMetadata metadata = Config<TSettings>.GetMetadata(path.Value);
				// Only SettingsMetadata carries the description, supported values and flags that
				// the item builder needs, so any other metadata type is rejected with an
				// ArgumentException.
				if (metadata is SettingsMetadata itemMetadata)
				{
					return SettingsItemBuilder.Create(SettingsOwner.Plugin, name, value, itemMetadata.Description, itemMetadata.SupportedValues, itemMetadata.IsReadOnly, itemMetadata.IsInternal, itemMetadata.IsLocked);
				}

				throw new ArgumentException("\"" + metadata.GetType().FullName + "\" type does not match expected \"" + typeof(SettingsMetadata).FullName + "\" config metadata type");
			}

			return null;
		}

		protected internal override System.Collections.Generic.IReadOnlyList<SettingsItem> OnGetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
		{
			System.Collections.Generic.List<SettingsItem> itemList = new System.Collections.Generic.List<SettingsItem>();

			// A null filter is replaced with one that accepts everything, so the exporter never
			// has to check for null.
			if (metadataFilter == null)
			{
				metadataFilter = item => true;
			}

			SettingsExporter exporter = new SettingsExporter(pattern, metadataFilter, SettingsItemBuilder, itemList, _SkipRootClassName);
			// The exporter fills itemList as a side effect of Export, so the list is complete only
			// after this call returns.
			ConfigManager.Export(typeof(TSettings), exporter, true);

			return itemList;
		}

		private Path<Dot>? TranslateName(SettingsName name)
		{
			if (_SkipRootClassName)
			{
				// The root class name is skipped
				return new Path<Dot>(name);
			}
			else if (name.PartCount > 0 && typeof(TSettings).Name == name.FirstPart)
			{
				// Drops the root part, comparing it to the type name ordinally and with case. For
				// example, with TSettings named "NetSettings", "NetSettings.Proxy.Host" becomes
				// "Proxy.Host"; a name with another first part, or with no parts, gets null.
				return new Path<Dot>(name).Subpath(1);
			}
			return null;
		}

		#endregion

		#region Private Methods and Properties

		private static readonly ILog _Logger = LogManager.GetLogger(typeof(StaticSettingsHandler<TSettings>));

		#endregion
	}
}

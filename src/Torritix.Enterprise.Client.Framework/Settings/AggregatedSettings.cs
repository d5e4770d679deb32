using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.ObjectExtension;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Extension;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Settings aggregation based on persistent storage and plugin sources
	/// </summary>
	public sealed class AggregatedSettings : IAggregatedSettings
	{
		#region Private Fields

		private readonly IAgent _Agent;
		private readonly ISettingsStorage _Storage;
		private readonly SettingsItemBuilder _SettingsItemBuilder;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of AggregatedSettings class based on the specified agent context
		/// </summary>
		/// <param name="agent">Agent context</param>
		public AggregatedSettings(IAgent agent)
		{
			_Agent = agent;
			_Storage = new MemorySettingsStorage(this);
			_SettingsItemBuilder = new SettingsItemBuilder(this, null);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// [Plugin Provider] Sets the value to the specified settings name.
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <param name="value">Value associated with the settings name.</param>
		/// <returns>Settings change result</returns>
		public Result SetValue(SettingsName name, object value)
		{
			return this.Execute(name,
				settings => settings.SetValue(name.SubName(1), value),
				() => _Storage.SetValue(name, value));
		}

		/// <summary>
		/// [Plugin Provider] Sets the metadata to the specified settings name.
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <param name="metadata">Metadata associated with the settings name.</param>
		/// <returns>Settings change result</returns>
		public Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
		{
			return this.Execute(name,
				settings => settings.SetMetadata(name.SubName(1), metadata),
				() => _Storage.SetMetadata(name, metadata));
		}

		/// <summary>
		/// Gets the value associated with the specified settings name.
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <returns>Value associated with the settings name</returns>
		public object GetValue(SettingsName name)
		{
			return this.GetItem(name)?.Value.Invariant;
		}

		/// <summary>
		/// Gets the settings item associated with the specified settings name.
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <returns>Settings item associated with the settings name or null</returns>
		public SettingsItem GetItem(SettingsName name)
		{
			return this.Execute(name,
				settings => settings.GetItem(name.SubName(1)),
				() => _SettingsItemBuilder.Create(_Storage.GetItem(name)));
		}

		/// <summary>
		/// Gets list of settings items
		/// </summary>
		/// <returns>List of settings items</returns>
		public IReadOnlyList<SettingsItem> GetItemList()
		{
			return this.GetItemList("*");
		}

		/// <summary>
		/// Gets list of settings items by specified pattern
		/// </summary>
		/// <param name="pattern">Name pattern</param>
		/// <returns>List of settings items</returns>
		public IReadOnlyList<SettingsItem> GetItemList(string pattern)
		{
			return this.GetItemList(pattern, null);
		}

		/// <summary>
		/// Gets list of settings items by specified pattern and metadata filter
		/// </summary>
		/// <param name="pattern">Name pattern</param>
		/// <param name="metadataFilter">Metadata filter</param>
		/// <returns>List of settings items</returns>
		public IReadOnlyList<SettingsItem> GetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
		{
			var settingsArray = this._Agent.FindPluginsByType(typeof(IPluginSettings)).Cast<IPluginSettings>().ToList();
			var foundTuple = (from plugin in settingsArray
							  from subItem in plugin.GetType().GetInterfaces().Where(ContractManager.Contains)
							  let prefix = subItem.Name + "."
							  where pattern.StartsWith(prefix)
							  select new { Plugin = plugin, Prefix = prefix }).FirstOrDefault();

			if (foundTuple != null)
			{
				var subPattern = pattern.Substring(foundTuple.Prefix.Length);
				return foundTuple.Plugin.GetItemList(subPattern, metadataFilter);
			}

			return
				settingsArray.SelectMany(item => item.GetItemList(pattern, metadataFilter),
					(plugin, settingsItem) => settingsItem)
					.Distinct(new PluginSettingsItemComparer())
					.ToList()
					.AsReadOnly();
		}

		#endregion

		#region Private Methods
		/// <summary>
		///     <para>[Plugin Consumer] Executes the corresponding action based on the settings name associated plugin provider.</para>
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <param name="pluginAction">Active plugin settings action</param>
		/// <param name="generalAction">Default action</param>
		/// <exception cref="ArgumentException">The specified settings name does not follow convention.</exception>
		/// <exception cref="PluginSettingsMissingException">The contract associated with the settings name can not be found or does not support the <see cref="IPluginSettings" /> interface.</exception>
		private void Execute(SettingsName name, Action<IPluginSettings> pluginAction, Action generalAction)
		{
			this.Execute(name, pluginAction.Default<IPluginSettings, bool>(), generalAction.Default<bool>());
		}

		/// <summary>
		///     <para>[Plugin Consumer] Executes the corresponding action based on the settings name associated plugin provider.</para>
		/// </summary>
		/// <typeparam name="TResult">Return type of the action</typeparam>
		/// <param name="name">Settings name</param>
		/// <param name="pluginAction">Active plugin settings action</param>
		/// <param name="generalAction">Default action</param>
		/// <returns>Value returned from the action</returns>
		/// <exception cref="ArgumentException">The specified settings name does not follow convention.</exception>
		/// <exception cref="PluginSettingsMissingException">The contract associated with the settings name can not be found or does not support the <see cref="IPluginSettings" /> interface.</exception>
		private TResult Execute<TResult>(SettingsName name, Func<IPluginSettings, TResult> pluginAction, Func<TResult> generalAction)
		{
			this.ValidateName(ref name);
			string contractName = name[0];
			if (contractName != string.Empty)
			{
				var pluginSettings = this.FindPluginSettings(contractName);
				return pluginAction(pluginSettings);
			}
			return generalAction();
		}

		/// <summary>
		/// Validates name and sets the default information if needed
		/// </summary>
		/// <param name="name">Name</param>
		/// <exception cref="ArgumentException">Supplied name is empty</exception>>
		private void ValidateName(ref SettingsName name)
		{
			if (name.PartCount == 0)
			{
				throw new ArgumentException("Name must not be empty");
			}
		}

		/// <summary>
		///     Finds plugin provider for specified contract name
		/// </summary>
		/// <param name="contractName">Contract name</param>
		/// <returns>Plugin settings provider</returns>
		/// <exception cref="PluginSettingsMissingException">The contract associated with the settings name can not be found or does not support the <see cref="IPluginSettings" /> interface.</exception>
		private IPluginSettings FindPluginSettings(string contractName)
		{
			return _Agent.FindPluginByContractName(contractName, true) as IPluginSettings ??
				throw new PluginSettingsMissingException($"\"{contractName}\" contract implementer does not implement \"IPluginSettings\"");
		}
		#endregion

		#region Nested Types

		private sealed class PluginSettingsItemComparer : IEqualityComparer<SettingsItem>
		{
			#region IEqualityComparer<SettingsItem> Members

			public bool Equals(SettingsItem x, SettingsItem y)
			{
				return Equals(x?.Name, y?.Name);
			}

			public int GetHashCode(SettingsItem obj)
			{
				if (obj == null)
				{
					return 0;
				}
				return obj.Name.GetHashCode();
			}

			#endregion
		}

		#endregion
	}
}

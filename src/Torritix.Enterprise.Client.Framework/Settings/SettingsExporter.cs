/*
 * Collects settings that match a name wildcard and a metadata filter into a list supplied by the
 * caller, acting as an IConfigExporter. The config walker calls EnterScope, Add and ExitScope in
 * nested order. _ScopeName holds the current path, and Add joins it with the property name,
 * optionally dropping the first part, before matching. Each match is built through
 * SettingsItemBuilder with the Plugin owner and appended to the list. Start and Finish do nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Transform;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Implements config export interface for obtaining the current settings based on name pattern.
	/// </summary>
	public sealed class SettingsExporter : IConfigExporter
	{
		#region Read-only Fields

		private readonly Regex _PatternRegex;
		private readonly Predicate<SettingsBaseItemMetadata> _MetadataFilter;
		private readonly SettingsItemBuilder _SettingsItemBuilder;
		private readonly List<SettingsItem> _ItemList;
		private readonly bool _SkipRootClassName;

		#endregion

		#region Fields
		private SettingsName _ScopeName;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SettingsExporter class
		/// </summary>
		/// <param name="pattern">Name pattern</param>
		/// <param name="metadataFilter">Metadata filter</param>
		/// <param name="itemBuilder">Settings item builder</param>
		/// <param name="itemList">List storing the resulted settings</param>
		/// <param name="skipRootClassName">Skip the root class name from the name</param>
		public SettingsExporter(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter, SettingsItemBuilder itemBuilder, List<SettingsItem> itemList, bool skipRootClassName = true)
		{
			if (pattern == null)
			{
				throw new ArgumentNullException(nameof(pattern));
			}
			if (pattern == string.Empty)
			{
				throw new ArgumentException("Name pattern must not be empty");
			}
			if (metadataFilter == null)
			{
				throw new ArgumentNullException(nameof(metadataFilter));
			}
			if (itemBuilder == null)
			{
				throw new ArgumentNullException(nameof(itemBuilder));
			}
			if (itemList == null)
			{
				throw new ArgumentNullException(nameof(itemList));
			}

			// Uses the same wildcard rule as ProxySettingsHandler: '*' matches one or more
			// characters, '?' matches exactly one, and the whole name must match.
			string suffix = "^" + Regex.Escape(pattern).Replace(@"\*", ".+?").Replace(@"\?", ".") + "$";
			this._PatternRegex = new Regex(suffix, RegexOptions.Compiled);
			this._MetadataFilter = metadataFilter;
			this._SettingsItemBuilder = itemBuilder;
			this._ItemList = itemList;
			this._SkipRootClassName = skipRootClassName;
		}

		#endregion

		#region IConfigExporter Members

		public void Start()
		{
		}

		public void EnterScope(string scopeName)
		{
			// Each scope adds one part to the end of the current path.
			_ScopeName = new SettingsName(_ScopeName, scopeName);
		}

		public void Add(string propertyName, Type valueType, object propertyValue, bool isDefault, ConfigMetadata configMetadata)
		{
			// Only SettingsMetadata is accepted; any other metadata type makes Add throw
			// ArgumentException.
			var metadata = configMetadata as SettingsMetadata;
			if (metadata != null)
			{
				// With skipping on, the first part of the scope path is dropped. For example,
				// scopes "App" then "Net" with property "Port" give "Net.Port", or "App.Net.Port"
				// with skipping off.
				SettingsName fullScopeName = new SettingsName(_SkipRootClassName ? _ScopeName.TrimStart().SubName(1) : _ScopeName.TrimStart(), propertyName)
					.TrimStart();

				if (_PatternRegex.Match(fullScopeName).Success && _MetadataFilter(metadata.ToSettingsBaseItemMetadata()))
				{
					SettingsItem item = _SettingsItemBuilder.Create(SettingsOwner.Plugin,
						fullScopeName,
						propertyValue,
						metadata.Description,
						metadata.SupportedValues,
						metadata.IsReadOnly,
						metadata.IsInternal,
						metadata.IsLocked);

					this._ItemList.Add(item);
				}
			}
			else
			{
				throw new ArgumentException($"\"{configMetadata.GetType().FullName}\" type does not match expected \"{typeof(SettingsMetadata).FullName}\" config metadata type");
			}
		}

		public void ExitScope(string scopeName)
		{
			// Drops the last part and ignores scopeName, so every ExitScope must pair with an
			// earlier EnterScope.
			_ScopeName = _ScopeName.SubName(0, _ScopeName.PartCount - 1);
		}

		public void Finish()
		{
		}
		#endregion
	}
}

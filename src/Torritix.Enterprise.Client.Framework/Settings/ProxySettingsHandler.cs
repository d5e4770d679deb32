/*
 * Serves value, metadata and listing requests for a fixed set of proxy settings items looked up by
 * name, and keeps metadata changes in an XML file under local application data. OnAdded must run
 * first: it builds the file name from the aggregator's contract name, merges any saved metadata
 * into the items or starts an empty document, and creates the delayed saver. OnSetMetadata edits
 * the shared XDocument under a lock on that document and starts the delayed save. The save takes a
 * copy under the same lock and writes it through a temporary file. OnRemoved cancels a pending
 * save and clears the file paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.Serialization;
using Torritix.Obviria.FrameworkCore.Threading;
using Torritix.Obviria.Logger;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Proxy settings handler for plugin settings aggregation 
	/// </summary>
	public class ProxySettingsHandler : SettingsRequestHandler
	{
		#region Private Static Fields

		private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProxySettingsHandler));
		/// <summary>
		/// Delay passed to DelayedSave.Start after each metadata change, before the document is
		/// written to disk.
		/// </summary>
		private static readonly TimeSpan SAVE_DELAY = TimeSpan.FromSeconds(1);

		#endregion

		#region Private Read-only Fields

		/// <summary>
		/// Kept in its given order so that OnGetItemList returns matches in that order, while the
		/// map below serves single-name lookups.
		/// </summary>
		private readonly ProxySettingsItem[] _ItemArray;
		private readonly string _MetadataRootName;
		/// <summary>
		/// Built with ToDictionary in the constructor, so two items with the same name make
		/// construction throw ArgumentException.
		/// </summary>
		private readonly Dictionary<SettingsName, ProxySettingsItem> _SettingsItemMap;

		#endregion

		#region Private Fields

		/// <summary>
		/// Set in OnAdded and also used as the lock object. Request threads and the delayed save
		/// both reach it, so every read and write goes through lock (_Document).
		/// </summary>
		private XDocument _Document;
		private DelayedSave _DelayedSave;
		private string _FilePathName;
		private string _TemporaryPathName;

		#endregion

		#region Nested Types

		/// <summary>
		/// Writes the owner's current metadata document to disk when the delayed task fires.
		/// </summary>
		private sealed class DelayedSave : DelayedTask
		{
			#region Private Read-only Fields

			private readonly ProxySettingsHandler _Owner;

			#endregion

			#region Constructors

			public DelayedSave(ProxySettingsHandler owner)
			{
				this._Owner = owner;
			}

			#endregion

			#region Methods

			protected override void OnFire(object objState)
			{
				XDocument document;
				// The document is copied inside the lock and saved outside it. The disk write then
				// does not hold up OnSetMetadata and cannot see an edit that is only half done.
				lock (_Owner._Document)
				{
					document = new XDocument(_Owner._Document);
				}
				// Writing to the temporary file first means the real file is replaced only once
				// the whole document is on disk. File.Move throws if the target exists, so the old
				// file is deleted first.
				using (var stream = File.Open(_Owner._TemporaryPathName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					document.Save(stream);
				}
				File.Delete(_Owner._FilePathName);
				File.Move(_Owner._TemporaryPathName, _Owner._FilePathName);
			}

			#endregion
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of ProxySettingsHandler.
		/// </summary>
		/// <param name="proxyItemArray">Proxy settings item array of metadata and forwarding information</param>
		/// <param name="metadataRootName">Metadata root name</param>
		public ProxySettingsHandler(ProxySettingsItem[] proxyItemArray, string metadataRootName = null)
		{
			this._ItemArray = proxyItemArray;
			this._MetadataRootName = metadataRootName;
			// Maps each name to the same item instance held in _ItemArray, so metadata set through
			// either one is seen by both.
			this._SettingsItemMap = proxyItemArray.ToDictionary(item => item.Name, item => item);
		}

		#endregion

		#region Protected and Internal Methods

		/// <summary>
		/// Overrides the set value request
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <param name="value">Value associated with the settings name.</param>
		/// <returns>Settings change result or null if the specified name can not be found</returns>
		/// <exception cref="InactivePropertyException">Property is not active</exception>
		protected internal sealed override Result OnSetValue(SettingsName name, object value)
		{
			// A name this handler does not hold returns null rather than a failure result. An item
			// that is held but inactive throws instead.
			if (_SettingsItemMap.TryGetValue(name, out var proxyItem))
			{
				if (!proxyItem.IsActive())
				{
					throw InactivePropertyException.Create(name);
				}

				return proxyItem.SetValue(value);
			}

			return null;
		}

		/// <summary>
		/// Overrides the set metadata request
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <param name="metadata">Metadata associated with the settings name.</param>
		/// <returns>Settings change result or null if the specified name can not be found</returns>
		protected internal sealed override Result OnSetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
		{
			if (this._SettingsItemMap.TryGetValue(name, out var proxyItem))
			{
				// _Document is null until OnAdded has run, so this lock requires the handler to be
				// added first.
				lock (this._Document)
				{
					var root = this._Document.Root;
					if (root != null)
					{
						// Any earlier Property element for this name is removed before the new one
						// is added, so the document keeps at most one entry per name.
						root.Elements("Property").Where(item => (string)item.Attribute("Name") == (string)name).Remove();

						XElement xElement = new XElement("Property", new XAttribute("Name", name));

						XSerializer serializer = new XSerializer(xElement);
						// The incoming metadata is merged into the item's current metadata. The
						// merged result is both written to the document and stored on the item.
						var updatedMetadata = proxyItem.Metadata.Update(metadata);
						serializer.Write(name, updatedMetadata);

						root.Add(xElement);
						this._DelayedSave.Start(SAVE_DELAY);
						proxyItem.Metadata = updatedMetadata;

						return RalveZa.Contract.Settings.SettingsChangeResult.Success();
					}
					// With no root element there is nowhere to store the change. The item keeps
					// its old metadata and a failure result is returned.
					string message = "Unable to find document root for storing proxy settings metadata and to update the document";
					_Logger.Warn(message);
					
					return RalveZa.Contract.Settings.SettingsChangeResult.Fail(FailCode.ProxyMetadataStorageRootNotFound,
						new DisplayableValue<String>(message));
				}
			}
			return null;
		}

		/// <summary>
		/// Overrides the get item request
		/// </summary>
		/// <param name="name">Settings name</param>
		/// <returns>Settings item associated with the settings name or null</returns>
		/// <exception cref="InactivePropertyException">Property is not active</exception>
		protected internal sealed override SettingsItem OnGetItem(SettingsName name)
		{
			if (this._SettingsItemMap.TryGetValue(name, out var proxyItem))
			{
				if (!proxyItem.IsActive())
				{
					throw InactivePropertyException.Create(name);
				}

				return this.SettingsItemBuilder.Create(proxyItem);
			}

			return null;
		}

		/// <summary>
		/// Overrides the get item list request
		/// </summary>
		/// <param name="pattern">Name pattern</param>
		/// <param name="metadataFilter">Metadata filter</param>
		/// <returns>List of settings items</returns>
		protected internal override IReadOnlyList<SettingsItem> OnGetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
		{
			// The wildcard pattern becomes an anchored regex: '*' matches one or more characters
			// and '?' matches exactly one. For example, "Net.*" becomes ^Net\..+?$, which matches
			// "Net.Port" but not "Net.".
			string suffix = "^" + Regex.Escape(pattern).Replace(@"\*", ".+?").Replace(@"\?", ".") + "$";
			var regex = new Regex(suffix, RegexOptions.Compiled);

			// A null filter is replaced with one that accepts every item.
			if (metadataFilter == null)
			{
				metadataFilter = item => true;
			}

			// Inactive items are left out here instead of throwing as they do in OnGetItem.
			return (from item in this._ItemArray
				where regex.Match(item.Name).Success && metadataFilter(item.Metadata.ToSettingsBaseItemMetadata())
				where item.IsActive()
				select this.SettingsItemBuilder.Create(item))
				.ToList()
				.AsReadOnly();
		}

		protected internal sealed override void OnAdded(IPluginSettingsAggregator aggregator)
		{
			base.OnAdded(aggregator);

			var contractName = aggregator.ContractName;

			StringBuilder builder = new StringBuilder();
			// The file name is the contract name without a leading "I", then the optional root
			// name, then ".Proxy.metadata". For example, contract "IFoo" with root "Net" gives
			// "Foo.Net.Proxy.metadata".
			builder.Append(contractName.StartsWith("I") ? contractName.Substring(1) : contractName);
			if (!string.IsNullOrEmpty(this._MetadataRootName))
			{
				builder.Append('.');
				builder.Append(this._MetadataRootName);
			}

			builder.Append(".Proxy.metadata");
			var pathName = ApplicationData.GetLocalPathName(builder.ToString());

			if (File.Exists(pathName))
			{
				this._Document = XDocument.Load(pathName);
				XElement xRoot = this._Document.Root;
				if (xRoot != null)
				{
					// Property entries whose Name matches no known item are ignored. Matching
					// entries are merged into the item's metadata.
					foreach (XElement xProperty in xRoot.Elements("Property"))
					{
						if (this._SettingsItemMap.TryGetValue(new SettingsName((string)xProperty.Attribute("Name")), out var proxyItem))
						{
							XDeserializer deserializer = new XDeserializer(xProperty);
							var metadata = deserializer.ReadValue<SettingsMetadata>(proxyItem.Name);

							proxyItem.Metadata = proxyItem.Metadata.Update(metadata.Description,
								metadata.SupportedValues,
								metadata.IsReadOnly,
								metadata.IsInternal,
								metadata.IsLocked);
						}
					}
				}
			}
			else
			{
				// A new document only records the contract and root names. It reaches disk on the
				// first metadata change.
				XElement xRoot = new XElement("ProxyMetadata", new XAttribute("ContractName", contractName));
				if (this._MetadataRootName != null)
				{
					xRoot.Add(new XAttribute("RootName", this._MetadataRootName));
				}
				this._Document = new XDocument(xRoot);
			}

			this._FilePathName = pathName;
			this._TemporaryPathName = pathName + ".tmp";
			this._DelayedSave = new DelayedSave(this);
		}

		protected internal sealed override void OnRemoved(IPluginSettingsAggregator aggregator)
		{
			// Stops any pending save before the file paths it uses are cleared. _Document is left
			// in place.
			this._DelayedSave.Cancel();
			this._DelayedSave = null;

			this._FilePathName = null;
			this._TemporaryPathName = null;

			base.OnRemoved(aggregator);
		}

		#endregion
	}
}

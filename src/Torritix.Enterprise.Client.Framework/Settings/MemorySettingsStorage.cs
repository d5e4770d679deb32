/*
 * Keeps settings items in memory in a static linked list, indexed by name through a static
 * dictionary, so every instance of this storage shares one item set. Each public operation locks
 * the list, which also guards the dictionary, so the two stay consistent. Items keep their
 * creation order, and item lists are returned in that order. Lookups by name go through one helper
 * that throws when the name is unknown, while Delete silently ignores unknown names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.ObjectExtension;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	internal sealed class MemorySettingsStorage : ISettingsStorage, ISettingsDescriptor<PersistentSettingsItem, Predicate<SettingsBaseItemMetadata>>
	{
		/// <summary>
		/// Holds the items in insertion order, and is also the lock object for both collections.
		/// </summary>
		private static readonly LinkedList<PersistentSettingsItem> _ItemList = new LinkedList<PersistentSettingsItem>();
		/// <summary>
		/// Built from the list during static initialization, while the list is still empty, so the
		/// map starts empty and is then kept in step by Create and Delete.
		/// </summary>
		private static readonly Dictionary<SettingsName, LinkedListNode<PersistentSettingsItem>> _NameToItem = _ItemList
		 .GetForwardEnumerable()
		 .ToDictionary(item => item.Value.Name, item => item);

		private readonly IAggregatedSettings _AggregatedSettings;

		public MemorySettingsStorage(IAggregatedSettings aggregatedSettings)
		{
			_AggregatedSettings = aggregatedSettings;
		}

		#region ISettingsStorage

		/// <summary>
		/// Changes the value on the stored item object in place; it throws
		/// PropertyNotFoundException for an unknown name.
		/// </summary>
		public Result SetValue(SettingsName name, object value)
		{
			lock (_ItemList)
			{
				LinkedListNode<PersistentSettingsItem> itemNode = GetItemNode(name);
				itemNode.Value.Value = value;
				return SettingsChangeResult.Success();
			}
		}

		public Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
		{
			lock (_ItemList)
			{
				LinkedListNode<PersistentSettingsItem> itemNode = GetItemNode(name);
				itemNode.Value.Metadata.Update(metadata);
				return SettingsChangeResult.Success();
			}
		}

		/// <summary>
		/// Delegates to GetItem, which takes the lock and throws for an unknown name.
		/// </summary>
		public object GetValue(SettingsName name)
		{
			return GetItem(name).Value;
		}

		public PersistentSettingsItem GetItem(SettingsName name)
		{
			lock (_ItemList)
			{
				LinkedListNode<PersistentSettingsItem> itemNode = GetItemNode(name);
				return itemNode.Value;
			}
		}

		public IReadOnlyList<PersistentSettingsItem> GetItemList()
		{
			return GetItemList("*");
		}

		public IReadOnlyList<PersistentSettingsItem> GetItemList(string pattern)
		{
			return GetItemList(pattern, null);
		}

		public IReadOnlyList<PersistentSettingsItem> GetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
		{
			lock (_ItemList)
			{
				// Turns a wildcard pattern into an anchored regex after escaping everything else.
				// A "*" becomes ".+?" and needs at least one character; a "?" matches exactly one.
				// For example, "Net.*" matches "Net.Proxy" but not "Net.", and a bare "*" matches
				// any non-empty name.
				string regExpPattern = "^" + Regex.Escape(pattern).Replace(@"\*", ".+?").Replace(@"\?", ".") + "$";
				Regex regExp = new Regex(regExpPattern, RegexOptions.Compiled);

				if (metadataFilter == null)
				{
					metadataFilter = item => true;
				}

				// ToList copies the matching items into a new list while the lock is held, so
				// later Create or Delete calls do not change the returned list.
				return _ItemList
				  .Where(item => regExp.Match(item.Name).Success && metadataFilter(item.AsSettingsBaseItemMetadata(_AggregatedSettings)))
				  .ToList()
				  .AsReadOnly();
			}
		}

		#endregion

		#region ISettingsDescriptor<PersistentSettingsItem, Predicate<SettingsBaseItemMetadata>>

		public void Create(PersistentSettingsItem item)
		{
			lock (_ItemList)
			{
				LinkedListNode<PersistentSettingsItem> itemNode;
				if (_NameToItem.TryGetValue(item.Name, out itemNode))
				{
					throw new DuplicatePropertyException($"Settings property \"{item.Name}\" already exists");
				}

				// AddLast returns the new node, which is stored in the map so later lookups and
				// removals avoid scanning the list.
				_NameToItem.Add(item.Name, _ItemList.AddLast(item));
			}
		}

		/// <summary>
		/// Replaces the item in its existing node, so its position in the list stays the same.
		/// </summary>
		public void Update(PersistentSettingsItem item)
		{
			lock (_ItemList)
			{
				LinkedListNode<PersistentSettingsItem> itemNode = GetItemNode(item.Name);
				itemNode.Value = item;
			}
		}

		public void Delete(SettingsName name)
		{
			lock (_ItemList)
			{
				LinkedListNode<PersistentSettingsItem> itemNode;
				if (_NameToItem.TryGetValue(name, out itemNode))
				{
					_NameToItem.Remove(name);
					_ItemList.Remove(itemNode);
				}
			}
		}

		public bool Exists(SettingsName name)
		{
			lock (_ItemList)
			{
				return _NameToItem.ContainsKey(name);
			}
		}

		#endregion

		/// <summary>
		/// Takes no lock of its own, so callers must already hold the lock on _ItemList.
		/// </summary>
		private static LinkedListNode<PersistentSettingsItem> GetItemNode(SettingsName name)
		{
			LinkedListNode<PersistentSettingsItem> itemNode;
			if (!_NameToItem.TryGetValue(name, out itemNode))
			{
				throw new PropertyNotFoundException($"Settings property \"{name}\" not found");
			}

			return itemNode;
		}
	}
}

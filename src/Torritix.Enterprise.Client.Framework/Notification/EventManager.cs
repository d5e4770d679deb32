/*
 * Routes notifications to plugins by event id under two registration styles. An exclusion entry
 * sends a plugin every event except the listed ids, so an empty list means all events. An
 * inclusion entry sends only the listed ids. Each plugin holds at most one registration, because
 * every Register call first clears any earlier one. All map access happens under one lock, but
 * handlers are called after it is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveZa.Contract;
using RalveZa.Contract.Notification;

namespace Torritix.Enterprise.Client.Framework.Notification
{
    internal sealed class EventManager
    {
        /// <summary>
        /// Key: plugin <br/>
        /// Value: event id list, used as blacklist
        /// </summary>
        private readonly Dictionary<IPluginNotificationHandler, HashSet<Guid>> _ExclusionNotifyMap;

        /// <summary>
        /// Key: event id <br/>
        /// Value: plugin list, used as whitelist
        /// </summary>
        private readonly Dictionary<Guid, HashSet<IPluginNotificationHandler>> _InclusionNotifyMap;

        /// <summary>
        /// Key: plugin
        /// Value: event id list
        /// </summary>
        private readonly Dictionary<IPluginNotificationHandler, HashSet<Guid>> _PluginToGuidSetMap;

        /// <summary>
        /// Guards all three maps; every public method that reads or changes them takes this lock
        /// before touching them.
        /// </summary>
        private readonly object _RootSync = new object();

        public EventManager()
        {
            _ExclusionNotifyMap = new Dictionary<IPluginNotificationHandler, HashSet<Guid>>();
            _InclusionNotifyMap = new Dictionary<Guid, HashSet<IPluginNotificationHandler>>();
            _PluginToGuidSetMap = new Dictionary<IPluginNotificationHandler, HashSet<Guid>>();
        }

        public void RegisterAlways<T>(T plugin)
            where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                // Clears any earlier registration first, so the Add below cannot hit a duplicate
                // key and switching modes leaves no stale inclusion entries.
                DoUnregister(plugin);
                _ExclusionNotifyMap.Add(plugin, new HashSet<Guid>());
            }
        }

        public void RegisterExcluding<T>(T plugin, params Guid[] eventIdArray)
            where T : IContract, IPluginNotificationHandler
        {
            // The cast selects the IEnumerable overload; without it the call would bind to this
            // params overload again and recurse.
            this.RegisterExcluding<T>(plugin, (IEnumerable<Guid>)eventIdArray);
        }

        public void RegisterExcluding<T>(T plugin, IEnumerable<Guid> eventIdList)
            where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                DoUnregister(plugin);
                // Duplicate ids collapse in the set, and an empty list behaves exactly like
                // RegisterAlways.
                _ExclusionNotifyMap.Add(plugin, new HashSet<Guid>(eventIdList));
            }
        }

        public void RegisterIncluding<T>(T plugin, params Guid[] eventIdArray)
            where T : IContract, IPluginNotificationHandler
        {
            this.RegisterIncluding<T>(plugin, (IEnumerable<Guid>)eventIdArray);
        }

        public void RegisterIncluding<T>(T plugin, IEnumerable<Guid> eventIdList)
            where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                DoUnregister(plugin);

                // The set drops duplicate ids, for example {A, A, B} becomes {A, B}, so the plugin
                // is added to each id's set at most once below.
                HashSet<Guid> guidSet = new HashSet<Guid>(eventIdList);
                // Reverse index kept so DoUnregister can find the inclusion sets to clean without
                // scanning every event id.
                _PluginToGuidSetMap.Add(plugin, guidSet);
                foreach (Guid guid in guidSet)
                {
                    HashSet<IPluginNotificationHandler> pluginSet;
                    if (_InclusionNotifyMap.TryGetValue(guid, out pluginSet))
                    {
                        // Add fails only if the plugin is already listed for this id, which the
                        // DoUnregister call above rules out while the two inclusion maps agree.
                        if (!pluginSet.Add(plugin))
                        {
                            throw new InvalidOperationException("Suspected data integrity issue when adding an event id for a plugin which was added before");
                        }
                    }
                    else
                    {
                        // The first plugin for an id creates its set; DoUnregister removes the set
                        // again once it becomes empty.
                        _InclusionNotifyMap.Add(guid, new HashSet<IPluginNotificationHandler>() { plugin });
                    }
                }
            }
        }

        public void Unregister<T>(T plugin)
            where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                DoUnregister(plugin);
            }
        }

        public void Notify<T>(T plugin, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
            where T : IContract
        {
            // The constraint only requires IContract, so the handler interface is checked at run
            // time; a plugin without it throws ArgumentException.
            IPluginNotificationHandler notificationHandler = plugin as IPluginNotificationHandler;
            if (notificationHandler != null)
            {
                bool inclusion;
                lock (_RootSync)
                {
                    HashSet<IPluginNotificationHandler> pluginSet;
                    HashSet<Guid> guidSet;
                    // A plugin qualifies if it is listed for this id, or if it has an exclusion
                    // entry that does not list the id; unregistered plugins get nothing. Example:
                    // a plugin excluding {A} receives B but not A.
                    inclusion =
                        (_InclusionNotifyMap.TryGetValue(eventId, out pluginSet) && pluginSet.Contains(notificationHandler)) ||
                        (_ExclusionNotifyMap.TryGetValue(notificationHandler, out guidSet) && !guidSet.Contains(eventId));
                }

                // The handler is called outside the lock, so it runs without holding up
                // registrations.
                if (inclusion)
                {
                    notificationHandler.OnNotification(eventId, source, eventType, args);
                }
            }
            else
            {
                throw new ArgumentException("Contract \"" + typeof(T).Name + "\" implementer should also implement IPluginNotificationHandler");
            }
        }

        public void NotifyGroup<T>(IEnumerable<T> pluginList, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
            where T : IContract
        {
            // Plugins are checked one by one, so one without IPluginNotificationHandler throws and
            // the rest of the list is not notified.
            foreach (T plugin in pluginList)
            {
                Notify(plugin, eventId, source, eventType, args);
            }
        }

        public void NotifyAll(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            List<IPluginNotificationHandler> notifyingList;
            lock (_RootSync)
            {
                // Snapshots the recipients under the lock: plugins listed for this id, then every
                // exclusion-registered plugin whose list lacks it. ToList forces evaluation before
                // the lock is released.
                notifyingList = (
                    (_InclusionNotifyMap.TryGetValue(eventId, out HashSet<IPluginNotificationHandler> set) ? set : Enumerable.Empty<IPluginNotificationHandler>()).Concat(
                    _ExclusionNotifyMap.Where(item => !item.Value.Contains(eventId)).Select(item => item.Key))
                    ).ToList();
            }

            // Handlers run on the snapshot outside the lock, so registrations changed during
            // delivery take effect from the next notification.
            foreach(var notificationHandler in notifyingList)
            {
                notificationHandler.OnNotification(eventId, source, eventType, args);
            }
        }

        /// <summary>
        /// Callers must already hold _RootSync, since this method changes the maps without locking.
        /// </summary>
        private void DoUnregister<T>(T plugin)
            where T : IContract, IPluginNotificationHandler
        {
            HashSet<Guid> guidSet;
            // If the plugin had an exclusion entry, removing it is enough; otherwise its recorded
            // ids show which inclusion sets to drop it from.
            if(!_ExclusionNotifyMap.Remove(plugin) && _PluginToGuidSetMap.TryGetValue(plugin, out guidSet))
            {
                foreach (Guid guid in guidSet)
                {
                    HashSet<IPluginNotificationHandler> pluginSet;
                    // An id left with no plugins is removed, so the inclusion map never keeps
                    // empty sets.
                    if (_InclusionNotifyMap.TryGetValue(guid, out pluginSet) && pluginSet.Remove(plugin) && pluginSet.Count == 0)
                    {
                        _InclusionNotifyMap.Remove(guid);
                    }
                }

                _PluginToGuidSetMap.Remove(plugin);
            }
        }
    }
}

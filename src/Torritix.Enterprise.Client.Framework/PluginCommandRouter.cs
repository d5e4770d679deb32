using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Extension;
using RalveZa.Contract;
using RalveZa.Contract.Notification;
using RalveZa.Contract.ServiceProxy;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// A plugin's way to other plugins: service proxies that activate the callee, and notifications through the agent's event manager.
    /// </summary>
    internal sealed class PluginCommandRouter : IPluginCommandRouter
    {
        private readonly IAgent _Agent;
        private readonly Type _ContractType;

        public PluginCommandRouter(IAgent agent, Type contractType)
        {
            _Agent = agent;
            _ContractType = contractType;
        }

        public T Get<T>() where T : IContract
        {
            var callee = (T)_Agent.FindPluginByType(typeof(T));
            if (callee == null)
            {
                return default(T);
            }

            return ContractProxyManager.CreateProxy(_ContractType, callee, contractType => PluginManager.ActivatePlugin(contractType));
        }

        public void Notify<T>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T : IContract
        {
            _Agent.GetEventManager().Notify((T)_Agent.FindPluginByType(typeof(T)), eventId, _ContractType.Name, eventType, args);
        }

        public void NotifyGroup<T1, T2>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2));
        }

        public void NotifyGroup<T1, T2, T3>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3));
        }

        public void NotifyGroup<T1, T2, T3, T4>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract where T14 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13), typeof(T14));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract where T14 : IContract where T15 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13), typeof(T14), typeof(T15));
        }

        public void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract where T14 : IContract where T15 : IContract where T16 : IContract
        {
            NotifyGroup(eventId, eventType, args, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13), typeof(T14), typeof(T15), typeof(T16));
        }

        public void NotifyAll(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            _Agent.GetEventManager().NotifyAll(eventId, _ContractType.Name, eventType, args);
        }

        private void NotifyGroup(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args, params Type[] contractTypeArray)
        {
            var contracts = contractTypeArray.Select(contractType => (IContract)_Agent.FindPluginByType(contractType));
            _Agent.GetEventManager().NotifyGroup(contracts, eventId, _ContractType.Name, eventType, args);
        }
    }
}

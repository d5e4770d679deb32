/*
 * Client proxy for IToast, covering toast add and remove calls, enable and disable by friendly or
 * contract name, and the global notification switch. Each method sends its name and arguments to
 * the command router under "IToast" and casts the reply to its declared type.
 */
using System;
using System.Collections.Generic;
using RalveZa.Contract.Common;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class ToastProxy : Proxy<IToast>, IToast
    {
        public ToastProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public ToastAddRemoveResult RemoveToastFromActionCenterByFriendlyName(string friendlyName)
        {
            // The reply must be a ToastAddRemoveResult; a reply of another type throws
            // InvalidCastException.
            return Execute<ToastAddRemoveResult>(nameof(RemoveToastFromActionCenterByFriendlyName), friendlyName);
        }

        public IReadOnlyCollection<ToastNotificationModel> GetList()
        {
            // The reply needs only to implement IReadOnlyCollection<ToastNotificationModel>; a
            // List or an array of that type both pass the cast.
            return Execute<IReadOnlyCollection<ToastNotificationModel>>(nameof(GetList));
        }

        public ToastAddRemoveResult Add(ToastNotificationModel toast)
        {
            return Execute<ToastAddRemoveResult>(nameof(Add), toast);
        }

        public bool RemoveById(Guid id)
        {
            // The Guid is boxed into the array; Guid.Empty is sent like any other value.
            return Execute<bool>(nameof(RemoveById), id);
        }

        public bool RemoveByContractName(string contractName)
        {
            return Execute<bool>(nameof(RemoveByContractName), contractName);
        }

        public bool RemoveAll()
        {
            return Execute<bool>(nameof(RemoveAll));
        }

        public bool ActionTriggered(ActionInfo actionInfo)
        {
            return Execute<bool>(nameof(ActionTriggered), actionInfo);
        }

        public bool DisableByFriendlyName(string friendlyName, string contractName)
        {
            // Both arguments are strings, so swapping friendlyName and contractName compiles yet
            // sends them in the wrong order.
            return Execute<bool>(nameof(DisableByFriendlyName), friendlyName, contractName);
        }

        public bool EnableByFriendlyName(string friendlyName)
        {
            return Execute<bool>(nameof(EnableByFriendlyName), friendlyName);
        }

        public bool EnableAllFriendlyNamesByContractName(string contractName)
        {
            return Execute<bool>(nameof(EnableAllFriendlyNamesByContractName), contractName);
        }

        public bool DisableByContractName(string contractName)
        {
            return Execute<bool>(nameof(DisableByContractName), contractName);
        }

        public bool EnableByContractName(string contractName)
        {
            return Execute<bool>(nameof(EnableByContractName), contractName);
        }

        public bool EnableAll()
        {
            return Execute<bool>(nameof(EnableAll));
        }

        public List<string> GetAllDisabledFriendlyName()
        {
            // A null reply comes back as null, not as an empty list.
            return Execute<List<string>>(nameof(GetAllDisabledFriendlyName));
        }

        public List<string> GetAllDisabledContractName()
        {
            return Execute<List<string>>(nameof(GetAllDisabledContractName));
        }

        public bool GetGlobalNotificationsEnabled()
        {
            return Execute<bool>(nameof(GetGlobalNotificationsEnabled));
        }

        public void SetGlobalNotificationsEnabled(bool enabled)
        {
            // The router's reply is dropped; reading the setting back takes a separate
            // GetGlobalNotificationsEnabled call.
            Execute(nameof(SetGlobalNotificationsEnabled), enabled);
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
    }
}

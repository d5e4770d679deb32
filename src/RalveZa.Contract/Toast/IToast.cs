using System;
using System.Collections.Generic;

namespace RalveZa.Contract.Toast
{
    public interface IToast : IContract
    {
        ToastAddRemoveResult RemoveToastFromActionCenterByFriendlyName(string friendlyName);

        IReadOnlyCollection<ToastNotificationModel> GetList();

        ToastAddRemoveResult Add(ToastNotificationModel toast);

        bool RemoveById(Guid id);

        bool RemoveByContractName(string contractName);

        bool RemoveAll();

        bool ActionTriggered(ActionInfo actionInfo);

        bool DisableByFriendlyName(string friendlyName, string contractName);

        bool EnableByFriendlyName(string friendlyName);

        bool EnableAllFriendlyNamesByContractName(string contractName);

        bool DisableByContractName(string contractName);

        bool EnableByContractName(string contractName);

        bool EnableAll();

        List<string> GetAllDisabledFriendlyName();

        List<string> GetAllDisabledContractName();

        bool GetGlobalNotificationsEnabled();

        void SetGlobalNotificationsEnabled(bool enabled);
    }
}

/*
 * Contract for a collection of toast notification models keyed by Guid, with lookups by contract
 * or friendly name, add and remove operations that report success as a bool, and a count.
 */
using RalveZa.Contract.Toast;
using System;
using System.Collections.Generic;

namespace Torritix.Enterprise.Client.Framework.Plugin.Toast
{
    public interface IToastManager
    {
        ToastNotificationModel GetById(Guid id);

        IReadOnlyCollection<ToastNotificationModel> GetList();

        IReadOnlyCollection<ToastNotificationModel> GetListByContractName(string contractName);

        IReadOnlyCollection<ToastNotificationModel> GetListByFriendlyName(string friendlyName);

        bool Add(ToastNotificationModel toastNotificationModel);

        bool RemoveById(Guid id);

        bool RemoveAll();

        int GetCount();
    }
}

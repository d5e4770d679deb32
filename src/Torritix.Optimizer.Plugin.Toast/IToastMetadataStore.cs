/*
 * Contract for three persisted name sets: disabled friendly names tagged with their contract name,
 * disabled contract names, and reboot toast friendly names. Each set has add, remove, membership
 * test, listing and clear. ToastMetadataStore writes each change to an XML file, and most of its
 * bool results require both the set change and the write to succeed.
 */
using System.Collections.Generic;

namespace Torritix.Enterprise.Client.Framework.Plugin.Toast
{
    public interface IToastMetadataStore
    {
        #region Add/Remove

        bool AddDisabledFriendlyName(string friendlyName, string contractName);
        bool RemoveDisabledFriendlyName(string friendlyName);
        bool RemoveDisabledFriendlyNamesByContractName(string contractName);
        bool IsDisabledFriendlyNameInHashSet(string friendlyName);
        List<string> GetDisabledFriendlyName();
        List<string> GetDisabledFriendlyNameByContractName(string contractName);
        void ClearDisabledFriendlyName();

        bool AddDisabledContractName(string contractName);
        bool RemoveDisabledContractName(string contractName);
        bool IsDisabledContractNameInHashSet(string contractName);
        List<string> GetDisabledContractName();
        void ClearDisabledContractName();

        bool AddRebootToastFriendlyName(string rebootFriendlyName);
        bool RemoveRebootToastFriendlyName(string rebootFriendlyName);
        bool IsRebootToastFriendlyNameInHashSet(string rebootFriendlyName);
        List<string> GetRebootToastFriendlyName();
        void ClearRebootFriendlyName();
        #endregion
    }
}

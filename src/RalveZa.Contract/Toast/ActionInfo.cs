/*
 * Records an action taken on a toast: the toast's id, its friendly name, the contract name, the
 * action string and any user input values. All five are serialized as a data contract and set
 * through the constructor or by subclasses.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [DataContract(Name = "ActionInfo")]
    [Serializable]
    public class ActionInfo
    {
        [DataMember(Name = "ToastId")]
        public Guid ToastId { get; protected set; }

        [DataMember(Name = "FriendlyName")]
        public string FriendlyName { get; protected set; }

        [DataMember(Name = "ContractName")]
        public string ContractName { get; protected set; }

        [DataMember(Name = "Action")]
        public string Action { get; protected set; }

        [DataMember(Name = "UserInput")]
        public ActionInfoUserInput UserInput { get; protected set; }

        public ActionInfo(Guid toastId, string friendlyName, string contractName, string action, ActionInfoUserInput userInput)
        {
            ToastId = toastId;
            FriendlyName = friendlyName;
            ContractName = contractName;
            Action = action;
            UserInput = userInput;
        }
    }
}

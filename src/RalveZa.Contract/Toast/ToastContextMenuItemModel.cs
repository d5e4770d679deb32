/*
 * Pairs an id with display text for one context menu entry on a toast, serialized as a data
 * contract.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [DataContract(Name = "ToastContextMenuItemModel")]
    [Serializable]
    public class ToastContextMenuItemModel
    {
        [DataMember(Name = "Id")]
        public string Id { get; set; }

        [DataMember(Name = "Text")]
        public string Text { get; set; }
    }
}

/*
 * Data contract for one dropdown entry, pairing the item id with its display text.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [Serializable]
    [DataContract(Name = "ToastDropdownItemModel")]
    public class ToastDropdownItemModel
    {
        [DataMember(Name = "ItemId")]
        public string ItemId { get; set; }

        [DataMember(Name = "Text")]
        public string Text { get; set; }
    }
}

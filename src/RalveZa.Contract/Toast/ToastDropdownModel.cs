/*
 * Data contract for a toast dropdown: its id, title id, default selected item id and item list,
 * with the three ids set through the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [Serializable]
    [DataContract(Name = "ToastDropdownModel")]
    public class ToastDropdownModel
    {
        /// <summary>
        /// Starts empty and has a protected setter, so callers fill it by adding to the list
        /// itself.
        /// </summary>
        [DataMember(Name = "DropdownItems")]
        public List<ToastDropdownItemModel> DropdownItems { get; protected set; } =
            new List<ToastDropdownItemModel>();

        public ToastDropdownModel(
            string id,
            string title,
            string defaultSelectedItemId)
        {
            DropdownId = id;
            // The title argument is stored as DropdownTitleId.
            DropdownTitleId = title;

            DropdownDefaultSelectionBoxItemId = defaultSelectedItemId;
        }

        [DataMember(Name = "DropdownId")]
        public string DropdownId { get; protected set; }

        [DataMember(Name = "DropdownTitleId")]
        public string DropdownTitleId { get; protected set; }

        [DataMember(Name = "DropdownDefaultSelectionBoxItemId")]
        public string DropdownDefaultSelectionBoxItemId { get; protected set; }
    }
}

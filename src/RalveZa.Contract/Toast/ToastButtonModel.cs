/*
 * Data contract for one toast button: its type, the id that identifies it and its text, all
 * publicly settable.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [Serializable]
    [DataContract(Name = "ToastButtonModel")]
    public class ToastButtonModel
    {
        [DataMember(Name = "Type")]
        public ToastButtonType Type { get; set; }

        [DataMember(Name = "Id")]
        public string Id { get; set; }

        [DataMember(Name = "Text")]
        public string Text { get; set; }
    }
}

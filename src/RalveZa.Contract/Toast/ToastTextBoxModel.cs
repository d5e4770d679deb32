/*
 * Data contract for one toast text box: id, title, placeholder text and an optional default text,
 * which AddTextBox leaves null when it is not given.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [Serializable]
    [DataContract(Name = "ToastTextBoxModel")]
    public class ToastTextBoxModel
    {
        [DataMember(Name = "Id")]
        public string Id { get; set; }

        [DataMember(Name = "Title")]
        public string Title { get; set; }

        [DataMember(Name = "PlaceholderText")]
        public string PlaceholderText { get; set; }

        [DataMember(Name = "DefaultText")]
        public string DefaultText { get; set; }
    }
}

/*
 * Describes a progress bar in a toast; ProgressBarToastTemplate fills each field with a data key
 * rather than a value. ValueStringOverride defaults to empty.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [DataContract(Name = "ToastAdaptiveProgressBar")]
    [Serializable]
    public class ToastAdaptiveProgressBar : IToastGenericChild
    {
        [DataMember(Name = "Status")]
        public string Status { get; set; }

        [DataMember(Name = "Title")]
        public string Title { get; set; }

        [DataMember(Name = "Value")]
        public string Value { get; set; }

        [DataMember(Name = "ValueStringOverride")]
        public string ValueStringOverride { get; set; } = string.Empty;
    }
}

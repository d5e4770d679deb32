/*
 * Describes a text element in a toast with alignment, style and wrapping hints. Line limits
 * default to a minimum of 1 and a maximum of int.MaxValue, which leaves the height effectively
 * unbounded.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [DataContract(Name = "ToastAdaptiveText")]
    [Serializable]
    public class ToastAdaptiveText : IToastAdaptiveSubGroupItem, IToastGenericChild
    {
        [DataMember(Name = "Text")]
        public string Text { get; set; }

        [DataMember(Name = "HintAlign")]
        public ToastAdaptiveTextAlign HintAlign { get; set; }

        [DataMember(Name = "HintStyle")]
        public ToastAdaptiveTextStyle HintStyle { get; set; }

        [DataMember(Name = "HintWrap")]
        public bool HintWrap { get; set; }

        [DataMember(Name = "HintMaxLines")]
        public int HintMaxLines { get; set; } = int.MaxValue;

        [DataMember(Name = "HintMinLines")]
        public int HintMinLines { get; set; } = 1;
    }
}

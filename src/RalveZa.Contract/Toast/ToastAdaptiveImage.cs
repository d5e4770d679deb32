/*
 * Describes an image in a toast that can stand alone or sit inside a subgroup: its source, its
 * alternate text, and hints for alignment, cropping and margin removal.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [DataContract(Name = "ToastAdaptiveImage")]
    [Serializable]
    public class ToastAdaptiveImage : IToastAdaptiveSubGroupItem, IToastGenericChild
    {
        [DataMember(Name = "Source")]
        public string Source { get; set; }

        [DataMember(Name = "AlternateText")]
        public string AlternateText { get; set; }

        [DataMember(Name = "HintAlign")]
        public ToastAdaptiveImageAlign HintAlign { get; set; }

        [DataMember(Name = "HintCrop")]
        public ToastAdaptiveImageCrop HintCrop { get; set; }

        [DataMember(Name = "HintRemoveMargin")]
        public bool HintRemoveMargin { get; set; }
    }
}

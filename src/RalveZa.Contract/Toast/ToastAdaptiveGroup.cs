/*
 * Holds a set of adaptive subgroups for a toast; the children list starts empty and can be filled
 * but not replaced.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [DataContract(Name = "ToastAdaptiveGroup")]
    [Serializable]
    public class ToastAdaptiveGroup : IToastGenericChild
    {
        [DataMember(Name = "Children")]
        public List<ToastAdaptiveSubGroup> Children { get; private set; } = new List<ToastAdaptiveSubGroup>();
    }
}

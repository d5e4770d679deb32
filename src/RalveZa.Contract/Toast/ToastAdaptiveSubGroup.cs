/*
 * Holds the items of one subgroup, with a relative weight that starts at 1 and a text stacking
 * hint; the item list can be filled but not replaced.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [DataContract(Name = "ToastAdaptiveSubGroup")]
    [Serializable]
    public class ToastAdaptiveSubGroup
    {
        [DataMember(Name = "Children")]
        public List<IToastAdaptiveSubGroupItem> Children { get; private set; } = new List<IToastAdaptiveSubGroupItem>();

        [DataMember(Name = "HintWeight")]
        public int HintWeight { get; set; } = 1;

        [DataMember(Name = "HintTextStacking")]
        public ToastSubgroupTextStacking HintTextStacking { get; set; }
    }
}

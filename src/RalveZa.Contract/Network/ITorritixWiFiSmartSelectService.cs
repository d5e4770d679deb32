using System.Runtime.Serialization;
using System.ServiceModel;

namespace RalveZa.Contract.Network
{
    /// <summary>
    /// Information about the gain in percentage ignoring the utilization difference in one pair AP.
    /// </summary>
    [DataContract(Name = "APSwitchGainInfo")]
    public class APSwitchGainInfo
    {
        /// <summary>
        /// To AP name.
        /// </summary>
        [DataMember(Name = "ToName")]
        public string ToName { get; set; }

        /// <summary>
        /// From AP name.
        /// </summary>
        [DataMember(Name = "FromName")]
        public string FromName { get; set; }

        /// <summary>
        /// Gain percentage.
        /// </summary>
        [DataMember(Name = "GainPercentage")]
        public int GainPercentage { get; set; }
    }
}

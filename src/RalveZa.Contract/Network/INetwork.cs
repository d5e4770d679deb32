using System.Collections.Generic;

namespace RalveZa.Contract.Network
{
    /// <summary>
    /// Type of traffic definition.
    /// </summary>
    public enum TrafficType
    {
        /// <summary>
        /// Conference traffic type
        /// </summary>
        Conference,

        /// <summary>
        /// Streaming traffic type
        /// </summary>
        Streaming,

        /// <summary>
        /// Cloud traffic type
        /// </summary>
        Cloud
    }

    /// <summary>
    /// INetwork contract interface
    /// </summary>
    public interface INetwork : IContract
    {
        /// <summary>
        /// Retrieves list of known access points for the machine
        /// </summary>
        /// <returns>A list of known access points in the range</returns>
        List<string> GetNetworkSSIDWithinRangeList();

        /// <summary>
        /// Retrieves list of known APs on the machine (not in range)
        /// </summary>
        /// <returns>A list of known access points</returns>
        List<string> GetNetworkSSIDOutOfRangeList();

        /// <summary>
        /// Ordered list of Access Points the Intel driver should aim to connect to, if available. If more than one Access Point is in the list
        /// then the driver woudl have to be in a configuration allowing it to switch between Access Points, generally if the user is rich
        /// with layer 2 connectivity (CVF idealyl) such as for commuting.
        /// </summary>
        /// <param name="preferredSSIDList">List of string access point names</param>
        /// <returns>True if the list is set</returns>
        bool SetNetworkSSIDPreferredList(List<string> preferredSSIDList);

        /// <summary>
        /// Get the list of preferred SSIDs
        /// </summary>
        /// <returns>List of preferred APs</returns>
        List<string> GetNetworkSSIDPreferredList();

        /// <summary>
        /// Get the list of traffic order
        /// </summary>
        /// <returns>List of traffic in the order of highest to lowest priority</returns>
        List<TrafficType> GetNetworkTrafficPriority();

        /// <summary>
        /// Sets the list of traffic order
        /// </summary>
        /// <param name="trafficTypeOrderedList">List of traffic types that are in the order of highest to lowest priority</param>
        void SetNetworkTrafficPriority(List<TrafficType> trafficTypeOrderedList);

        /// <summary>
        /// Get the status of the wifi diags
        /// </summary>
        /// <returns>String of wifi diags</returns>
        string GetNetworkWiFiDiags();

        /// <summary>
        /// Get the ap switch's gain status
        /// </summary>
        /// <returns>ap switch gain status</returns>
        APSwitchGainInfo GetAPSwitchGainInfo();
    }
}

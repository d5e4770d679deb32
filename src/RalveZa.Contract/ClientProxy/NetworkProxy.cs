/*
 * Implements INetwork by forwarding each call, under its nameof name, to the inherited Execute.
 * The SSID lists and traffic priorities travel as whole List<T> values in both directions. Readers
 * return the result of Execute<T> for their declared type, and SetNetworkTrafficPriority uses the
 * resultless form.
 */
using System.Collections.Generic;
using RalveZa.Contract.Common;
using RalveZa.Contract.Network;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class NetworkProxy : Proxy<INetwork>, INetwork
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public NetworkProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region INetwork

        public List<string> GetNetworkSSIDWithinRangeList()
        {
            // Each of the three SSID getters uses the same List<string> type argument, and they
            // differ only in the name they pass.
            return Execute<List<string>>(nameof(GetNetworkSSIDWithinRangeList));
        }

        public List<string> GetNetworkSSIDOutOfRangeList()
        {
            return Execute<List<string>>(nameof(GetNetworkSSIDOutOfRangeList));
        }

        public bool SetNetworkSSIDPreferredList(List<string> preferredSSIDList)
        {
            // This setter returns the bool from Execute<bool>, unlike SetNetworkTrafficPriority
            // below, which forwards its list and returns nothing.
            return Execute<bool>(nameof(SetNetworkSSIDPreferredList), preferredSSIDList);
        }

        public List<string> GetNetworkSSIDPreferredList()
        {
            return Execute<List<string>>(nameof(GetNetworkSSIDPreferredList));
        }

        public List<TrafficType> GetNetworkTrafficPriority()
        {
            // The TrafficType element type is part of the type argument, so Execute is asked for a
            // typed list rather than strings.
            return Execute<List<TrafficType>>(nameof(GetNetworkTrafficPriority));
        }

        public void SetNetworkTrafficPriority(List<TrafficType> trafficTypeOrderedList)
        {
            // The whole ordered list is passed as one argument, so the order given by the caller
            // is the order Execute receives.
            Execute(nameof(SetNetworkTrafficPriority), trafficTypeOrderedList);
        }

        public string GetNetworkWiFiDiags()
        {
            return Execute<string>(nameof(GetNetworkWiFiDiags));
        }

        public APSwitchGainInfo GetAPSwitchGainInfo()
        {
            return Execute<APSwitchGainInfo>(nameof(GetAPSwitchGainInfo));
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }

        #endregion INetwork
    }
}

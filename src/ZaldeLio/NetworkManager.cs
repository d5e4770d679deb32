/*
 * Gives access to networks, network interfaces and access points by forwarding to static members
 * of BWCServiceController, and relays the controller's two static network events as instance
 * events. The constructor subscribes to those static events, so every instance re-raises each
 * controller event to its own subscribers. Most queries come in two forms: one returns a list
 * directly, and the other returns a success flag and passes the list through an out parameter,
 * with true as the final argument. A few calls, such as the interface-to-network ID lookup and the
 * current limits, pass no trailing true.
 */
namespace ZaldeLio
{
    using MibeNo;
    using System;
    using System.Collections.Generic;

    class NetworkManager : INetworkManager
    {
        //--------------------------------------------------------------------------------
        internal NetworkManager()
        {
            // The controller's events are static, so each NetworkManager instance adds its own
            // pair of handlers, and the controller's events keep a reference to every instance
            // constructed.
            BWCServiceController.NetworkInterfaceConnected += new EventHandler<NetworkInterfaceConnectedEventArgs>(BWCServiceController_NetworkInterfaceConnected);
            BWCServiceController.NetworkInfoChanged += new EventHandler<NetworkInfoChangedEventArgs>(BWCServiceController_NetworkInfoChagned);
        }

        //--------------------------------------------------------------------------------
        private void BWCServiceController_NetworkInterfaceConnected(object sender, NetworkInterfaceConnectedEventArgs newNetworkInterfaceConnectedEventArgs)
        {
            // The event delegate is copied into a local before the null check. A subscriber
            // removed on another thread between the check and the call then cannot cause a
            // NullReferenceException.
            EventHandler<NetworkInterfaceConnectedEventArgs> newHandler = NetworkInterfaceConnected;
            if (newHandler != null)
            {
                // The event is raised with a null sender, so handlers must rely only on the event
                // arguments, which are passed on unchanged.
                newHandler(null, newNetworkInterfaceConnectedEventArgs);
            }
        }
        //--------------------------------------------------------------------------------
        private void BWCServiceController_NetworkInfoChagned(object sender, NetworkInfoChangedEventArgs newNetworkInfoChangedEventArgs)
        {
            // Uses the same copy-then-check pattern as the connected relay, for network info
            // changes.
            EventHandler<NetworkInfoChangedEventArgs> newHandler = NetworkInfoChanged;
            if (newHandler != null)
            {
                newHandler(null, newNetworkInfoChangedEventArgs);
            }
        }

        //--------------------------------------------------------------------------------
        public event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;
        public event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChanged;
        //--------------------------------------------------------------------------------
        public void RefreshCachedData()
        {
            BWCServiceController.RefreshCachedData(true);
        }

        //--------------------------------------------------------------------------------
        public bool ClearNetworkInfoAndInterfaceLists()
        {
            bool bResult = BWCServiceController.ClearNetworkInfoAndInterfaceLists(true);
            return bResult;
        }

        //--------------------------------------------------------------------------------
        public bool DoesAcessPointHaveAProfile(IAccessPointInfo accessPointInfo, out bool bHasProfile)
        {
            // The profile answer comes back through bHasProfile, separate from the returned flag.
            bool bResult = BWCServiceController.DoesAcessPointHaveAProfile(accessPointInfo, out bHasProfile, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        // listPreferredBSSID - the BSSIDs to try initially for the specified SSID - in order of preference
        // strInterfaceGUID - the desired interface GUID or <empty> for wildcard.
        public bool ConnectToAccessPoint(IAccessPointInfo accessPointInfo, List<string> listPreferredBSSID = null, string strInterfaceGUID = "")
        {
            // The optional arguments are forwarded as given. A call that omits them passes a null
            // BSSID list and an empty interface GUID.
            bool bResult = BWCServiceController.ConnectToAccessPoint(accessPointInfo, listPreferredBSSID, strInterfaceGUID, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetMultiStationCount(out int iCount)
        {
            bool bResult = BWCServiceController.GetMultiStationCount(out iCount, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetMultiStationCount(int iCount)
        {
            // The count is forwarded without any range check in this method.
            bool bResult = BWCServiceController.SetMultiStationCount(iCount, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo)
        {
            bool bResult = BWCServiceController.GetAvailableAccessPointList(out listAccessPointInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected)
        {
            bool bResult = BWCServiceController.GetConnectedAccessPointDetailsList(out listAccessPointInfoConnected, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo)
        {
            bool bResult = BWCServiceController.GetAvailableWifiNetworkInterfaceList(out listWifiNetworkInterfaceInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public List<INetworkInfo> GetNetworkInfoList()
        {
            // Returns the list itself with no success flag. The overload below reports success
            // separately and passes the list through its out parameter.
            List<INetworkInfo> listNetworkInfo = BWCServiceController.GetNetworkInfoList();
            return listNetworkInfo;
        }
        //--------------------------------------------------------------------------------
        public bool GetNetworkInfoList(out List<INetworkInfo> listNetworkInfo)
        {
            bool bResult = BWCServiceController.GetNetworkInfoList(out listNetworkInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public List<INetworkInterfaceInfoDetailed> GetNetworkInterfaceInfoDetailedList()
        {
            // Returns the detailed interface list directly; GetNetworkInterfaceDetails fetches a
            // single entry by MAC address instead.
            List<INetworkInterfaceInfoDetailed> listNetworkInterfaceInfoDetailed = BWCServiceController.GetNetworkInterfaceInfoDetailedList();
            return listNetworkInterfaceInfoDetailed;
        }
        //--------------------------------------------------------------------------------
        public List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList()
        {
            List<INetworkInterfaceInfo> listNetworkInterfaceInfo = BWCServiceController.GetNetworkInterfaceInfoList();
            return listNetworkInterfaceInfo;
        }
        //--------------------------------------------------------------------------------
        public bool GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo)
        {
            // Out-parameter counterpart of GetNetworkInterfaceInfoList, calling the controller's
            // GetNetworkInterfaceList.
            bool bResult = BWCServiceController.GetNetworkInterfaceList(out listNetworkInterfaceInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed)
        {
            // The MAC address string is passed through in whatever format the caller supplies.
            bool bResult = BWCServiceController.GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetNetworkInfoLimits(INetworkInfo networkInfo)
        {
            // Forwards the whole INetworkInfo object; the controller decides which of its fields
            // to apply.
            bool bResult = BWCServiceController.SetNetworkInfoLimits(networkInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown)
        {
            // Both default limits come back from one call through out parameters.
            bool bResult = BWCServiceController.GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList()
        {
            // Direct-return form like GetNetworkInfoList, using the controller's currently
            // connected variant; the two methods below follow the same pattern.
            List<INetworkInfo> listNetworkInfo = BWCServiceController.GetCurrentlyConnectedNetworkInfoList();
            return listNetworkInfo;
        }
        //--------------------------------------------------------------------------------
        public List<INetworkInterfaceInfoDetailed> GetCurrentlyConnectedNetworkInterfaceInfoDetailedList()
        {
            List<INetworkInterfaceInfoDetailed> listNetworkInterfaceInfoDetailed = BWCServiceController.GetCurrentlyConnectedNetworkInterfaceInfoDetailedList();
            return listNetworkInterfaceInfoDetailed;
        }
        //--------------------------------------------------------------------------------
        public List<INetworkInterfaceInfo> GetCurrentlyConnectedNetworkInterfaceInfoList()
        {
            List<INetworkInterfaceInfo> listNetworkInterfaceInfo = BWCServiceController.GetCurrentlyConnectedNetworkInterfaceInfoList();
            return listNetworkInterfaceInfo;
        }

        //--------------------------------------------------------------------------------
        public bool GetNetworkInfoIDFromNetworkInterfaceInfoID(int iNetworkInterfaceInfoID, out int iNetworkInfoID)
        {
            // Unlike most calls here, this one passes no trailing true, and the controller's
            // result is returned directly.
            return BWCServiceController.GetNetworkInfoIDFromNetworkInterfaceInfoID(iNetworkInterfaceInfoID, out iNetworkInfoID);
        }

        //--------------------------------------------------------------------------------
        public INetworkInfo GetNetworkInfoForNetworkInterfaceInfoID(int iNetworkInterfaceInfoID)
        {
            // Returns the network info object for an interface ID in one step, where the method
            // above yields only the ID.
            INetworkInfo networkInfo = BWCServiceController.GetNetworkInfoForNetworkInterfaceInfoID(iNetworkInterfaceInfoID);
            return networkInfo;
        }
        //--------------------------------------------------------------------------------
        public bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, out long lUploadLimit, out long lDownloadLimit)
        {
            // Returns both current limits for the given network through out parameters, again
            // without the trailing true.
            return BWCServiceController.GetCurrentUploadDownloadLimits(networkInfo, out lUploadLimit, out lDownloadLimit);
        }
    }
}

/*
 * Front for network data. It raises events when an interface connects or when network info
 * changes. It lists Wi-Fi access points and adapters and connects to an access point. It returns
 * networks and interfaces, either all of them or only those currently connected. Interfaces link
 * to networks by ID. Some calls return lists directly, while others return a success bool and pass
 * results through out parameters.
 */
using System;
using System.Collections.Generic;

namespace ZaldeLio
{
   public interface INetworkManager
   {
      event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;
      event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChanged;

      void RefreshCachedData();
      bool ClearNetworkInfoAndInterfaceLists();

      //access points
      bool DoesAcessPointHaveAProfile(IAccessPointInfo accessPointInfo, out bool bHasProfile);
      /// <summary>
      /// listPreferredBSSID defaults to null and strInterfaceGUID to an empty string. C# compiles
      /// these defaults into each caller, so changing them needs callers rebuilt.
      /// </summary>
      bool ConnectToAccessPoint(IAccessPointInfo accessPointInfo, List<string> listPreferredBSSID = null, string strInterfaceGUID = "");
      bool GetMultiStationCount(out int iCount);
      bool SetMultiStationCount(int iCount);
      bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo);
      bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected);
      bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo);

      //networks and interfaces
      List<INetworkInfo> GetNetworkInfoList();
      List<INetworkInterfaceInfoDetailed> GetNetworkInterfaceInfoDetailedList();
      List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList();
      bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed);
      bool SetNetworkInfoLimits(INetworkInfo networkInfo);
      bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown);

      //currently connected
      List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList();
      List<INetworkInterfaceInfoDetailed> GetCurrentlyConnectedNetworkInterfaceInfoDetailedList();
      List<INetworkInterfaceInfo> GetCurrentlyConnectedNetworkInterfaceInfoList();

      /// <summary>
      /// Returns only the network ID with a success flag; the next method returns the INetworkInfo
      /// itself.
      /// </summary>
      bool GetNetworkInfoIDFromNetworkInterfaceInfoID(int iNetworkInterfaceInfoID, out int iNetworkInfoID);
      INetworkInfo GetNetworkInfoForNetworkInterfaceInfoID(int iNetworkInterfaceInfoID);
      bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, out long lUploadLimit, out long lDownloadLimit);
   }
}

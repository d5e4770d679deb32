/*
 * Exposes a COM class to managed code through COM interop. Creating a NetworkManagerClass makes
 * the runtime create the COM object registered under the GUID in the attributes, as FCanCreate
 * marks the type creatable. Every method below is extern and InternalCall, so it has no managed
 * body and each call goes to that COM object. Results return as out parameters, which the
 * marshaler converts from BSTRs, SAFEARRAYs and integers into strings, typed arrays and ints.
 * ComSourceInterfaces names _INetworkManagerEvents as the event source the class exposes, and
 * ClassInterfaceType.None means no class interface is generated, so members are reached through
 * the implemented interfaces.
 */
namespace MibeNo {
    using System.Runtime.InteropServices;

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("E98B67D8-F4B9-4706-9EE1-A24466FDCDA8")]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("MibeNo._INetworkManagerEvents\0\0")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class NetworkManagerClass : INetworkManager, NetworkManager, _INetworkManagerEvents_Event {

        /// <summary>
        /// Returns interface data as six separate arrays. Two are SAFEARRAYs of BSTR, marshaled to
        /// string[], and four are SAFEARRAYs of VT_I4, marshaled to int[]. Nothing in this
        /// declaration makes the arrays the same length. Code that reads one index across all six
        /// therefore depends on the COM object filling them in step, so check the lengths before
        /// you index across them. DispId 1 is the identifier late-bound IDispatch callers use for
        /// this member. The MarshalAs subtypes must match what the COM object writes, because a
        /// mismatch corrupts or fails the conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void GetNetworkInterfaceList(
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayMACAddress,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayName,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInfoID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceState);

        /// <summary>
        /// Sends three values and gets nothing back. The MAC address goes in as a BSTR, and the two
        /// limits go in by value as 64-bit integers. The limits have the same width as the VT_I8
        /// bandwidth arrays that GetNetworkInfoList returns, so values read there fit here without
        /// narrowing. The declaration states no units and no valid range, so what zero or a
        /// negative value means is up to the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void SetNetworkLimits(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrMACAddress,
            [System.Runtime.InteropServices.In()] long i64BandwidthUp,
            [System.Runtime.InteropServices.In()] long i64BandwidthDown);

        /// <summary>
        /// Looks up a single interface by a MAC address string, the same kind of value
        /// GetNetworkInterfaceList returns in ppArrayMACAddress. Results return as scalars rather
        /// than arrays. The five text fields, the name, IPv4 and IPv6 addresses, default gateway
        /// and subnet mask, are BSTRs marshaled to string, so addresses reach the caller as text
        /// and must be parsed if needed. The ten int outs have no MarshalAs, so each uses the
        /// default marshaling of a pointer to a 32-bit integer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void GetNetworkInterfaceDetails(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrMACAddress,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrName,
            out int plNetworkInterfaceID,
            out int plNetworkInfoID,
            out int plNetworkInterfaceType,
            out int plNetworkInterfaceState,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrIPV4Address,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrIPV6Address,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrDefaultGateway,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrSubnetMask,
            out int plLinkSpeedUp,
            out int plLinkSpeedDown,
            out int plWirelessLinkMode,
            out int plWirelessAPBand,
            out int plWirelessSignalstrength);

        /// <summary>
        /// Returns fourteen arrays, one per field. Three are BSTR string arrays: profile name, SSID
        /// and BSSID. One is a VT_BOOL array, ppArraySecurityEnabled, whose elements the marshaler
        /// converts from VARIANT_BOOL to bool. The other ten are VT_I4 int arrays, and nine of them
        /// hold link figures such as signal strength, rates and error counts.
        /// ppArrayNetworkInterfaceID shares its name and int type with the array from
        /// GetNetworkInterfaceList. As with the other list methods, nothing here ties the array
        /// lengths together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void GetConnectedAccessPointDetailsList(
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayProfileName,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArraySSID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayBSSID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BOOL)] out bool[] ppArraySecurityEnabled,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayPhyType,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArraySignalStrength,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayTxRate,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayRxRate,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayFCSErrors,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayDecryptErrors,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayRetries,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayTransmissionErrors,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayPacketErrors);

        /// <summary>
        /// Takes a single input, bOnlyRivet, and returns seventeen arrays. The input has no
        /// MarshalAs, so it uses COM interop's default VARIANT_BOOL form for bool. Three arrays are
        /// BSTR strings: SSID, BSSID and DataRates. DataRates holds one string per entry rather
        /// than a nested numeric array, so any list of rates in it must be split from text. The
        /// other fourteen are VT_I4 ints, covering channel, band, score, PHY type and utilization,
        /// plus the HT_ and VHT_ groups of fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void GetAvailableAccessPointList(
            [System.Runtime.InteropServices.In()] bool bOnlyRivet,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArraySSID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayBSSID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayChannel,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArraySignalStrength,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayBand,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayScore,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayPhyType,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayBSSChannelUtilization,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayDataRates,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayHT_ChannelWidth,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayHT_ShortGuardInterval,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayHT_MCS,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayHT_SpatialStreams,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayHT_MaxDataRate,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayVHT_ChannelWidth,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayVHT_ShortGuardInterval,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayVHT_SUMIMOBeamforming);

        /// <summary>
        /// Returns nine arrays: four of BSTR strings, one of ints, one of VT_BOOL and three of
        /// VT_I8. The VT_I8 arrays are ppArrayBandwidthUp, ppArrayBandwidthDown and
        /// ppArrayTimeLastConnected, and they marshal to long[], so values above the 32-bit range
        /// stay intact. The two bandwidth arrays have the same 64-bit width as the parameters of
        /// SetNetworkLimits. ppArrayNetworkInfoID has the same name and type as the array from
        /// GetNetworkInterfaceList. The declaration gives no format for ppArrayTimeLastConnected,
        /// so its meaning rests on the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        public virtual extern void GetNetworkInfoList(
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayMACAddress,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayName,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInfoID,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BOOL)] out bool[] ppArrayCurrentlyConnected,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayIPV4Address,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayIPV6Address,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayBandwidthUp,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayBandwidthDown,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayTimeLastConnected);

        /// <summary>
        /// Takes the same bOnlyRivet flag as GetAvailableAccessPointList and returns two arrays:
        /// descriptions as BSTR strings and a VT_I4 state value for each entry. Neither array
        /// carries a MAC address or an ID. Matching these entries to the other lists can therefore
        /// only go through the description text or through position, and the declaration guarantees
        /// neither.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern void GetAvailableWifiNetworkInterfaceList(
            [System.Runtime.InteropServices.In()] bool bOnlyRivet,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayDescription,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayWifiInterfaceState);

        /// <summary>
        /// Takes no arguments and returns nothing, so the caller gets no confirmation. Any effect
        /// happens inside the COM object and shows only in what later calls return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern void ClearNetworkInfoAndInterfaceLists();

        /// <summary>
        /// Takes an SSID as a BSTR and returns a managed bool. It lets a caller learn, before
        /// calling ConnectToAccessPoint, what the COM object reports for that SSID. This matters
        /// when the call would pass bRequireProfile as true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern bool DoesAcessPointHaveAProfile(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSSID);

        /// <summary>
        /// Sends all its values in and returns nothing. The managed string[] of preferred BSSIDs is
        /// marshaled into a SAFEARRAY of BSTR, so its elements must be strings in whatever form the
        /// COM object expects. The interface GUID is passed as a BSTR rather than a System.Guid, so
        /// the caller must format it as text first. The two flags have no MarshalAs, so they use
        /// COM interop's default VARIANT_BOOL form for bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern void ConnectToAccessPoint(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSSID,
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] pArrayPreferredBSSID,
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrInterfaceGUID,
            [System.Runtime.InteropServices.In()] bool bRequireProfile,
            [System.Runtime.InteropServices.In()] bool bConnectOnCurrentlyConnectedInterface);
    }
}

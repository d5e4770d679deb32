/*
 * Declares managed views of three COM dual interfaces so the runtime can call into a native
 * component. One sets and reads rules keyed by process name or domain name, one lists and
 * configures network interfaces and wireless access points, and one reports service and driver
 * state. Nothing is implemented here: every call crosses into the COM object. List results come
 * back as parallel out arrays, decoded either by the SafeArrayMarshaler custom marshaler or by the
 * runtime's built-in SAFEARRAY marshaling. Member order fixes the vtable slots and DispIds fix
 * late-bound dispatch, so both must match the native type library exactly.
 */
using System;
using System.Runtime.InteropServices;
using Torritix.Obviria.Interop;

namespace MibeNo
{
    /// <summary>
    /// The Guid is the IID the runtime passes to QueryInterface when a COM object is cast to this
    /// interface, so it must equal the native IID. With no InterfaceType attribute, a ComImport
    /// interface is treated as dual. Early-bound calls therefore start after the IUnknown and
    /// IDispatch slots and follow declaration order, so reordering, inserting or removing members
    /// here shifts every later call to the wrong native method. The TypeLibType flags only describe
    /// the type as it appears in a type library.
    /// </summary>
    [ComImport,
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
    Guid("5C103529-51EB-4047-9CCF-DBBAFA19DBDC")]
    public interface IRulesManager
    {
        /// <summary>
        /// Takes no arguments and returns nothing. As with every void member in these interfaces,
        /// PreserveSig is off by default, so a failing HRESULT from the native side is thrown as an
        /// exception rather than returned.
        /// </summary>
        [DispId(1)]
        void ClearProcessDomainRules();

        /// <summary>
        /// bActive is a plain bool, which COM interop marshals as VARIANT_BOOL by default. Each of
        /// the twelve out arrays goes through SafeArrayMarshaler. The runtime passes the
        /// MarshalCookie text ("BSTR", "BOOL", "I4" or "I8") to the marshaler when it obtains an
        /// instance, and the managed element types are string, bool, int and long to match. Each
        /// per-item field arrives as its own array rather than as an array of records.
        /// </summary>
        [DispId(2)]
        void GetProcessList ( [In] bool bActive,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")] 
                              out string [] ppArrayName,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                              out string[] ppArrayDescription,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")] 
                              out string[] ppArrayImageName,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BOOL")]
                              out bool[] ppArrayActive,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                              out int[] ppArrayNetworkInterfaceID,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                              out int[] ppArrayRuleState,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                              out long[] ppArrayCurrentBandwidthUsageUp,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                              out long[] ppArrayCurrentBandwidthUsageDown,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                              out long[] ppArrayCurrentBandwidthDroppedUp,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                              out long[] ppArrayCurrentBandwidthDroppedDown,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                              out int[] ppArrayCurrentAverageLatencyUp,
                              [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                              out int[] ppArrayCurrentAverageLatencyDown);

        /// <summary>
        /// Reads one rule, looked up by a process name sent as a BSTR. The category BSTR is
        /// converted into a managed string. The two flags come back as VARIANT_BOOL and the three
        /// numbers as 32-bit ints. SetProcessRule takes an extra rule string that this method does
        /// not return.
        /// </summary>
        [DispId(3)]
        void GetProcessRule([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName,
                            [MarshalAs(UnmanagedType.BStr)] out string pbstrCategory,
                            out bool pbHidden,
                            out bool pbPinned,
                            out int plPriority,
                            out int plBandwidthUp,
                            out int plBandwidthDown);

        /// <summary>
        /// All eight parameters are input only. The bandwidth values here are 32-bit ints, whereas
        /// SetNetworkLimits takes Int64. Callers holding long values must range-check them, since a
        /// C# cast to int truncates in an unchecked context and throws OverflowException in a
        /// checked one.
        /// </summary>
        [DispId(4)]
        void SetProcessRule([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName,
                            [In, MarshalAs(UnmanagedType.BStr)] string bstrProcessRule,
                            [In, MarshalAs(UnmanagedType.BStr)] string bstrCategory,
                            [In] bool bHidden,
                            [In] bool bPinned,
                            [In] int lPriority,
                            [In] int lBandwidthUp,
                            [In] int lBandwidthDown);

        /// <summary>
        /// Identifies the entry by the same two strings that SetProcessRule receives first: the
        /// process name and the rule string.
        /// </summary>
        [DispId(5)]
        void RemoveProcessRule([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName,
                               [In, MarshalAs(UnmanagedType.BStr)] string bstrProcessRule);

        /// <summary>
        /// The parameter list is identical to GetProcessList: twelve out arrays with the same
        /// cookies and element types. Decoding code can be shared between the two, but they remain
        /// separate vtable slots and DispIds.
        /// </summary>
        [DispId(6)]
        void GetDomainList ( [In] bool bActive,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                             out string[] ppArrayName,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                             out string[] ppArrayDescription,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                             out string[] ppArrayImageName,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BOOL")]
                             out bool[] ppArrayActive,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                             out int[] ppArrayNetworkInterfaceID,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                             out int[] ppArrayRuleState,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                             out long[] ppArrayCurrentBandwidthUsageUp,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                             out long[] ppArrayCurrentBandwidthUsageDown,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                             out long[] ppArrayCurrentBandwidthDroppedUp,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                             out long[] ppArrayCurrentBandwidthDroppedDown,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                             out int[] ppArrayCurrentAverageLatencyUp,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                             out int[] ppArrayCurrentAverageLatencyDown);

        /// <summary>
        /// Mirrors GetProcessRule, with a domain name as the lookup key. It returns the same six
        /// values with the same marshaling.
        /// </summary>
        [DispId(7)]
        void GetDomainRule([In, MarshalAs(UnmanagedType.BStr)] string bstrDomainName,
                           [MarshalAs(UnmanagedType.BStr)] out string pbstrCategory,
                           out bool pbHidden,
                           out bool pbPinned,
                           out int plPriority,
                           out int plBandwidthUp,
                           out int plBandwidthDown);

        /// <summary>
        /// Mirrors SetProcessRule for domains, including the 32-bit bandwidth arguments and the
        /// extra rule string that GetDomainRule does not return.
        /// </summary>
        [DispId(8)]
        void SetDomainRule([In, MarshalAs(UnmanagedType.BStr)] string bstrDomainName,
                           [In, MarshalAs(UnmanagedType.BStr)] string bstrDomainRule,
                           [In, MarshalAs(UnmanagedType.BStr)] string bstrCategory,
                           [In] bool bHidden,
                           [In] bool bPinned,
                           [In] int lPriority,
                           [In] int lBandwidthUp,
                           [In] int lBandwidthDown);

        /// <summary>
        /// Takes the same name-and-rule pair that SetDomainRule receives.
        /// </summary>
        [DispId(9)]
        void RemoveDomainRule([In, MarshalAs(UnmanagedType.BStr)] string bstrDomainName,
                              [In, MarshalAs(UnmanagedType.BStr)] string bstrDomainRule);
        /// <summary>
        /// Unlike the list methods above, this uses the runtime's built-in SAFEARRAY marshaling
        /// with a VT_BSTR element type. The returned SAFEARRAY is converted straight into a string
        /// array, and only names are returned.
        /// </summary>
        [DispId(10)]
        void GetRecentDomainList([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
                                 out string[] ppArrayName);
    }

    /// <summary>
    /// Same dual-interface rules as IRulesManager: the Guid must match the native IID, and member
    /// order defines the vtable. Attribute order within the brackets has no effect.
    /// </summary>
    [ComImport,
    Guid("ED99172A-4AEA-46B7-885E-CB4188B62530"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface INetworkManager
    {
        
        /// <summary>
        /// Returns six arrays through SafeArrayMarshaler: two string arrays and four int arrays.
        /// The interface ID and info ID values are the same kinds of integers that
        /// GetNetworkInterfaceDetails returns one at a time.
        /// </summary>
        [DispId(1)]
        void GetNetworkInterfaceList ( [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                                       out string[] ppArrayMACAddress,
                                       [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                                       out string[] ppArrayName,
                                       [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                                       out int[] ppArrayNetworkInterfaceID,
                                       [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                                       out int[] ppArrayNetworkInfoID,
                                       [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                                       out int[] ppArrayNetworkInterfaceType,
                                       [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                                       out int[] ppArrayNetworkInterfaceState);

        /// <summary>
        /// Both limits are plain Int64 and marshal as 64-bit integers without a MarshalAs
        /// attribute. This is wider than the int bandwidths that the rule setters take.
        /// </summary>
        [DispId(2)]
        void SetNetworkLimits([In, MarshalAs(UnmanagedType.BStr)] string bstrMACAddress, 
                              [In] Int64 i64BandwidthUp, 
                              [In] Int64 i64BandwidthDown);

        /// <summary>
        /// Fetches one interface, keyed by the string given in bstrMACAddress. It returns fourteen
        /// values: five BSTRs converted to managed strings (name, two addresses, gateway and mask)
        /// and nine 32-bit ints. The link speeds are int here, while the network info bandwidths
        /// are Int64 arrays.
        /// </summary>
        [DispId(3)]
        void GetNetworkInterfaceDetails([In, MarshalAs(UnmanagedType.BStr)] string bstrMACAddress,
                                        [MarshalAs(UnmanagedType.BStr)] out string pbstrName,
                                        out int plNetworkInterfaceID,
                                        out int plNetworkInfoID,
                                        out int plNetworkInterfaceType,
                                        out int plNetworkInterfaceState,
                                        [MarshalAs(UnmanagedType.BStr)] out string pbstrIPV4Address,
                                        [MarshalAs(UnmanagedType.BStr)] out string pbstrIPV6Address,
                                        [MarshalAs(UnmanagedType.BStr)] out string pbstrDefaultGateway,
                                        [MarshalAs(UnmanagedType.BStr)] out string pbstrSubnetMask,
                                        out int plLinkSpeedUp,
                                        out int plLinkSpeedDown,
                                        out int plWirelessLinkMode,
                                        out int plWirelessAPBand,
                                        out int plWirelessSignalstrength);


        /// <summary>
        /// Uses built-in SAFEARRAY marshaling for all fourteen out arrays, not the custom
        /// marshaler. VT_BOOL elements become bool and VT_I4 elements become int. The
        /// SafeArraySubType must match what the native side stores, so switching a parameter
        /// between the two marshaling styles changes how its SAFEARRAY is read.
        /// </summary>
        [DispId(4)]
        void GetConnectedAccessPointDetailsList([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] 
                                                out string[] ppArrayProfileName,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] 
                                                out string[] ppArraySSID,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
                                                out string[] ppArrayBSSID,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                                out int[] ppArrayNetworkInterfaceID,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)]
                                                out bool[] ppArraySecurityEnabled,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayPhyType,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArraySignalStrength,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayTxRate,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayRxRate,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayFCSErrors,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayDecryptErrors,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayRetries,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayTransmissionErrors,
                                                [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                                out int[] ppArrayPacketErrors);

        /// <summary>
        /// bOnlyRivet is an input VARIANT_BOOL that is passed through unchanged. The method returns
        /// seventeen arrays through built-in SAFEARRAY marshaling. Most are int, but SSID, BSSID
        /// and data rates are BSTRs, so each access point's data rates arrive as a single string
        /// rather than as numbers.
        /// </summary>
        [DispId(5)]
        void GetAvailableAccessPointList([In]
                                         bool bOnlyRivet,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] 
                                         out string[] ppArraySSID,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
                                         out string[] ppArrayBSSID,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayChannel,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArraySignalStrength,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayBand,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayScore,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayPhyType,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayBSSChannelUtilization,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
                                         out string[] ppArrayDataRates,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayHT_ChannelWidth, 
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayHT_ShortGuardInterval,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayHT_MCS, 
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayHT_SpatialStreams,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayHT_MaxDataRate,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayVHT_ChannelWidth,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayVHT_ShortGuardInterval,
                                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                         out int[] ppArrayVHT_SUMIMOBeamforming);

        /// <summary>
        /// Goes back to SafeArrayMarshaler for its nine arrays. The bandwidths and last-connected
        /// times use the "I8" cookie with Int64 element types, and the connected flags use "BOOL"
        /// with bool.
        /// </summary>
        [DispId(6)]
        void GetNetworkInfoList([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                                out string[] ppArrayMACAddress,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                                out string[] ppArrayName,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I4")]
                                out int[] ppArrayNetworkInfoID,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BOOL")]
                                out bool[] ppArrayCurrentlyConnected,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                                out string[] ppArrayIPV4Address,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "BSTR")]
                                out string[] ppArrayIPV6Address,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                                out Int64[] ppArrayBandwidthUp,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                                out Int64[] ppArrayBandwidthDown,
                                [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "I8")]
                                out Int64[] ppArrayTimeLastConnected);

        /// <summary>
        /// Takes the same bOnlyRivet input as GetAvailableAccessPointList. It returns only two
        /// arrays, descriptions as BSTR and states as VT_I4, through built-in marshaling.
        /// </summary>
        [DispId(7)]
        void GetAvailableWifiNetworkInterfaceList([In]
                                              bool bOnlyRivet,
                                              [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
                                              out string[] ppArrayDescription,
                                              [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                              out int[] ppArrayWifiInterfaceState);


        /// <summary>
        /// Takes no arguments. Like the other void members, it reports failure only by throwing.
        /// </summary>
        [DispId(8)]
        void ClearNetworkInfoAndInterfaceLists();

        /// <summary>
        /// Because PreserveSig is off, the runtime expects the native method to return an HRESULT
        /// and write the result to a trailing VARIANT_BOOL out parameter. The managed bool return
        /// is filled from that parameter, and a failing HRESULT throws instead of returning false.
        /// The spelling of the method name does not affect vtable or DispId calls.
        /// </summary>
        [DispId(9)]
        bool DoesAcessPointHaveAProfile([In, MarshalAs(UnmanagedType.BStr)] string bstrSSID);

        /// <summary>
        /// The preferred BSSIDs are sent as a SAFEARRAY of BSTR. The interface identifier travels
        /// as a BSTR string, not as a Guid value. The two trailing flags marshal as VARIANT_BOOL.
        /// </summary>
        [DispId(10)]
        void ConnectToAccessPoint([In, MarshalAs(UnmanagedType.BStr)] string bstrSSID,
                                  [In,MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayPreferredBSSID,
                                  [In, MarshalAs(UnmanagedType.BStr)] string bstrInterfaceGUID,
                                  [In] bool bRequireProfile,
                                  [In] bool bConnectOnCurrentlyConnectedInterface);

        /// <summary>
        /// A read-write COM property takes two consecutive vtable slots, the getter followed by the
        /// setter. Both use DispId 11, as propget and propput, so adding or removing an accessor
        /// shifts the slots after it.
        /// </summary>
        [DispId(11)]
        int MultiStationCount { get; set; }
    }



    /// <summary>
    /// Same dual-interface rules as the other two: the Guid must match the native IID, and
    /// declaration order defines the vtable slots.
    /// </summary>
    [ComImport,
    Guid("DB7A2977-559A-49A8-938B-97E3BE480AD8"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IServiceManager
    {
        /// <summary>
        /// FHidden only marks the method as hidden in a type library and does not stop it from
        /// being called. The two ints and the string are passed through untyped, and the meaning of
        /// each value is decided on the native side. The results come back as a SAFEARRAY of BSTR.
        /// </summary>
        [DispId(1)]
        [TypeLibFunc(TypeLibFuncFlags.FHidden)]
        void Diagnostics([In] int lAction,
                         [In] int lParameter1,
                         [In] int lParameter2,
                         [In, MarshalAs(UnmanagedType.BStr)] string bstrParameter3,
                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDiagnosticResults);
        
        /// <summary>
        /// A read-only property, so it occupies a single propget slot and has no setter. Each read
        /// is a call into the native object.
        /// </summary>
        [DispId(2)]
        int DriverState { get; }

        /// <summary>
        /// bOnlyActive is sent as VARIANT_BOOL. The method returns five arrays through built-in
        /// SAFEARRAY marshaling: three of BSTR and two of VT_I4 for type and state.
        /// </summary>
        [DispId(3)]
        void GetWin32ServiceList([In] bool bOnlyActive,
                                 [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
                                 out string[] ppArrayName,
                                 [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
                                 out string[] ppArrayDisplayName,
                                 [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] 
                                 out string[] ppArrayDescription,
                                 [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
                                 out int[] ppArrayServiceType,
                                 [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] 
                                 out int[] ppArrayServiceState);

    }



}

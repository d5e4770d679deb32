/*
 * Declares managed bindings for three COM classes and the enums that their integer parameters and
 * results can be compared against. The classes' methods get, set and remove rules keyed by process
 * or domain name, list Windows services, and run upload and download tests. Each class is
 * ComImport with a fixed Guid, so creating it with new asks COM for that class. Each extern
 * InternalCall method is then forwarded by the runtime to the matching member of the COM object
 * rather than run in .NET. Results come back through out parameters, many of them SAFEARRAYs
 * converted to .NET arrays. A dispatch event interface and two matching delegates carry
 * interface-connected and info-changed notifications.
 */
namespace MibeNo {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this Guid makes new RulesManagerClass() create the COM class registered under
    /// that CLSID, and creation throws a COMException if nothing is registered under it.
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so the object
    /// is reached only through the interfaces it lists. FCanCreate marks the type as creatable.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("1CB8AF81-3A9E-4234-8D3E-7607F807A723")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class RulesManagerClass : IRulesManager, RulesManager {
        
        /// <summary>
        /// Takes and returns nothing. The method has no PreserveSig, so a failure HRESULT from the
        /// server is thrown as an exception rather than returned. The same holds for every method
        /// of the three classes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void ClearProcessDomainRules();
        
        /// <summary>
        /// Fills twelve out arrays in one call. Each SafeArray subtype fixes the element
        /// conversion: VT_BSTR to string, VT_BOOL to bool, VT_I4 to int and VT_I8 to long. Usage
        /// and dropped counters are therefore 64-bit while latencies are 32-bit. If the server's
        /// SAFEARRAY element type differs from the declared subtype, marshaling throws
        /// SafeArrayTypeMismatchException, so these subtypes can only change together with the
        /// server.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void GetProcessList([System.Runtime.InteropServices.InAttribute()] bool bActive, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayDescription, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayImageName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BOOL)] out bool[] ppArrayActive, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceID, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayRuleState, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthUsageUp, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthUsageDown, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthDroppedUp, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthDroppedDown, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayCurrentAverageLatencyUp, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayCurrentAverageLatencyDown);
        
        /// <summary>
        /// Passes bstrProcessName to the server as a BSTR and receives each field through its own
        /// out parameter. Priority and both bandwidth values are 32-bit ints, so the -1 constants
        /// NO_PRIORITY_VALUE and NO_BANDWIDTH_VALUE below fit them after a cast to int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void GetProcessRule([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrProcessName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrCategory, [System.Runtime.InteropServices.OutAttribute()] out bool pbHidden, [System.Runtime.InteropServices.OutAttribute()] out bool pbPinned, [System.Runtime.InteropServices.OutAttribute()] out int plPriority, [System.Runtime.InteropServices.OutAttribute()] out int plBandwidthUp, [System.Runtime.InteropServices.OutAttribute()] out int plBandwidthDown);
        
        /// <summary>
        /// After the name, takes the same fields that GetProcessRule returns and in the same order,
        /// with one addition: bstrProcessRule sits between the name and the category. A
        /// read-modify-write round trip needs that extra string from the caller, since
        /// GetProcessRule has no out parameter for it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void SetProcessRule([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrProcessName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrProcessRule, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCategory, [System.Runtime.InteropServices.InAttribute()] bool bHidden, [System.Runtime.InteropServices.InAttribute()] bool bPinned, [System.Runtime.InteropServices.InAttribute()] int lPriority, [System.Runtime.InteropServices.InAttribute()] int lBandwidthUp, [System.Runtime.InteropServices.InAttribute()] int lBandwidthDown);
        
        /// <summary>
        /// Keyed by the process name and the rule string, the same pair that SetProcessRule takes
        /// as its first two arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void RemoveProcessRule([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrProcessName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrProcessRule);
        
        /// <summary>
        /// Has the same out parameter list as GetProcessList, name for name and type for type. Code
        /// that reads one result set can therefore read the other; only the DispId and the call
        /// differ.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        public virtual extern void GetDomainList([System.Runtime.InteropServices.InAttribute()] bool bActive, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayDescription, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayImageName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BOOL)] out bool[] ppArrayActive, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceID, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayRuleState, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthUsageUp, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthUsageDown, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthDroppedUp, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I8)] out long[] ppArrayCurrentBandwidthDroppedDown, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayCurrentAverageLatencyUp, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayCurrentAverageLatencyDown);
        
        /// <summary>
        /// Mirrors GetProcessRule for a domain name, with the same out parameters in the same
        /// order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern void GetDomainRule([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrDomainName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrCategory, [System.Runtime.InteropServices.OutAttribute()] out bool pbHidden, [System.Runtime.InteropServices.OutAttribute()] out bool pbPinned, [System.Runtime.InteropServices.OutAttribute()] out int plPriority, [System.Runtime.InteropServices.OutAttribute()] out int plBandwidthUp, [System.Runtime.InteropServices.OutAttribute()] out int plBandwidthDown);
        
        /// <summary>
        /// Mirrors SetProcessRule for a domain name: name, rule string, category, two flags,
        /// priority and both bandwidth ints, in that order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern void SetDomainRule([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrDomainName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrDomainRule, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCategory, [System.Runtime.InteropServices.InAttribute()] bool bHidden, [System.Runtime.InteropServices.InAttribute()] bool bPinned, [System.Runtime.InteropServices.InAttribute()] int lPriority, [System.Runtime.InteropServices.InAttribute()] int lBandwidthUp, [System.Runtime.InteropServices.InAttribute()] int lBandwidthDown);
        
        /// <summary>
        /// Keyed by the domain name and the rule string, the same pair SetDomainRule takes first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern void RemoveDomainRule([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrDomainName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrDomainRule);
        
        /// <summary>
        /// Returns names only, as one SAFEARRAY of BSTRs marshaled to string[], with no per-entry
        /// counters alongside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern void GetRecentDomainList([System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayName);
    }
    
    /// <summary>
    /// DOWNLOAD_UPLOAD is 3, which equals DOWNLOAD (1) OR UPLOAD (2). A test such as (value &amp;
    /// UPLOAD) != 0 is therefore true for both UPLOAD and DOWNLOAD_UPLOAD, while an equality test
    /// matches only one member. ToString of 3 prints DOWNLOAD_UPLOAD because that value has its own
    /// name.
    /// </summary>
    public enum RunSpeedTestOnNetworkConnectType
    {
        /// <summary>
        /// -1 lies outside the 0 to 3 range the other members use, so it can mark a value that was
        /// never set. The matching enum further down has no such member.
        /// </summary>
        RunSpeedTestOnNetworkConnectTypeInvalid = -1,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_NEVER = 0,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_DOWNLOAD = 1,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_UPLOAD = 2,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_DOWNLOAD_UPLOAD = 3,
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("E662684F-8F8A-4636-9734-5FBF0ACBC2EE")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public partial class ServiceManagerClass : IServiceManager, ServiceManager {
        
        /// <summary>
        /// FHidden marks the method as hidden in type library browsers, but it still binds and can
        /// be called. The action and its parameters are plain ints plus one string, and results
        /// come back as a string array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(System.Runtime.InteropServices.TypeLibFuncFlags.FHidden)]
        public virtual extern void Diagnostics([System.Runtime.InteropServices.InAttribute()] int lAction, [System.Runtime.InteropServices.InAttribute()] int lParameter1, [System.Runtime.InteropServices.InAttribute()] int lParameter2, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrParameter3, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayDiagnosticResults);
        
        /// <summary>
        /// Service type and state come back as raw int arrays, and an element can be cast to
        /// ServiceType or ServiceState below for comparison. Test types against composite members
        /// such as SERVICETYPE_WIN32 with AND, since 48 covers both 16 and 32.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void GetWin32ServiceList([System.Runtime.InteropServices.InAttribute()] bool bOnlyActive, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayDisplayName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayDescription, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayServiceType, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayServiceState);
    }
    
    /// <summary>
    /// Values 0 to 4 equal the Windows start types SERVICE_BOOT_START through SERVICE_DISABLED, so
    /// they compare directly with start types read through the Windows service APIs without
    /// translation.
    /// </summary>
    public enum ServiceStart
    {
        SERVICESTART_BOOT = 0,
        SERVICESTART_SYSTEM = 1,
        SERVICESTART_AUTO = 2,
        SERVICESTART_DEMAND = 3,
        SERVICESTART_DISABLED = 4,
    }
    
    /// <summary>
    /// Members 1 to 7 carry the same values as the Windows states SERVICE_STOPPED through
    /// SERVICE_PAUSED. StateNotInstalled takes 0, which no Windows service state uses, so
    /// default(ServiceState) is StateNotInstalled.
    /// </summary>
    public enum ServiceState
    {
        StateNotInstalled = 0,
        SERVICESTATE_STOPPED = 1,
        SERVICESTATE_START_PENDING = 2,
        SERVICESTATE_STOP_PENDING = 3,
        SERVICESTATE_RUNNING = 4,
        SERVICESTATE_CONTINUE_PENDING = 5,
        SERVICESTATE_PAUSE_PENDING = 6,
        SERVICESTATE_PAUSED = 7,
    }
    
    /// <summary>
    /// Single-bit members equal the Windows SERVICE_* type bits, and the rest are unions of them.
    /// DRIVER is 11 = 1|2|8, WIN32 is 48 = 16|32, and TYPE_ALL is 0x13F = 319 = 1|2|4|8|16|32|256.
    /// A share-process value of 32 therefore satisfies (t &amp; SERVICETYPE_WIN32) != 0, while t ==
    /// SERVICETYPE_WIN32 is false.
    /// </summary>
    public enum ServiceType
    {
        SERVICETYPE_KERNEL_DRIVER = 1,
        SERVICETYPE_FILE_SYSTEM_DRIVER = 2,
        SERVICETYPE_ADAPTER = 4,
        SERVICETYPE_RECOGNIZER_DRIVER = 8,
        SERVICETYPE_DRIVER = 11,
        SERVICETYPE_SERVICE_WIN32_OWN_PROCESS = 16,
        SERVICETYPE_SERVICE_WIN32_SHARE_PROCESS = 32,
        SERVICETYPE_WIN32 = 48,
        SERVICETYPE_INTERACTIVE_PROCESS = 256,
        SERVICETYPE_TYPE_ALL = 0x13F,
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("B90D4DE4-01A3-43FC-91E5-045D85F31C71")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public partial class SpeedTestManagerClass : ISpeedTestManager, SpeedTestManager {
        
        /// <summary>
        /// Selects a server by integer index and returns every detail as a BSTR string, distance
        /// and latency included. Any numeric use of those two values needs parsing by the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void GetServerDetails([System.Runtime.InteropServices.InAttribute()] int lServerIndex, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrTargetHostName, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrHostedBy, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrServerLocation, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrDistance, [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrLatency);
        
        /// <summary>
        /// Takes a network info id and returns the measured value through a 64-bit out parameter.
        /// The C# out keyword alone marks it as output, without OutAttribute.
        /// NO_NETWORKINFOID_VALUE below is -1 and fits this int id after a cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void RunUploadTest([System.Runtime.InteropServices.InAttribute()] int lNetworkInfoID, out long pi64BandwidthUp);
        
        /// <summary>
        /// Same shape as RunUploadTest: an int network info id in, and one 64-bit value out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void RunDownloadTest([System.Runtime.InteropServices.InAttribute()] int lNetworkInfoID, out long pi64BandwidthDown);
        
        /// <summary>
        /// Carries DispId 5, and late-bound callers reach each method by its number. DispIds here
        /// must match the server's, and they need not run contiguously.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void Cancel();
    }
    
    /// <summary>
    /// Values 0 to 7 follow the Windows Native Wifi WLAN_INTERFACE_STATE order, from not ready
    /// through authenticating. These are sequential states, not bits, so compare them with
    /// equality.
    /// </summary>
    public enum WifiInterfaceState
    {
        WIFIINTERFACESTATE_NOTREADY = 0,
        WIFIINTERFACESTATE_CONNECTED = 1,
        WIFIINTERFACESTATE_ADHOCNETWORKFORMED = 2,
        WIFIINTERFACESTATE_DISCONNECTING = 3,
        WIFIINTERFACESTATE_DISCONNECTED = 4,
        WIFIINTERFACESTATE_ASSOCIATING = 5,
        WIFIINTERFACESTATE_DISCOVERING = 6,
        WIFIINTERFACESTATE_AUTHENTICATING = 7,
    }
    
    /// <summary>
    /// Numbering starts at 1, so default(WirelessLinkMode) is 0 and equals neither member. A zeroed
    /// field therefore has no name, and Enum.IsDefined returns false for it.
    /// </summary>
    public enum WirelessLinkMode
    {
        WIRELESSLINKMODE_STATION = 1,
        WIRELESSLINKMODE_IBSS_ADHOC_WFD = 2,
    }
    
    /// <summary>
    /// InterfaceIsIDispatch makes this a pure dispatch interface. The COM side invokes its methods
    /// through IDispatch.Invoke by DispId, so the DispId values, not the method order, must match
    /// the event source. FDispatchable marks the interface as callable that way.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.GuidAttribute("45F9D964-3C92-4709-BD9B-DF8ABF7BB44E")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface _INetworkManagerEvents {
        
        /// <summary>
        /// PreserveSig keeps the signature as written instead of rewriting it around an HRESULT.
        /// lNetworkInterfaceType arrives as a plain int that can be split with
        /// NETWORKINTERFACETYPE_MASK_TYPE and NETWORKINTERFACETYPE_MASK_DEVICE below.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        void NetworkInterfaceConnected([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrMACAddress, [System.Runtime.InteropServices.InAttribute()] int lNetworkInterfaceType, [System.Runtime.InteropServices.InAttribute()] bool bConnected);
        
        /// <summary>
        /// Carries only the MAC address as a BSTR; no other detail of the change travels with the
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        void NetworkInfoChanged([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrMACAddress);
    }
    
    /// <summary>
    /// ComVisible(false) keeps this delegate out of what .NET exposes to COM. Its single BSTR
    /// string parameter matches NetworkInfoChanged, so a handler of this type fits that event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _INetworkManagerEvents_NetworkInfoChangedEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrMACAddress);
    
    /// <summary>
    /// Matches NetworkInterfaceConnected parameter for parameter (string, int, bool), so a handler
    /// of this type fits that event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _INetworkManagerEvents_NetworkInterfaceConnectedEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrMACAddress, [System.Runtime.InteropServices.InAttribute()] int lNetworkInterfaceType, [System.Runtime.InteropServices.InAttribute()] bool bConnected);
    
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0001
    {
        MAJOR = 5,
        MINOR = 1,
    }
    
    /// <summary>
    /// All four members share -1, so Enum.GetName or ToString on -1 may return any one of the four
    /// names. Compare numeric values, not names.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0002
    {
        NO_BANDWIDTH_VALUE = -1,
        NO_PRIORITY_VALUE = -1,
        NO_NETWORKINTERFACEID_VALUE = -1,
        NO_NETWORKINFOID_VALUE = -1,
    }
    
    /// <summary>
    /// Same values as ServiceState members 1 to 7 but with no member for 0, so a zeroed value of
    /// this enum has no name.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0003
    {
        SERVICESTATE_STOPPED = 1,
        SERVICESTATE_START_PENDING = 2,
        SERVICESTATE_STOP_PENDING = 3,
        SERVICESTATE_RUNNING = 4,
        SERVICESTATE_CONTINUE_PENDING = 5,
        SERVICESTATE_PAUSE_PENDING = 6,
        SERVICESTATE_PAUSED = 7,
    }
    
    /// <summary>
    /// Same values as ServiceStart, so a value cast between the two enums through int keeps its
    /// meaning.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0004
    {
        SERVICESTART_BOOT = 0,
        SERVICESTART_SYSTEM = 1,
        SERVICESTART_AUTO = 2,
        SERVICESTART_DEMAND = 3,
        SERVICESTART_DISABLED = 4,
    }
    
    /// <summary>
    /// Same values as ServiceType, composite members included: 11, 48 and 0x13F are unions of the
    /// single bits.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0005
    {
        SERVICETYPE_KERNEL_DRIVER = 1,
        SERVICETYPE_FILE_SYSTEM_DRIVER = 2,
        SERVICETYPE_ADAPTER = 4,
        SERVICETYPE_RECOGNIZER_DRIVER = 8,
        SERVICETYPE_DRIVER = 11,
        SERVICETYPE_SERVICE_WIN32_OWN_PROCESS = 16,
        SERVICETYPE_SERVICE_WIN32_SHARE_PROCESS = 32,
        SERVICETYPE_WIN32 = 48,
        SERVICETYPE_INTERACTIVE_PROCESS = 256,
        SERVICETYPE_TYPE_ALL = 0x13F,
    }
    
    /// <summary>
    /// Matches RunSpeedTestOnNetworkConnectType without the -1 member, so casting -1 to this type
    /// gives an unnamed value.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0006
    {
        RUNSPEEDTESTONNETWORKCONNECTTYPE_NEVER = 0,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_DOWNLOAD = 1,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_UPLOAD = 2,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_DOWNLOAD_UPLOAD = 3,
    }
    
    /// <summary>
    /// Three modes numbered 0 to 2. Zero is OFF, so a zeroed or default value reads as OFF.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0007
    {
        DYNAMICBANDWIDTHSERVICEMODETYPE_OFF = 0,
        DYNAMICBANDWIDTHSERVICEMODETYPE_AUTO = 1,
        DYNAMICBANDWIDTHSERVICEMODETYPE_EXTREME = 2,
    }
    
    /// <summary>
    /// Members are ordinals 0 to 7, not frequencies; BAND_5GHZ is 4, for example. Compare against
    /// the members rather than a number taken from a name. Zero is BAND_UNKNOWN.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0008
    {
        BAND_UNKNOWN = 0,
        BAND_2_4GHZ = 1,
        BAND_3_6GHZ = 2,
        BAND_4_9GHZ = 3,
        BAND_5GHZ = 4,
        BAND_5_9GHZ = 5,
        BAND_60GHZ = 6,
        BAND_900GHZ = 7,
    }
    
    /// <summary>
    /// HIDDEN is 3, which has bit 0 set like EXISTS (1), so (state &amp; 1) != 0 holds for both,
    /// while equality with EXISTS is true only for 1. UNKNOWN is -1 with all bits set, so it also
    /// passes a bit-0 test; check for it first.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0009
    {
        RULESTATE_UNKNOWN = -1,
        RULESTATE_DOESNOTEXISTS = 0,
        RULESTATE_EXISTS = 1,
        RULESTATE_HIDDEN = 3,
    }
    
    /// <summary>
    /// Same values as WirelessLinkMode, also starting at 1, so zero has no name here either.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0010
    {
        WIRELESSLINKMODE_STATION = 1,
        WIRELESSLINKMODE_IBSS_ADHOC_WFD = 2,
    }
    
    /// <summary>
    /// Values 0 to 8 follow the Windows DOT11_PHY_TYPE order, from unknown through VHT. They are
    /// sequential codes, so compare them with equality.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0011
    {
        PHYSICAL_TYPE_UNKNOWN = 0,
        PHYSICAL_TYPE_FHSS = 1,
        PHYSICAL_TYPE_DSSS = 2,
        PHYSICAL_TYPE_IRBASEBAND = 3,
        PHYSICAL_TYPE_OFDM = 4,
        PHYSICAL_TYPE_HRDSSS = 5,
        PHYSICAL_TYPE_ERP = 6,
        PHYSICAL_TYPE_HT = 7,
        PHYSICAL_TYPE_VHT = 8,
    }
    
    /// <summary>
    /// -256 is 0xFFFFFF00 in two's complement and 255 is 0x000000FF, so the two masks split a
    /// 32-bit int with no overlap. For 0x203, 0x203 &amp; 255 = 3 and 0x203 &amp; -256 = 0x200.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0012
    {
        NETWORKINTERFACETYPE_MASK_TYPE = -256,
        NETWORKINTERFACETYPE_MASK_DEVICE = 255,
    }
    
    /// <summary>
    /// Each nonzero member is a distinct power of two from 1 to 128, so members can be OR-ed
    /// together. WIRELESS | WIRELESS_5GHZ is 2 | 128 = 130, and (130 &amp; 128) != 0 detects the
    /// band bit. The enum has no Flags attribute, so ToString of 130 prints the number.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0013
    {
        NETWORKINTERFACETYPE_TYPE_UNKNOWN = 0,
        NETWORKINTERFACETYPE_TYPE_WIRED = 1,
        NETWORKINTERFACETYPE_TYPE_WIRELESS = 2,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC = 4,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD = 8,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE = 16,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_PPP = 32,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2_4GHZ = 64,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_5GHZ = 128,
    }
    
    /// <summary>
    /// Sequential ids 0 to 16, not bits. All of them fit in the low byte kept by
    /// NETWORKINTERFACETYPE_MASK_DEVICE (255), so compare a masked value by equality.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0014
    {
        NETWORKINTERFACETYPE_DEVICE_UNKNOWN = 0,
        NETWORKINTERFACETYPE_DEVICE_E2200 = 1,
        NETWORKINTERFACETYPE_DEVICE_E2400 = 2,
        NETWORKINTERFACETYPE_DEVICE_E2500 = 3,
        NETWORKINTERFACETYPE_DEVICE_E2600 = 4,
        NETWORKINTERFACETYPE_DEVICE_E3000 = 5,
        NETWORKINTERFACETYPE_DEVICE_E3000U = 6,
        NETWORKINTERFACETYPE_DEVICE_E3100 = 7,
        NETWORKINTERFACETYPE_DEVICE_E3100U = 8,
        NETWORKINTERFACETYPE_DEVICE_E3100G = 9,
        NETWORKINTERFACETYPE_DEVICE_1525 = 10,
        NETWORKINTERFACETYPE_DEVICE_1535 = 11,
        NETWORKINTERFACETYPE_DEVICE_1550 = 12,
        NETWORKINTERFACETYPE_DEVICE_1650 = 13,
        NETWORKINTERFACETYPE_DEVICE_AX500 = 14,
        NETWORKINTERFACETYPE_DEVICE_AQUAN_5GIG = 15,
        NETWORKINTERFACETYPE_DEVICE_AQUAN_10GIG = 16,
    }
    
    /// <summary>
    /// Zero is DISCONNECTED, so a default or zeroed value reads as disconnected.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0015
    {
        NETWORKINTERFACESTATE_DISCONNECTED = 0,
        NETWORKINTERFACESTATE_CONNECTED = 1,
    }
    
    /// <summary>
    /// Same values as WifiInterfaceState, 0 to 7, and likewise compared by equality.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0016
    {
        WIFIINTERFACESTATE_NOTREADY = 0,
        WIFIINTERFACESTATE_CONNECTED = 1,
        WIFIINTERFACESTATE_ADHOCNETWORKFORMED = 2,
        WIFIINTERFACESTATE_DISCONNECTING = 3,
        WIFIINTERFACESTATE_DISCONNECTED = 4,
        WIFIINTERFACESTATE_ASSOCIATING = 5,
        WIFIINTERFACESTATE_DISCOVERING = 6,
        WIFIINTERFACESTATE_AUTHENTICATING = 7,
    }
    
    /// <summary>
    /// Bit 0 carries on or off, and the 16 bit separates the automatic pair. AUTO_ON is 17 = 16 | 1
    /// and MANUAL_ON is 1, so (state &amp; 1) != 0 holds for both ON members, while (state &amp;
    /// 16) != 0 holds only for the AUTO ones.
    /// </summary>
    public enum __MIDL___MIDL_itf_PrivoTia_0001_0068_0017
    {
        GROUPBOOSTSTATE_MANUAL_OFF = 0,
        GROUPBOOSTSTATE_MANUAL_ON = 1,
        GROUPBOOSTSTATE_AUTO_OFF = 16,
        GROUPBOOSTSTATE_AUTO_ON = 17,
    }
}

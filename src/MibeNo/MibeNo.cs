/*
 * Gives .NET code typed access to native COM objects: a speed test interface and two creatable
 * classes whose extern members the runtime forwards to the COM object built from each class GUID.
 * None of these members has a managed body, and failing HRESULTs reach callers as exceptions.
 * MultiInterfaceManagerClass returns an IDispatch object picked by an int, while
 * MultiInterfaceRoutingManagerType1Class clears, reads and writes routing data passed as
 * SafeArrays that the marshaller converts to and from int and string arrays.
 */
namespace MibeNo {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Callers may bind through the vtable or through IDispatch with the DispIds below. The runtime
    /// maps a ComImport interface's members to vtable slots in declaration order, so reordering or
    /// inserting members breaks vtable calls even if the DispIds are kept.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("55BC215D-8B04-422F-9B78-946CA5DF6C12")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface ISpeedTestManager {

        /// <summary>
        /// The marshaller copies each BSTR out parameter into a managed string and frees the native
        /// one. Distance and latency arrive as text, so callers must parse them.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void GetServerDetails(
            [System.Runtime.InteropServices.In()] int lServerIndex,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrTargetHostName,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrHostedBy,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrServerLocation,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrDistance,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrLatency);

        /// <summary>
        /// Bandwidth comes back through a 64-bit out parameter because the COM method's return slot
        /// holds the HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void RunUploadTest([System.Runtime.InteropServices.In()] int lNetworkInfoID, out long pi64BandwidthUp);

        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void RunDownloadTest([System.Runtime.InteropServices.In()] int lNetworkInfoID, out long pi64BandwidthDown);

        /// <summary>
        /// This get accessor has its own vtable slot, placed between RunDownloadTest and Cancel.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        bool IsRunning { get; }

        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void Cancel();
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("FC518B3D-9422-4FC4-B143-40E4F137CF56")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class MultiInterfaceManagerClass : IMultiInterfaceManager, MultiInterfaceManager {

        /// <summary>
        /// Typed object and marshalled as IDispatch; casting the result to a COM interface makes
        /// the runtime call QueryInterface, and the cast throws InvalidCastException if the object
        /// lacks that interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        public virtual extern object GetMultiInterfaceRoutingManager([System.Runtime.InteropServices.In()] int lMultiInterfaceRoutingManagerType);
    }

    /// <summary>
    /// Using new on this class makes the runtime create the COM object registered under this GUID,
    /// and throws a COMException if none is registered. With ClassInterfaceType.None, only the
    /// listed interfaces are exposed.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("E422B429-D8A8-464E-B63A-31D9BFF8E782")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class MultiInterfaceRoutingManagerType1Class : IMultiInterfaceRoutingManagerType1, MultiInterfaceRoutingManagerType1 {

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void Clear();

        /// <summary>
        /// bActive goes across as a VARIANT_BOOL. Each array is returned as its own SAFEARRAY, and
        /// nothing here checks that the three have matching lengths.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void GetPriorityRouting(
            [System.Runtime.InteropServices.In()] bool bActive,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArraylPriority,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType,
            [System.Runtime.InteropServices.Out()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] ppArrayNetworkInterfaceMACAddress);

        /// <summary>
        /// Takes the same three SAFEARRAY element types that GetPriorityRouting returns, in the
        /// same order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void SetPriorityRouting(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] int[] pArraylPriority,
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType,
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] pArrayNetworkInterfaceMACAddress);
    }
}

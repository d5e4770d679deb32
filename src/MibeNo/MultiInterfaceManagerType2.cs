/*
 * Declares a second routing-manager COM interface. It repeats the first one's Clear,
 * GetPriorityRouting and SetPriorityRouting under the same DispIds but carries its own GUID, so it
 * is a distinct interface, and a successful cast to one says nothing about support for the other.
 * It adds reading and writing of a network interface type order and a signal-strength minimum
 * property.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MibeNo
{
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    [Guid("546D4EA9-F3AF-484B-956E-74702DF1093B")]
    [ComImport]
    public interface IMultiInterfaceRoutingManagerType2
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Clear();
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPriorityRouting(
            [In] bool bActive,
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArraylPriority,
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType,
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayNetworkInterfaceMACAddress);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPriorityRouting(
            [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArraylPriority,
            [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType,
            [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayNetworkInterfaceMACAddress);
        /// <summary>
        /// GetTypeOrder and SetTypeOrder exchange a single VT_I4 SAFEARRAY of interface types, the
        /// same element kind as the type array in the routing calls.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTypeOrder([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType);
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetTypeOrder([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType);
        /// <summary>
        /// Declared last, so its getter and setter occupy the final two vtable slots.
        /// </summary>
        [DispId(6)]
        int SignalStrengthMinimum { get; set; }
    }
}

/*
 * Declares a COM dual interface for priority routing across network interfaces. GetPriorityRouting
 * reads lists of priorities, interface types and MAC addresses for a caller-chosen bActive flag,
 * SetPriorityRouting writes the same three array shapes, and Clear is exposed alongside them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MibeNo
{
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    [Guid("1B2A0F0C-2731-4ABD-98C2-72EB02F185FB")]
    public interface IMultiInterfaceRoutingManagerType1
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Clear();
        /// <summary>
        /// Each out parameter is a separate SAFEARRAY, converted to a new managed array. The set
        /// call takes the same int, int and string shapes, so its inputs can come from an earlier
        /// read.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPriorityRouting([In] bool bActive, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out int[] ppArraylPriority, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] ppArrayNetworkInterfaceMACAddress);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPriorityRouting([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] pArraylPriority, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)][In] int[] pArrayNetworkInterfaceType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)][In] string[] pArrayNetworkInterfaceMACAddress);
    }
}

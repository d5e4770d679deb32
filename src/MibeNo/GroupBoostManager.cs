/*
 * Declares the managed view of a COM dual interface that manages group boost: an enable state,
 * clearing of boosted groups, usage statistics, and service action lists kept per priority (an
 * int) and per category (a string), each with get, set and clear calls. Calls go through a runtime
 * callable wrapper, which turns each out SAFEARRAY into a new managed array and each in array into
 * a SAFEARRAY.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MibeNo
{
    /// <summary>
    /// The GUID must equal the server's interface ID. A ComImport interface maps declaration order
    /// to vtable slots after the IDispatch methods, so members here must keep their order, or
    /// early-bound calls would land on the wrong server method.
    /// </summary>
    [ComImport]
    [Guid("46DF2FE4-D188-4811-B949-0795364D82C3")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface IGroupBoostManager
    {
        /// <summary>
        /// The getter and setter each take a vtable slot, in that order. Late-bound IDispatch
        /// callers use the DispId instead, so it must stay in step with the server.
        /// </summary>
        [DispId(0x1)]
        int GroupBoostEnabledState { get; set; }
        [DispId(0x2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ClearBoostedGroups();
        [DispId(0x3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetBoostedGroupActiveStastics(out int plCPUUsage, out long pi64MemoryUsage, out int plReserved1, out int plReserved2);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x4)]
        void GetBoostedGroupPriorityList([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArraylPriority);
        /// <summary>
        /// The four out arrays come back as separate SAFEARRAYs, and VT_BOOL entries become bool.
        /// SetBoostedGroupPriorityActionList takes the same four array shapes, so a list read here
        /// can be edited and written back for the same lPriority.
        /// </summary>
        [DispId(0x5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetBoostedGroupPriorityActionList([In] int lPriority, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayServiceName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceStartType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceState, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)] out bool[] ppArrayWait);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6)]
        void SetBoostedGroupPriorityActionList([In] int lPriority, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)][In] string[] pArrayServiceName, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayServiceStartType, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayServiceState, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)] bool[] pArrayWait);
        [DispId(0x7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ClearBoostedGroupPriorityActionList([In] int lPriority);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x8)]
        void GetBoostedGroupCategoryList([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayCategory);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x9)]
        void GetBoostedGroupCategoryActionList([In][MarshalAs(UnmanagedType.BStr)] string bstrCategory, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayServiceName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceStartType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceState, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)] out bool[] ppArrayWait);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void SetBoostedGroupCategoryActionList([In][MarshalAs(UnmanagedType.BStr)] string bstrCategory, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayServiceName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)][In] int[] pArrayServiceStartType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)][In] int[] pArrayServiceState, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)] bool[] pArrayWait);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void ClearBoostedGroupCategoryActionList([In][MarshalAs(UnmanagedType.BStr)] string bstrCategory);
    }
}

using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("11DF4D83-8669-42C8-A8D7-9317DED87486")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface IActivityManager
    {
        [DispId(1)]
        bool ActivityRulesEnabled { get; set; }
        [DispId(2)]
        void ClearPriorityConnectionCountTriggeredRules();
        [DispId(3)]
        void GetPriorityConnectionCountTriggeredRuleList([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArraylPriority, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArraylCurrentPortCount, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArraylPreviousPortCount);
        [DispId(4)]
        void GetPriorityConnectionCountTriggeredRule([In] int lPriority, [In] int lCurrentPortCount, [In] int lPreviousPortCount, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayServiceName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceState, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)] out bool[] ppArrayWait);
        [DispId(5)]
        void SetPriorityConnectionCountTriggeredRule([In] int lPriority, [In] int lCurrentPortCount, [In] int lPreviousPortCount, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayServiceName, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayServiceState, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)] bool[] pArrayWait);
        [DispId(6)]
        void RemovePriorityConnectionCountTriggeredRule([In] int lPriority, [In] int lCurrentPortCount, [In] int lPreviousPortCount);
    }
}

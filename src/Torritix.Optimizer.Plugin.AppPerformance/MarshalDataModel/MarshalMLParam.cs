using System;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.AppPerformance.MarshalDataModel
{
#pragma warning disable IDE1006, RCS1234
    /// <summary>
    /// This is used to pass a profile to DL via the profile GUID and the process information.
    /// Consumers should fill the required information per the comments and pass it in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct MarshalMLParam
    {
        #region Profile

        /// <summary>
        /// Id of the profile
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Name;

        /// <summary>
        /// Unique id of the profile that we learn data based on
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)]
        public Guid Guid;

        /// <summary>
        /// Priority of the learning
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Priority;

        #endregion

        #region AppLaunch information

        /// <summary>
        ///  all lower case
        ///  accept “AC.BDP.DynamicLearningSetup.Setup” test app (or actual app) to create the learning or re-learning
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ProcessName;

        /// <summary>
        /// Accept empty string "" if isGeneric is 1
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ProcessPath;

        /// <summary>
        /// 1 if generic learning, 0 to learn the named process
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int IsGeneric;   //0: off. 1: on

        #endregion

        #region CPU profiling related Parameters

        /// <summary>
        /// Constant value that should be set to 1
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int ThreadMultiplier;

        /// <summary>
        /// Constant value that should be set ot 2 to match Torritix XML
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int WorkloadType;

        /// <summary>
        /// Constant value that should be set to 0.4
        /// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public double HT;

        /// <summary>
        /// Constant value that should be set to 0.7
        /// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public double CpuUtilization;

        #endregion CPU profiling related Parameters

        #region HDD profiling related Parameters

        /// <summary>
        /// Set when creating a profile to indicate whether the knob should be captured or not
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int HTValid;

        /// <summary>
        /// indicates KI to observe the "HD activity" signal: 1: on; 0: off
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int StorageType;

        /// <summary>
        /// Set when creating a profile to indicate whether the knob should be captured or not. 
        /// Value 0: #define SUPERFETCH_ENABLED       0x00000001  //Superfetch (Enable/Disable)
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int SuperFetch;

        /// <summary>
        /// Set when creating a profile to indicate whether the knob should be captured or not. 
        /// Value 0: #define CACHE_VIRTUAL_MEM_ENABLED         0x00000004;  //Cache virtual memory (Enable/Disable)
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int CacheVMEM;

        /// <summary>
        /// Set when creating a profile to indicate whether the knob should be captured or not. 
        /// Value 0: #define MEMORY_COMPRESSION_ENABLED      0x00000008  //Memory Compression (Enable/Disable)
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int MemoryCompression;

        /// <summary>
        /// Set when creating a profile to indicate whether the knob should be captured or not. 
        /// Value 0: #define PAGE_COMBINING_ENABLED           0x00000020  //Page Combining (Enable/Disable) V1
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int PageCombining;

        #endregion HDD profiling related Parameters
    }
#pragma warning restore IDE1006, RCS1234
}

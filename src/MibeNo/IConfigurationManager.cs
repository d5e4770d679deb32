using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("FE006347-C866-41EB-9581-6C9812F2CA2F")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface IConfigurationManager
    {
        [DispId(1)]
        void ClearConfigurationData();
        [DispId(2)]
        void GetNetworkBandwidthDefaults(out long pi64BandwidthUp, out long pi64BandwidthDown);
        [DispId(3)]
        int PollInterval { get; }
        [DispId(4)]
        string HelpBasePath { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(5)]
        object GetConfigurationAttribute([In][MarshalAs(UnmanagedType.BStr)] string bstrAttribute);
        [DispId(6)]
        void SetConfigurationAttribute([In][MarshalAs(UnmanagedType.BStr)] string bstrAttribute, [In] object vValue);
        [DispId(7)]
        void RemoveConfigurationAttribute([In][MarshalAs(UnmanagedType.BStr)] string bstrAttribute);
        [DispId(8)]
        bool BandwidthControlEnabled { get; set; }
        [DispId(9)]
        bool RunDriver { get; set; }
        [DispId(10)]
        int DynamicBandwidthServiceMode { get; set; }
        [DispId(11)]
        bool RunAPSuggestionService { get; set; }
        [DispId(12)]
        int RunSpeedTestOnNetworkConnect { get; set; }
        [DispId(13)]
        int DataCollection { get; set; }
    }
}

using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("5112442B-4C3A-426F-966B-7D7E2DC90E37")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface IFactoryManager
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetRulesManager();

        [DispId(2)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetCategoriesManager();

        [DispId(3)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetNetworkManager();

        [DispId(4)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetConfigurationManager();

        [DispId(5)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetSpeedTestManager();

        [DispId(6)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetServiceManager();

        [DispId(7)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetConfigurationFileManager();

        [DispId(8)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetMultiInterfaceManager();

        [DispId(9)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetActivityManager();

        [DispId(10)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetGroupBoostManager();
    }
}

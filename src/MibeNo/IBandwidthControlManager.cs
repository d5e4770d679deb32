using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("EC4096D7-42B2-4366-811A-92FF59D84FA7")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface IBandwidthControlManager
    {
        [DispId(1)]
        void Initialize([In] int lMajorVersion, [In] int lMinorVersion, [In] int lFlags, [In][MarshalAs(UnmanagedType.BStr)] string bstrParameter1, [In][MarshalAs(UnmanagedType.BStr)] string bstrParameter2);
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetFactoryManager();
        [DispId(3)]
        void GetVersion(out int plMajorVersion, out int plMinorVersion);
        [DispId(4)]
        bool Ping();
    }
}

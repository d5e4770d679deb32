using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("F1FF3BFC-BE68-46CC-8A14-3032DD4008E1")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class BandwidthControlManagerClass : IBandwidthControlManager, BandwidthControlManager
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Initialize([In] int lMajorVersion, [In] int lMinorVersion, [In] int lFlags, [In][MarshalAs(UnmanagedType.BStr)] string bstrParameter1, [In][MarshalAs(UnmanagedType.BStr)] string bstrParameter2);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetFactoryManager();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetVersion(out int plMajorVersion, out int plMinorVersion);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Ping();
    }
}

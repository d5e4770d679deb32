/*
 * Declares the COM dual interface for multi-interface settings. Its
 * GetMultiInterfaceRoutingManager returns an untyped IDispatch object, which callers cast to a
 * routing-manager interface; the cast makes the runtime query the server for that interface's
 * GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MibeNo
{
    [ComImport]
    [Guid("A4ACC59F-FF6C-43CD-8674-30FED90E592F")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    public interface IMultiInterfaceManager
    {
        [DispId(1)]
        bool MultiInterfaceEnabled { get; set; }
        [DispId(2)]
        int MultiInterfaceRoutingManagerType { get; }
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetMultiInterfaceRoutingManager([In] int lMultiInterfaceRoutingManagerType);
        [DispId(4)]
        bool MultiInterfaceSmartRedirectionEnabled { get; set; }
    }
}

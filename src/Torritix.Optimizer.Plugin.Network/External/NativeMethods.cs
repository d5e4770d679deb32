/*
 * Declares a P/Invoke binding to the Windows ChangeServiceConfig function, which changes an
 * existing service's configuration through its handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace NetworkPlugin.External
{
    internal class NativeMethods
    {
        /// <summary>
        /// On a false return, Marshal.GetLastWin32Error gives the cause; strings marshal as
        /// Unicode.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ChangeServiceConfig(IntPtr hService, UInt32 nServiceType, UInt32 nStartType, UInt32 nErrorControl, String lpBinaryPathName, String lpLoadOrderGroup, IntPtr lpdwTagId, [In] char[] lpDependencies, String lpServiceStartName, String lpPassword, String lpDisplayName);
    }
}

using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Functions of wtsapi32.dll
    /// </summary>
    public static class WtsAPI
    {
        /// <summary>
        /// Gets the primary token of the user logged on in a session
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WTSQueryUserToken(uint sessionId, out IntPtr phToken);
    }
}

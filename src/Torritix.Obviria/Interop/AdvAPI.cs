using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Functions of advapi32.dll
    /// </summary>
    public static class AdvAPI
    {
        /// <summary>
        /// Makes an impersonation token that duplicates an existing token
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DuplicateToken(IntPtr existingTokenHandle, SECURITY_IMPERSONATION_LEVEL impersonationLevel, out IntPtr duplicateTokenHandle);
    }
}

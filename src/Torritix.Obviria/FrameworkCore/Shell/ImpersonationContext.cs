using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Torritix.Obviria.Interop;

namespace Torritix.Obviria.FrameworkCore.Shell
{
    /// <summary>
    ///     The identity of the user who runs a process, for acting as that user.
    /// </summary>
    public sealed class ImpersonationContext
    {
        private const uint PROCESS_QUERY_INFORMATION = 0x0400;
        private const uint TOKEN_DUPLICATE = 0x0002;
        private const uint TOKEN_QUERY = 0x0008;

        private readonly WindowsIdentity _Identity;

        private ImpersonationContext(WindowsIdentity identity)
        {
            _Identity = identity;
        }

        /// <summary>
        ///     The context of the user who owns <paramref name="process" />.
        /// </summary>
        public static ImpersonationContext From(Process process)
        {
            var processHandle = OpenProcess(PROCESS_QUERY_INFORMATION, false, process.Id);
            if (processHandle == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            var token = IntPtr.Zero;
            var duplicate = IntPtr.Zero;
            try
            {
                if (!OpenProcessToken(processHandle, TOKEN_DUPLICATE | TOKEN_QUERY, out token)
                    || !AdvAPI.DuplicateToken(token, SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, out duplicate))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                return new ImpersonationContext(new WindowsIdentity(duplicate));
            }
            finally
            {
                if (duplicate != IntPtr.Zero)
                {
                    CloseHandle(duplicate);
                }

                if (token != IntPtr.Zero)
                {
                    CloseHandle(token);
                }

                CloseHandle(processHandle);
            }
        }

        /// <summary>
        ///     Acts as the user until the returned object is disposed.
        /// </summary>
        public IDisposable Impersonate()
        {
            return _Identity.Impersonate();
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint desiredAccess, bool inheritHandle, int processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);
    }
}

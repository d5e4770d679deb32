using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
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

        // The user that the running flow of execution acts as (none: the process's user). As Windows' impersonation, it goes
        // with the flow from thread to thread (awaits, callbacks), and each thread acts as that user while it runs the flow.
        private static readonly AsyncLocal<IntPtr> _Token = new AsyncLocal<IntPtr>(change =>
        {
            if (change.ThreadContextChanged)
            {
                ActAs(change.CurrentValue);
            }
        });

        private static int _Impersonations;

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

                return From(duplicate);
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
        ///     The context of the user of <paramref name="token" />.
        /// </summary>
        public static ImpersonationContext From(IntPtr token)
        {
            return new ImpersonationContext(new WindowsIdentity(token));
        }

        /// <summary>
        ///     Acts as the user until the returned object is disposed; the other threads keep theirs (Mono's
        ///     <see cref="WindowsIdentity.Impersonate()" /> changes the user of every thread).
        /// </summary>
        public IDisposable Impersonate()
        {
            var previous = _Token.Value;
            if (!ActAs(_Identity.Token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            Interlocked.Increment(ref _Impersonations);
            _Token.Value = _Identity.Token;
            return Disposable.Create(() =>
            {
                ActAs(previous);
                _Token.Value = previous;
                if (Interlocked.Decrement(ref _Impersonations) == 0 && Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Linux gives a new thread the user of the thread that starts it (Windows the process's): a thread
                    // started meanwhile acts as the user. glibc's setresuid sets the user of every thread.
                    setresuid(uint.MaxValue, getuid(), uint.MaxValue);
                }
            });
        }

        private static bool ActAs(IntPtr token)
        {
            return token == IntPtr.Zero ? RevertToSelf() : ImpersonateLoggedOnUser(token);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint desiredAccess, bool inheritHandle, int processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool ImpersonateLoggedOnUser(IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool RevertToSelf();

        [DllImport("libc")]
        private static extern uint getuid();

        [DllImport("libc")]
        private static extern int setresuid(uint ruid, uint euid, uint suid);
    }
}

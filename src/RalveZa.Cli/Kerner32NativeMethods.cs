using System;
using System.Runtime.InteropServices;

namespace RalveZa.Cli
{
    /// <summary>
    /// The kernel32 functions the CLI calls before it acts.
    /// </summary>
    internal static class Kerner32NativeMethods
    {
        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsDebuggerPresent();

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr handle);
    }
}

using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace ExpressConnectApi
{
    /// <summary>
    /// kernel32 calls used to talk to the ExpressConnect service over its named pipes.
    /// </summary>
    internal static class NativeMethods
    {
        internal const UInt32 ERROR_MORE_DATA = 234;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CreateFile(string lpFileName, UInt32 dwDesiredAccess, UInt32 dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool SetNamedPipeHandleState(SafeFileHandle hNamedPipe, IntPtr lpMode, IntPtr lpMaxCollectionCount, IntPtr lpCollectDataTimeout);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WriteFile(SafeFileHandle hFile, IntPtr lpBuffer, Int32 nNumberOfBytesToWrite, out Int32 lpNumberOfBytesWritten, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool ReadFile(SafeFileHandle hFile, IntPtr lpBuffer, Int32 nNumberOfBytesToRead, out Int32 lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool PeekNamedPipe(SafeFileHandle hNamedPipe, IntPtr lpBuffer, Int32 nBufferSize, out Int32 lpBytesRead, out Int32 lpTotalBytesAvail, out Int32 lpBytesLeftThisMessage);

        [DllImport("kernel32.dll")]
        internal static extern UInt32 GetLastError();
    }
}

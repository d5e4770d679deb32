using System;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// GetSystemFirmwareTable returns 0 on failure and the required size when the buffer is too
    /// small; SetLastError lets Marshal.GetLastWin32Error report the cause.
    /// </summary>
    internal class Win32Interop
    {
        /// <summary>
        /// Provides a way for applications to access the firmware tables.
        /// </summary>
        /// <param name="FirmwareTableProviderSignature"></param>
        /// <param name="FirmwareTableID"></param>
        /// <param name="pTableBuffer"></param>
        /// <param name="BufferSize"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U4)]
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetSystemFirmwareTable(uint FirmwareTableProviderSignature, uint FirmwareTableID, IntPtr pTableBuffer, uint BufferSize);
    }
}

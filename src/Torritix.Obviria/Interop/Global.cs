using System;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Values shared by the Win32 declarations
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// The handle that stands for no handle (and, passed as a window, for no user interface)
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
    }
}

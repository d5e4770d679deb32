using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Which signature of a file <see cref="WinTrust.WinVerifyTrust"/> verifies (Windows 8.1 and later)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINTRUST_SIGNATURE_SETTINGS
    {
        public uint cbStruct;
        public int dwIndex;
        public uint dwFlags;
        public int cSecondarySigs;
        public int dwVerifiedSigIndex;
        public IntPtr pCryptoPolicy;
    }
}

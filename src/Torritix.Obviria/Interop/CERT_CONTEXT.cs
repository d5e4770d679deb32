using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// A certificate as CryptoAPI holds it (the fields up to the last one read)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_CONTEXT
    {
        public uint dwCertEncodingType;
        public IntPtr pbCertEncoded;
        public uint cbCertEncoded;
    }
}

using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// A certificate of a signer's chain (the fields up to the last one read)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_PROVIDER_CERT
    {
        public uint cbStruct;
        public PCCERT_CONTEXT pCert;
    }
}

using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// The signer information of a signed message (the fields up to the last one read)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CMSG_SIGNER_INFO
    {
        public uint dwVersion;
        public CRYPTOAPI_BLOB Issuer;
        public CRYPTOAPI_BLOB SerialNumber;
        public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
    }
}

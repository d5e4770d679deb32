using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// A pointer to a <see cref="CERT_CONTEXT"/>, which gives the encoded certificate it points at
    /// </summary>
    /// <remarks>
    /// The certificate is taken from its encoding, not from the pointer as a handle: Mono cannot make an
    /// X509Certificate from a native handle.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    public struct PCCERT_CONTEXT
    {
        private readonly IntPtr _Pointer;

        /// <summary>
        /// Gets the encoded certificate
        /// </summary>
        /// <param name="pointer">The pointer</param>
        public static implicit operator byte[](PCCERT_CONTEXT pointer)
        {
            CERT_CONTEXT context = (CERT_CONTEXT)Marshal.PtrToStructure(pointer._Pointer, typeof(CERT_CONTEXT));
            byte[] encoded = new byte[context.cbCertEncoded];
            Marshal.Copy(context.pbCertEncoded, encoded, 0, encoded.Length);
            return encoded;
        }
    }
}

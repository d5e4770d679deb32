using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Functions of wintrust.dll
    /// </summary>
    public static class WinTrust
    {
        /// <summary>
        /// Performs a trust verification action on the subject that <paramref name="pWVTData"/> (a <see cref="WINTRUST_DATA"/>) names
        /// </summary>
        /// <returns><see cref="Win32Error.S_OK"/> if the subject is trusted, else an HRESULT telling why not</returns>
        [DllImport("wintrust.dll", ExactSpelling = true)]
        public static extern int WinVerifyTrust(IntPtr hwnd, IntPtr pgActionID, IntPtr pWVTData);

        /// <summary>
        /// Gets the <see cref="CRYPT_PROVIDER_DATA"/> of the state that a <see cref="WINTRUST_DATA.DWSTATEACTION.WTD_STATEACTION_VERIFY"/> left
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true)]
        public static extern IntPtr WTHelperProvDataFromStateData(IntPtr hStateData);

        /// <summary>
        /// Gets a <see cref="CRYPT_PROVIDER_SGNR"/> of a <see cref="CRYPT_PROVIDER_DATA"/>
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true)]
        public static extern IntPtr WTHelperGetProvSignerFromChain(IntPtr pProvData, int idxSigner, bool fCounterSigner, int idxCounterSigner);

        /// <summary>
        /// Gets a <see cref="CRYPT_PROVIDER_CERT"/> of the certificate chain of a <see cref="CRYPT_PROVIDER_SGNR"/>
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true)]
        public static extern IntPtr WTHelperGetProvCertFromChain(IntPtr pSgnr, int idxCert);
    }
}

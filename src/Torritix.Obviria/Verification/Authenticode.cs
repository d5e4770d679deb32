/*
 * Reads the Authenticode signatures of a file on disk through WinVerifyTrust and returns one
 * SigningInfo per signer, holding its certificate, signing time and hash algorithm name. The
 * constructor checks that the path exists, and GetSigningInfo does all the unmanaged work. It
 * builds nested buffers for the file info, the optional signature settings and WINTRUST_DATA,
 * linked by pointer and freed in reverse order by the using blocks. A first verification, with
 * state ignored, checks the file and counts its secondary signatures. Each signature index is then
 * verified with state kept, its provider data is walked for signers, and the state is closed. A
 * failed verification throws ExternalException.
 */
using Torritix.Obviria.FrameworkCore.Unmanaged;
using Torritix.Obviria.Interop;
using static Torritix.Obviria.Interop.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Torritix.Obviria.Verification
{
    /// <summary>
    /// Representation of signing information
    /// </summary>
    internal class SigningInfo
    {
        /// <summary>
        /// Gets the certificate of the signing information
        /// </summary>
        public X509Certificate2 Certificate { get; }

        /// <summary>
        /// Gets the timestamp of the signing information
        /// </summary>
        public DateTime Timestamp { get; }

        /// <summary>
        /// Gets the hash algorithm name of the signing information
        /// </summary>
        public string HashAlgorithm { get; }

        /// <summary>
        /// Initialize a new instance of the <see cref="SigningInfo"/> class
        /// </summary>
        /// <param name="certificate">The certificate</param>
        /// <param name="timestamp">The timestamp</param>
        /// <param name="hashAlgorithm">The hash algorithm</param>
        public SigningInfo(X509Certificate2 certificate, DateTime timestamp, string hashAlgorithm)
        {
            // Certificate is stored as given; it may hold several signers' data from one file.
            Certificate = certificate;
            // Timestamp is DateTime.MinValue when GetSigningInfo found no separate verify-as-of
            // time for the signer.
            Timestamp = timestamp;
            // HashAlgorithm may be null when the signer info carries no algorithm OID.
            HashAlgorithm = hashAlgorithm;
        }
    }

    /// <summary>
    /// Provides a method to retrieve the Authenticode signing information
    /// </summary>
    internal sealed class Authenticode
    {
        /// <summary>
        /// The file path and name
        /// </summary>
        private readonly string _PathName;

        /// <summary>
        /// Initialize a new instance of the <see cref="Authenticode"/> class
        /// </summary>
        /// <param name="strPathName">The pathname of the file</param>
        /// <exception cref="ArgumentNullException"><paramref name="strPathName"/> is null</exception>
        /// <exception cref="ArgumentException"><paramref name="strPathName"/> is invalid</exception>
        public Authenticode(string strPathName)
        {
            if (strPathName == null)
            {
                throw new ArgumentNullException(nameof(strPathName));
            }

            // Existence is checked once here, so GetSigningInfo can later fail if the file is
            // removed in between.
            if (!System.IO.File.Exists(strPathName))
            {
                throw new ArgumentException("File '" + strPathName + "' does not exists");
            }

            _PathName = strPathName;
        }

        /// <summary>
        /// Gets the list of signing information of the file
        /// </summary>
        /// <returns><see cref="List{T}{SigningInfo}"/> that contains the list of signing information</returns>
        public List<SigningInfo> GetSigningInfo()
        {
            // Collects signers across every signature index; it stays empty only if no signer
            // yields a certificate entry.
            List<SigningInfo> packSignatures = new List<SigningInfo>();

            //
            // Get /unmanaged/ memory buffer for the file name string
            //
            using (HGlobalString pwszPathName = new HGlobalString(_PathName))
            {
                //
                // Get /unmanaged/ memory buffer for the structure defining input to WinVerifyTrust
                //
                using (HGlobalStructure<WINTRUST_FILE_INFO> file = new HGlobalStructure<WINTRUST_FILE_INFO>(value => value.cbStruct, new WINTRUST_FILE_INFO
                {
                    pcwszFilePath = pwszPathName,
                    hFile = IntPtr.Zero,
                    pgKnownSubject = IntPtr.Zero
                }) )
                {
                    // With WSS_GET_SECONDARY_SIG_COUNT, the first WinVerifyTrust call writes the
                    // number of secondary signatures into cSecondarySigs, read back further down.
                    WINTRUST_SIGNATURE_SETTINGS sig_setting = new WINTRUST_SIGNATURE_SETTINGS()
                    {
                        dwIndex = 0,
                        dwFlags = (uint)SPC.SIGNATURE_SETTINGS.WSS_GET_SECONDARY_SIG_COUNT,
                        cSecondarySigs = 0,
                        dwVerifiedSigIndex = 0,
                        pCryptoPolicy = IntPtr.Zero
                    };

                    //
                    // Signature settings is supported from Windows 8.1
                    //
                    using (UnmanagedBuffer sig = Environment.OSVersion.Version > new Version(6, 2, 0, 0) ? (UnmanagedBuffer)new HGlobalStructure<WINTRUST_SIGNATURE_SETTINGS>(value => value.cbStruct, ref sig_setting) : new HGlobalBuffer(0))
                    {
                        //
                        // Get /unmanaged/ memory buffer for the structure defining input to WinVerifyTrust
                        //
                        WINTRUST_DATA data = new WINTRUST_DATA
                        {
                            pPolicyCallbackData = IntPtr.Zero,
                            pSIPClientData = IntPtr.Zero,
                            dwUIChoice = (uint)WINTRUST_DATA.DWUICHOICE.WTD_UI_NONE,
                            fdwRevocationChecks = (uint)WINTRUST_DATA.FDWREVOCATIONCHECKS.WTD_REVOKE_WHOLECHAIN,
                            dwUnionChoice = (uint)WINTRUST_DATA.DWUNIONCHOICE.WTD_CHOICE_FILE,
                            pFile = file,
                            dwStateAction = (uint)WINTRUST_DATA.DWSTATEACTION.WTD_STATEACTION_IGNORE,
                            hWVTStateData = IntPtr.Zero,
                            pwszURLReference = IntPtr.Zero,
                            dwProvFlags = (uint)WINTRUST_DATA.FDWPROVIDERFLAGS.WTD_CACHE_ONLY_URL_RETRIEVAL,
                            dwUIContext = (uint)WINTRUST_DATA.DWUICONTEXT.WTD_UICONTEXT_EXECUTE,
                            pSignatureSettings = sig
                        };

                        //
                        // Get /unmanaged/ memory buffer for the structure defining input to WinVerifyTrust
                        //
                        using (HGlobalStructure<WINTRUST_DATA> trust = new HGlobalStructure<WINTRUST_DATA>(value => value.cbStruct, ref data) )
                        {
                            //
                            // Get memory buffer for the structure defining input to WinVerifyTrust and are using GUID_TRUST_ACTION_GENERIC_VERIFY_V2
                            //
                            using (HGlobalBuffer action = new HGlobalBuffer(new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}").ToByteArray()))
                            {
                                // This first call uses WTD_STATEACTION_IGNORE, so no state needs
                                // closing; an unsigned, untrusted or revoked file gives a non-zero
                                // code and throws, which the callers in VerificationProvider turn
                                // into false.
                                int result = WinTrust.WinVerifyTrust(Global.INVALID_HANDLE_VALUE, action, trust);
                                if (result != Win32Error.S_OK)
                                {
                                    throw new ExternalException("WinVerifyTrust failed", result);
                                }
                                //
                                // If signature settings not support, fail back to verify primary signature only
                                //
                                if (sig != IntPtr.Zero)
                                {
                                    // Reads the structure back from unmanaged memory so that
                                    // cSecondarySigs holds the count written by the call above;
                                    // the cast assumes a non-zero buffer is the settings
                                    // structure.
                                    sig_setting = ((HGlobalStructure<WINTRUST_SIGNATURE_SETTINGS>)sig).AsStructure();
                                }

                                // Loops over the primary signature plus each secondary one; for
                                // example, cSecondarySigs = 2 gives indices 0, 1 and 2, while
                                // without a settings buffer the count stays 0 and only the primary
                                // is checked.
                                for (int index = sig_setting.cSecondarySigs + 1, i = 0; i < index; ++i)
                                {

                                    if (sig != IntPtr.Zero)
                                    {
                                        // Selects which signature this pass verifies;
                                        // WSS_VERIFY_SPECIFIC makes WinVerifyTrust use dwIndex
                                        // instead of counting.
                                        sig_setting.dwIndex = i;
                                        sig_setting.dwFlags = (uint)SPC.SIGNATURE_SETTINGS.WSS_VERIFY_SPECIFIC;
                                        ((HGlobalStructure<WINTRUST_SIGNATURE_SETTINGS>)sig).Update(ref sig_setting);
                                    }

                                    // WTD_STATEACTION_VERIFY keeps the provider state in
                                    // hWVTStateData so the signers can be read; the handle is
                                    // cleared because the previous pass closed its own.
                                    data.dwStateAction = (uint)WINTRUST_DATA.DWSTATEACTION.WTD_STATEACTION_VERIFY;
                                    data.hWVTStateData = IntPtr.Zero;
                                    // The managed copy is only a template, so each change must be
                                    // written back to the unmanaged buffer before the call sees
                                    // it.
                                    trust.Update(ref data);

                                    result = WinTrust.WinVerifyTrust(Global.INVALID_HANDLE_VALUE, action, trust);
                                    // The finally block issues the close even when this
                                    // verification failed or reading the signers threw, releasing
                                    // the state opened by the verify call.
                                    try
                                    {
                                        if (result != Win32Error.S_OK)
                                        {
                                            throw new ExternalException($"WinVerifyTrust for signature index {i}", result);
                                        }

                                        // Reads back the structure because WinVerifyTrust stored
                                        // the state handle in the unmanaged copy, not in data.
                                        data = trust.AsStructure();

                                        IntPtr pCPD = WinTrust.WTHelperProvDataFromStateData(data.hWVTStateData);

                                        // The provider data lists the signers (csSigners) and
                                        // holds the system time used in the comparison below.
                                        CRYPT_PROVIDER_DATA cpd = (CRYPT_PROVIDER_DATA)Marshal.PtrToStructure(pCPD, typeof(CRYPT_PROVIDER_DATA));

                                        //
                                        // Get the signers
                                        //
                                        for (int j = 0; j < cpd.csSigners; ++j)
                                        {
                                            // Gets signer j of the message; false with index 0
                                            // asks for the signer itself rather than a
                                            // counter-signer.
                                            IntPtr pPS = WinTrust.WTHelperGetProvSignerFromChain(pCPD, j, false, 0);
                                            CRYPT_PROVIDER_SGNR provSigner = (CRYPT_PROVIDER_SGNR)Marshal.PtrToStructure(pPS, typeof(CRYPT_PROVIDER_SGNR));
                                            // psSigner points to the raw CMSG_SIGNER_INFO, the
                                            // source of the hash algorithm OID.
                                            CMSG_SIGNER_INFO ps = (CMSG_SIGNER_INFO)Marshal.PtrToStructure(provSigner.psSigner, typeof(CMSG_SIGNER_INFO));

                                            string hashAlgorithmName = null;
                                            if (ps.HashAlgorithm.pszObjId != IntPtr.Zero)
                                            {
                                                string oid = Marshal.PtrToStringAnsi(ps.HashAlgorithm.pszObjId);
                                                if (oid != null)
                                                {
                                                    // Maps the dotted OID to its friendly name, for
                                                    // example 2.16.840.1.101.3.4.2.1 to sha256.
                                                    hashAlgorithmName = new Oid(oid).FriendlyName;
                                                }
                                            }

                                            DateTime signingTime;

                                            // A time is taken only when both the high and the low
                                            // halves of the signer's verify-as-of time differ from
                                            // the provider's system time; otherwise the signer
                                            // counts as having no separate time.
                                            if (provSigner.sftVerifyAsOf.dwHighDateTime != cpd.sftSystemTime.dwHighDateTime && provSigner.sftVerifyAsOf.dwLowDateTime != cpd.sftSystemTime.dwLowDateTime)
                                            {
                                                // Joins the two 32-bit FILETIME halves into one
                                                // 64-bit count of 100-nanosecond ticks. For example,
                                                // high = 1 and low = 2 give 0x100000002. The low
                                                // half is cast to uint so that its top bit does not
                                                // sign-extend over the high half. FromFileTime
                                                // returns local time.
                                                signingTime = DateTime.FromFileTime((long)provSigner.sftVerifyAsOf.dwHighDateTime << 32 | (uint)provSigner.sftVerifyAsOf.dwLowDateTime);
                                            }
                                            else
                                            {
                                                // DateTime.MinValue marks a signer without a
                                                // separate verify-as-of time.
                                                signingTime = default(DateTime);
                                            }

                                            // Index 0 is the first certificate in the signer's
                                            // chain, the signing certificate itself.
                                            CRYPT_PROVIDER_CERT cert = (CRYPT_PROVIDER_CERT)Marshal.PtrToStructure(WinTrust.WTHelperGetProvCertFromChain(pPS, 0), typeof(CRYPT_PROVIDER_CERT));
                                            // A zero cbStruct marks an empty entry, and such a
                                            // signer is skipped with no SigningInfo added.
                                            if (cert.cbStruct > 0)
                                            {
                                                X509Certificate2 x509 = new X509Certificate2(cert.pCert);
                                                packSignatures.Add(new SigningInfo(x509, signingTime, hashAlgorithmName));
                                            }
                                        } // Get the signers
                                    }
                                    finally
                                    {
                                        // Closing uses the same action GUID and trust buffer so
                                        // WinVerifyTrust can release the state that hWVTStateData
                                        // refers to.
                                        data.dwStateAction = (uint)WINTRUST_DATA.DWSTATEACTION.WTD_STATEACTION_CLOSE;
                                        trust.Update(ref data);
                                        WinTrust.WinVerifyTrust(Global.INVALID_HANDLE_VALUE, action, trust);
                                    }
                                }
                                // Additional signatures
                            }
                        } // Input of WinVerifyTrust
                    } // Signature settings support?
                } // Imput of WinVerifyTrust
            }

            // Holds one entry per signer with a certificate, in signature index order and then
            // signer order.
            return packSignatures;
        }
    }
}

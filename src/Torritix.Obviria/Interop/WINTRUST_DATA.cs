using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// The input of <see cref="WinTrust.WinVerifyTrust"/> for the Authenticode actions
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINTRUST_DATA
    {
        public enum DWUICHOICE : uint
        {
            WTD_UI_NONE = 2
        }

        public enum FDWREVOCATIONCHECKS : uint
        {
            WTD_REVOKE_WHOLECHAIN = 1
        }

        public enum DWUNIONCHOICE : uint
        {
            WTD_CHOICE_FILE = 1
        }

        public enum DWSTATEACTION : uint
        {
            WTD_STATEACTION_IGNORE = 0,
            WTD_STATEACTION_VERIFY = 1,
            WTD_STATEACTION_CLOSE = 2
        }

        [Flags]
        public enum FDWPROVIDERFLAGS : uint
        {
            WTD_CACHE_ONLY_URL_RETRIEVAL = 0x00001000
        }

        public enum DWUICONTEXT : uint
        {
            WTD_UICONTEXT_EXECUTE = 0
        }

        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
        public IntPtr pSignatureSettings;
    }
}

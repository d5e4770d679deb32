using System;
using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// The state of a trust verification (the fields up to the last one read)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_PROVIDER_DATA
    {
        public uint cbStruct;
        public IntPtr pWintrustData;
        public int fOpenedFile;
        public IntPtr hWndParent;
        public IntPtr pgActionID;
        public IntPtr hProv;
        public uint dwError;
        public uint dwRegSecuritySettings;
        public uint dwRegPolicySettings;
        public IntPtr psPfns;
        public uint cdwTrustStepErrors;
        public IntPtr padwTrustStepErrors;
        public uint chStores;
        public IntPtr pahStores;
        public uint dwEncoding;
        public IntPtr hMsg;
        public uint csSigners;
        public IntPtr pasSigners;
        public uint csProvPrivData;
        public IntPtr pasProvPrivData;
        public uint dwSubjectChoice;
        public IntPtr pPDSip;
        public IntPtr pszUsageOID;
        public int fRecallWithState;
        public System.Runtime.InteropServices.ComTypes.FILETIME sftSystemTime;
    }
}

using System;

namespace Torritix.Obviria.Transfer
{
    /// <summary>
    /// This class contains the protocol types and related functions that can be easily used
    /// in the Transfer namespace
    /// </summary>
    public static class ProtocolMapper
    {
        public enum ProtocolType
        {
            /// <summary>
            /// UNKNOWN is 0, so a default-initialized value means no supported scheme.
            /// </summary>
            UNKNOWN = 0,
            HTTP = 1,
            HTTPS = 2,
            SMB = 3,
            FTP = 4
        }

        /// <summary>
        /// Check the protocol type of the remote network resource
        /// </summary>
        /// <param name="remoteUri"></param>
        /// <returns></returns>
        public static ProtocolType GetProtocolType(Uri remoteUri)
        {
            // Uri keeps its scheme in lower case, so the ordinal comparisons with the Uri
            // constants match whatever case the input string used.
            if (remoteUri.Scheme == Uri.UriSchemeHttp)
            {
                return ProtocolType.HTTP;
            }
            else if (remoteUri.Scheme == Uri.UriSchemeHttps)
            {
                return ProtocolType.HTTPS;
            }
            else if (remoteUri.Scheme == Uri.UriSchemeFile)
            {
                return ProtocolType.SMB;
            }
            else if (remoteUri.Scheme == Uri.UriSchemeFtp)
            {
                return ProtocolType.FTP;
            }

            return ProtocolType.UNKNOWN;
        }
    }
}

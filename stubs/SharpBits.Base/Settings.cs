// Stands in for SharpBITS.Base: credentials, proxy settings, files and progress of a job.
using System.Collections.Generic;

namespace SharpBits.Base
{
    public class BitsCredentials
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public AuthenticationScheme AuthenticationScheme { get; set; }

        public AuthenticationTarget AuthenticationTarget { get; set; }
    }

    public class ProxySettings
    {
        public ProxySettings(ProxyUsage proxyUsage, string proxyList, string proxyBypassList)
        {
            ProxyUsage = proxyUsage;
            ProxyList = proxyList;
            ProxyBypassList = proxyBypassList;
        }

        public ProxyUsage ProxyUsage { get; }

        public string ProxyList { get; }

        public string ProxyBypassList { get; }
    }

    public class BitsFile
    {
        internal BitsFile(string remoteName, string localName)
        {
            RemoteName = remoteName;
            LocalName = localName;
        }

        public string RemoteName { get; }

        public string LocalName { get; }
    }

    public class BitsFiles : List<BitsFile>
    {
    }

    public class JobProgress
    {
        public ulong BytesTotal { get; internal set; }

        public ulong BytesTransferred { get; internal set; }
    }
}

using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Security.Interfaces;

namespace Torritix.Client.Framework.Security
{
    /// <summary>
    /// Accepts the update site's certificate only when it is valid for the site and chains to a trusted root.
    /// </summary>
    public class SslCertVerifier : ISslCertVerifier
    {
        public bool Verify(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return certificate != null && sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}

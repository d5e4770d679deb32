using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Torritix.Client.Framework.Security.Interfaces
{
    /// <summary>
    /// Verifies the certificate of the update download site.
    /// </summary>
    public interface ISslCertVerifier
    {
        bool Verify(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
    }
}

using Torritix.Client.Framework.Security.Interfaces;
using Torritix.Obviria.Verification;

namespace Torritix.Client.Framework.Security
{
    /// <summary>
    /// Accepts an installer only when its Authenticode signature is valid and Torritix's.
    /// </summary>
    public class PeAuthenticodeVerifier : IFileSigningVerifier
    {
        public bool Verify(string filePath)
        {
            return VerificationProvider.IsTorritixSigned(filePath);
        }
    }
}

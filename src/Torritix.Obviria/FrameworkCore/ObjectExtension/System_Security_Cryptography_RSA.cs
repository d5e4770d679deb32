using System.Security.Cryptography;
using Torritix.Obviria.FrameworkCore.Security;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    public static class System_Security_Cryptography_RSA
    {

        /// <summary>
        ///     The public half of the key, to hand to the other end of a connection.
        /// </summary>
        public static PublicKey ExportPublicKey(this RSA rsa)
        {

            RSAParameters parameters = rsa.ExportParameters(false);

            return new PublicKey(parameters.Modulus, parameters.Exponent);

        }

    }

}

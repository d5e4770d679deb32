using System;
using System.Security.Cryptography;
using System.ComponentModel;
using Torritix.Client.Framework.AutoUpdate.Interfaces;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    /// <summary>
    /// Maps the hash type to the actual crypto algoritham.
    /// </summary>
    public class CryptoServiceProviderFactory
    {
        /// <summary>
        /// Holds only the most recently created provider. The caller owns each returned instance
        /// and disposes it.
        /// </summary>
        private HashAlgorithm cryptoProvider;

        /// <summary>
        /// Returns the specific instance of crypto service provider based on the given hash type.
        /// </summary>
        /// <param name="type">Enumerated hash type. eg: Sha256.</param>
        /// <returns>The corresponding hash algorithm.</returns>
        public HashAlgorithm GetCryptoProvider(HashType type)
        {
            try
            {
                switch (type)
                {
                    case HashType.Sha256:
                        cryptoProvider = new SHA256CryptoServiceProvider();
                        break;
                    default:
                        // Every type other than Sha256 ends here. The exception is logged and
                        // rethrown to the caller.
                        throw new InvalidEnumArgumentException();
                }
            }
            catch (Exception exc)
            {
                Log.Error("Exception while creating cryptoProvider." + exc.Message);
                Log.Trace(exc.ToString());
                throw;
            }
            return cryptoProvider;
        }
    }
}

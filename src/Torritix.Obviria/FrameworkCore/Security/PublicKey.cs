using System;
using System.Runtime.Serialization;


namespace Torritix.Obviria.FrameworkCore.Security
{
    /// <summary>
    ///     The public half of an RSA key, as it crosses to a client.
    /// </summary>
    [Serializable]
    [DataContract(Name = nameof(PublicKey))]
    public sealed class PublicKey
    {

        [DataMember(Name = "Modulus")]
        public byte[] Modulus { get; private set; }

        [DataMember(Name = "Exponent")]
        public byte[] Exponent { get; private set; }

        public PublicKey(byte[] modulus, byte[] exponent)
        {

            Modulus = modulus;
            Exponent = exponent;

        }

    }

}

using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Torritix.Obviria.ServiceModel.Description;


namespace Torritix.Obviria.FrameworkCore.Security
{
    /// <summary>
    ///     A message that carries the signature of its sender.
    /// </summary>
    [Serializable]
    [DataContract(Name = nameof(SignableMessage))]
    public abstract class SignableMessage
    {

        [DataMember(Name = "Signature")]
        public byte[] Signature { get; protected set; }

        /// <summary>
        ///     Signs the message (RSA, SHA-256, PKCS#1) over its data contract form without a signature;
        ///     the holder of the public key checks it over the same form.
        /// </summary>
        public void Sign(RSA rsa)
        {

            Signature = null;

            var serializer = new DataContractSerializer(GetType(), new DataContractSerializerSettings {DataContractResolver = new GlobalDataContractResolver()});

            using (var stream = new MemoryStream())
            {

                serializer.WriteObject(stream, this);
                Signature = rsa.SignData(stream.ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

            }

        }

    }

}

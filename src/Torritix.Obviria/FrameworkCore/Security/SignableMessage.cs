using System;
using System.Runtime.Serialization;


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

    }

}

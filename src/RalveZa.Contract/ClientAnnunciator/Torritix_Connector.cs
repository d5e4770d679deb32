using System;
using System.Runtime.Serialization;
using Torritix.Obviria.FrameworkCore.Security;

namespace RalveZa.Contract.ClientAnnunciator
{
	/// <summary> This contract item carries the public key of a connection </summary>
	[Serializable]
	[DataContract(Name = nameof(ConnectionContext))]
	public class ConnectionContext
	{
		[DataMember(Name = "PublicKey")] public PublicKey PublicKey { get; protected set; }

		public ConnectionContext(PublicKey publicKey)
		{
			PublicKey = publicKey;
		}
	}
}

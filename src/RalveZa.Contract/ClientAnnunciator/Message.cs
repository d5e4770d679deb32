using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using FC=Torritix.Obviria.FrameworkCore;

using SFC=Torritix.Obviria.FrameworkCore.Security;

namespace RalveZa.Contract.ClientAnnunciator
{
	/// <summary> A class of a message exchanged between DCS Client and the agent </summary>
	[Serializable]
	[DataContract(Name = nameof(Message))]
	public class Message : SFC.SignableMessage
	{
		/// <summary> An interface this message is related to </summary>
		[DataMember(Name = "Source")] public Type Source { get; protected set; }

		protected Message(Type source)
		{
			// Source must be an interface that inherits IContract, and IContract itself is
			// rejected. A null source throws NullReferenceException, not ArgumentException.
			if (!source.IsInterface || source.GetInterfaces().All(subItem => subItem != typeof(IContract)))
			{
				throw new ArgumentException("The type is expected to be an interface extending IContract");
			}

			Source = source;
		}
	}
}

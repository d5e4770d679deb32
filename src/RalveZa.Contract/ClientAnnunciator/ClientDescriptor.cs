/*
 * Wraps an identity value of any type and compares descriptors by that value, element by element
 * when both hold collections.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using FC=Torritix.Obviria.FrameworkCore;

using SFC=Torritix.Obviria.FrameworkCore.Security;

namespace RalveZa.Contract.ClientAnnunciator
{
	/// <summary> This contract item describes client identity </summary>
	[Serializable]
	[DataContract(Name = nameof(ClientDescriptor))]
	public class ClientDescriptor
	{
		[DataMember(Name = "Data")] public object Data { get; protected set; }

		public ClientDescriptor()
		{
		}

		public ClientDescriptor(object data)
		{
			Data = data;
		}

		public override int GetHashCode()
		{
			if (Data is IEnumerable enumerable)
			{
				// Element hashes are XORed, so order is ignored: data {1, 2} and {2, 1} hash
				// alike, and null items add 0. A string is also enumerable and takes this path.
				return enumerable.Cast<object>().Aggregate(0, (result, item) => (item != null ? item.GetHashCode() : 0) ^ result);
			}

			return Data?.GetHashCode() ?? 0;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ClientDescriptor;
			if (other != null)
			{
				if ((Data is IEnumerable thisData) && (other.Data is IEnumerable otherData))
				{
					// Element order matters here, which is stricter than the hash.
					return thisData.Cast<object>().SequenceEqual(otherData.Cast<object>());
				}
				else
				{
					return Equals(Data, other.Data);
				}
			}
			return false;
		}

		public override string ToString()
		{
			return Data?.ToString() ?? "<null>";
		}
	}
}

using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// Thrown when another operation keeps the requested local path busy.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ServiceBusyException : Exception
	{
		public ServiceBusyException(string message)
			: base(message)
		{
		}
	}
}

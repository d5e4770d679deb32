using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// Transfer Exception.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class TransferException : Exception
	{
		/// <summary>
		/// The error code
		/// </summary>
		public int ErrorCode { get; protected set; }

		/// <summary>
		/// The constructor of TransferException
		/// </summary>
		/// <param name="message"></param>
		/// <param name="errorCode"></param>
		public TransferException(string message, int errorCode)
			: base(message)
		{
			// The protected setter lets derived exceptions replace the code after construction.
			ErrorCode = errorCode;
		}
	}
}

using System;
using System.Net;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// The download of one remote file to one local path.
	/// </summary>
	public interface IFileTransferOperation : ITransferOperation, IDisposable
	{
		string LocalPathName { get; }

		WebProxy Proxy { get; set; }

		Guid Guid { get; }

		uint NoProgressTimeout { get; set; }

		Exception Exception { get; }

		void Start();
	}
}

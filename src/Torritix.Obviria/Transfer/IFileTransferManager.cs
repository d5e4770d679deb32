using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// Creates and keeps the file transfer operations of one application.
	/// </summary>
	public interface IFileTransferManager : IDisposable
	{
		Task<IFileTransferOperation> CreateOperationAsync(Uri remoteUri, string localPathName, IProgress<IFileTransferOperation> progress);

		Task<IReadOnlyList<ITransferOperation>> GetOperationListAsync();
	}
}

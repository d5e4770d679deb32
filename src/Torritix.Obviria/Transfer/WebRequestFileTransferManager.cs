using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torritix.Obviria.Transfer
{
	class WebRequestFileTransferManager : IFileTransferManager
	{
		List<IFileTransferOperation> _webReqOperations;
		string _appID;

		private object _operationsLock = new object();

		private void addOperation(IFileTransferOperation op)
		{
			lock (_operationsLock)
			{
				_webReqOperations.Add(op);
			}
		}

		public WebRequestFileTransferManager(string appID)
		{
			// Memory initialization only
			_webReqOperations = new List<IFileTransferOperation>();
			_appID = appID;
		}

		/// <summary>
		/// Create a file transfer operation to either upload a local file to a remote server or download a remote file 
		/// from a remote HTTP server, and provide the caller a handle to the operation to monitor the operation, 
		/// set credentials, and start/cancel the operation, asynchronously
		/// </summary>
		/// <param name="remoteUri">the URI for the remote file. E.g. "http://<myserver>/myfolder/myfile.txt" 
		/// Username or password cannot appear in the remoteUri (to avoid possible exposure to other processes)</param>
		/// <param name="localPathName">the full local file path</param>
		/// <param name="progress">status event handler</param>
		/// <returns>the file transfer operation</returns>
		public Task<IFileTransferOperation> CreateOperationAsync(Uri remoteUri, string localPathName, IProgress<IFileTransferOperation> progress)
		{
			// The operation is built on a thread-pool task, so constructor exceptions surface as a
			// faulted task, not synchronously.
			return Task<IFileTransferOperation>.Factory.StartNew(() => 
			{
				var type = ProtocolMapper.GetProtocolType(remoteUri);

				try
				{
					WebRequestFileTransferOperation webOp;
					if (type == ProtocolMapper.ProtocolType.FTP)
					{
						webOp = new FTPFileTransferOperation(remoteUri, localPathName, _appID);
					}
					else if (type == ProtocolMapper.ProtocolType.SMB)
					{
						webOp = new SMBFileTransferOperation(remoteUri, localPathName, _appID);
					}
					else
					{
						var errMsg = "Invalid protocol: " + remoteUri.Scheme + ", WEB-FTM-01";
						throw new NotImplementedException(errMsg);
					}

					// Events to control operations like download / upload
					webOp.ProgressChanged += delegate (object sender, TransferOperationStatus status)
					{
						// Progress may be null. The operation itself is reported, so the handler
						// reads its current state rather than the status argument.
						progress?.Report(webOp);
					};
					// The event is wired before the operation is listed. Operations are never
					// removed from the list.
					addOperation(webOp);
					return webOp;
				}
				catch (Exception)
				{
					throw;
				}
			});
		}

		/// <summary>
		/// Retrieve the file transfer operation list, asynchronously
		/// </summary>
		/// <returns>the file transfer operation list</returns>
		public Task<IReadOnlyList<ITransferOperation>> GetOperationListAsync()
		{
			// This is a read-only wrapper over the live list, not a snapshot, so operations added
			// later appear in it.
			return Task.FromResult<IReadOnlyList<ITransferOperation>>(_webReqOperations.AsReadOnly());
		}

		public void Dispose()
		{
			// Cancels every operation this manager ever created, including finished ones.
			foreach (var op in _webReqOperations)
			{
				op.Cancel();
			}
		}
	}
}

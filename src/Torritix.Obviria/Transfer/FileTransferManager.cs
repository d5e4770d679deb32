using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.IdentityModel.Selectors;
using System.Threading;
using System.Threading.Tasks;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// This class creates the file transfer manager that manages all file transfers.
	/// </summary>
	internal class FileTransferManager : IFileTransferManager
	{
		private BITSFileTransferManager _bitsManagers;
		private WebRequestFileTransferManager _webRequestManager;
		private const int HTTP_PORT  = 80;
		private const int HTTPS_PORT = 443;
		private const int SMB_PORT = 445;
		private const int FTP_PORT = 21;

		/// <summary>
		/// The constructor of FileTransferManager
		/// </summary>
		/// <param name="appID"> the unique identifier passed from agent process</param>
		public FileTransferManager(string appID)
		{
			if (String.IsNullOrEmpty(appID))
			{
				throw new ArgumentException("Invalid argument.");
			}
			
			_bitsManagers = new BITSFileTransferManager(appID);
			// Initialization runs in the constructor, so a failure here means no manager is
			// created and the exception reaches the caller.
			_bitsManagers.Initialize();

			_webRequestManager = new WebRequestFileTransferManager(appID);
		}

		/// <summary>
		/// Check the validity of the url and destination file path before creating the operation
		/// </summary>
		/// <remarks>This check is added as an additional security layer.</remarks>
		/// <param name="remoteUri">the URI for the remote file</param>
		/// <param name="localPathName">the full local file path</param>
		private void CheckBeforeOperationCreation(Uri remoteUri, string localPathName)
		{
			if (remoteUri == null)
			{
				throw new ArgumentException("The remote URI cannot be null");
			}

			if (String.IsNullOrEmpty(localPathName))
			{
				throw new ArgumentException("The local path cannot be empty");
			}

			// When local files are queried, the host is empty
			if (!String.IsNullOrEmpty(remoteUri.Host))
			{
				// Will fail if the destination address is unreachable
				TestRemoteHost(remoteUri);
			}
			
			// Create the local path here in this layer seems to be safer.
			// It avoids the situation that the local path is controlled by others
			string folder = Path.GetDirectoryName(localPathName);
			// GetDirectoryName returns null for a root path. Directory.Exists(null) is false, so
			// the null test keeps CreateDirectory from receiving null.
			if (!Directory.Exists(folder) && folder != null)
			{
				Directory.CreateDirectory(folder);
			}

			// Waits up to 10 x 3 s = 30 s, blocking the calling thread, for a New or Transferring
			// operation on the same path to end. After that it gives up with ServiceBusyException.
			for (int i = 0; i < 10; i++)
			{
				if (!CheckDuplicateOperation(localPathName))
				{
					return;
				}
				Thread.Sleep(3000);
			}
			
			throw new ServiceBusyException("An existing operation is accessing the path " + localPathName);
		}


		/// <summary>
		/// Verify the remote server is reachable
		/// </summary>
		/// <param name="remoteUri"></param>
		private static void TestRemoteHost(Uri remoteUri)
		{
			int port = remoteUri.Port;
			// When the URI carries no port, and always for file URIs, the scheme's well-known port
			// is used; file URIs get 445. Unknown schemes skip the reachability test entirely.
			if (port <= 0 || remoteUri.IsFile)
			{
				switch (ProtocolMapper.GetProtocolType(remoteUri))
				{
					case ProtocolMapper.ProtocolType.HTTP:
						port = HTTP_PORT;
						break;
					case ProtocolMapper.ProtocolType.HTTPS:
						port = HTTPS_PORT;
						break;
					case ProtocolMapper.ProtocolType.SMB:
						port = SMB_PORT;
						break;
					case ProtocolMapper.ProtocolType.FTP:
						port = FTP_PORT;
						break;
					default:
						return;
				}
			}

			// verify the TCP client can reach the end server
			using (new TcpClient(remoteUri.Host, port))
			{
			}
		}

		private bool CheckDuplicateOperation(string localPathName)
		{
			// check if some transfer operation is already using this file path
			var transferOperationList = GetOperationListAsync().Result;
			var grepTransferOperations = transferOperationList.Where(op => {
				var transferOperation = op as IFileTransferOperation;
				// Paths are compared case-insensitively. Only New or Transferring operations count
				// as duplicates; finished or failed ones on the same path do not.
				return transferOperation != null && transferOperation.LocalPathName.ToLower() == (localPathName.ToLower());
			});
			if (grepTransferOperations.Count() > 0)
			{
				foreach (var operation in grepTransferOperations)
				{
					if (operation.TransferStatus == TransferOperationStatus.Transferring || operation.TransferStatus == TransferOperationStatus.New)
					{
						return true; // Duplicate operation found
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Create a file transfer operation to either upload a local file to a remote server or download a remote file 
		/// from a remote HTTP server, and provide the caller a handle to the operation to monitor the operation, 
		/// set credentials, and start/cancel the operation, asynchronously
		/// </summary>
		/// <param name="objRemoteUri">the URI for the remote file. E.g. "http://<myserver>/myfolder/myfile.txt" 
		/// Username or password cannot appear in the remoteUri (to avoid possible exposure to other processes)</param>
		/// <param name="strLocalPathName">the full local file path</param>
		/// <param name="objProgress">status event handler</param>
		/// <returns>the file transfer operation</returns>
		public Task<IFileTransferOperation> CreateOperationAsync(Uri objRemoteUri, string strLocalPathName, IProgress<IFileTransferOperation> objProgress)
		{
			// Resolving to a full path first makes relative and absolute spellings of one file
			// compare equal in the duplicate check. A null path throws here, before
			// CheckBeforeOperationCreation runs.
			var localPathName = Path.GetFullPath(strLocalPathName);

			CheckBeforeOperationCreation(objRemoteUri, localPathName);

			var protocol = ProtocolMapper.GetProtocolType(objRemoteUri);
			// HTTP and HTTPS go to BITS; file (SMB) and FTP URIs go to the web-request manager.
			switch (protocol)
			{
				case ProtocolMapper.ProtocolType.HTTP:
				case ProtocolMapper.ProtocolType.HTTPS:
					return _bitsManagers.CreateOperationAsync(objRemoteUri, localPathName, objProgress);
				case ProtocolMapper.ProtocolType.SMB:
				case ProtocolMapper.ProtocolType.FTP:
					return _webRequestManager.CreateOperationAsync(objRemoteUri, localPathName, objProgress);
				default:
					throw new NotImplementedException("Invalid schema");
			}
		}

		/// <summary>
		/// Retrieve the file transfer operation list, asynchronously
		/// </summary>
		/// <returns>the file transfer operation list</returns>
		public async Task<IReadOnlyList<ITransferOperation>> GetOperationListAsync()
		{
			List<ITransferOperation> list = new List<ITransferOperation>();

			// The list holds BITS operations first, then web-request operations.
			var httpTransferOperationList = await _bitsManagers.GetOperationListAsync();
			list.AddRange(httpTransferOperationList);

			var fileTransferOperationList = await _webRequestManager.GetOperationListAsync();
			list.AddRange(fileTransferOperationList);

			return list;
		}

		/// <summary>
		/// The dispose function.
		/// </summary>
		public void Dispose()
		{
			// Any exception is swallowed so Dispose never throws.
			try
			{
				_bitsManagers.Dispose();
				_webRequestManager.Dispose();
			}
			catch (Exception)
			{
			}
		}
	}
}

using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// A download through <see cref="WebRequest" /> (file:// and ftp://): the subclass opens the response stream,
	/// this class copies it to the local file, from where an earlier attempt stopped.
	/// </summary>
	internal abstract class WebRequestFileTransferOperation : IFileTransferOperation
	{
		private TransferOperationStatus _transferStatus = TransferOperationStatus.New;

		private readonly object _sync = new object();

		protected WebRequest _request;

		public event EventHandler<TransferOperationStatus> ProgressChanged;

		public Uri RemoteUri { get; }
		public string LocalPathName { get; }
		public WebProxy Proxy { get; set; }
		public Guid Guid { get; } = Guid.NewGuid();
		public uint NoProgressTimeout { get; set; }
		public Exception Exception { get; private set; }
		public long TotalBytesToTransfer { get; protected set; }
		public long BytesTransferred { get; private set; }

		public TransferOperationStatus TransferStatus
		{
			get => _transferStatus;
			protected set
			{
				_transferStatus = value;
				ProgressChanged?.Invoke(this, value);
			}
		}

		protected WebRequestFileTransferOperation(Uri remoteUri, string localPathName, string appID)
		{
			RemoteUri = remoteUri;
			LocalPathName = localPathName;
		}

		protected virtual WebRequest CreateRequest()
		{
			var request = WebRequest.Create(RemoteUri);
			if (Proxy != null)
			{
				request.Proxy = Proxy;
			}
			return request;
		}

		protected abstract Task<Stream> OpenResponseStreamAsync();

		public void Start()
		{
			if (TransferStatus != TransferOperationStatus.New)
			{
				return;
			}
			Task.Run(TransferAsync);
		}

		public virtual void Cancel()
		{
			lock (_sync)
			{
				_request?.Abort();
				TransferStatus = TransferOperationStatus.Canceled;
			}
		}

		public void Dispose()
		{
			_request?.Abort();
		}

		private async Task TransferAsync()
		{
			try
			{
				BytesTransferred = File.Exists(LocalPathName) ? new FileInfo(LocalPathName).Length : 0;
				lock (_sync)
				{
					if (TransferStatus == TransferOperationStatus.Canceled)
					{
						return;
					}
					_request = CreateRequest();
					TransferStatus = TransferOperationStatus.Transferring;
				}
				using (var source = await OpenResponseStreamAsync().ConfigureAwait(false))
				{
					if (source == null)
					{
						return;
					}
					using (var target = new FileStream(LocalPathName, BytesTransferred > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
					{
						var buffer = new byte[81920];
						int count;
						while ((count = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
						{
							await target.WriteAsync(buffer, 0, count).ConfigureAwait(false);
							BytesTransferred += count;
							ProgressChanged?.Invoke(this, TransferStatus);
						}
					}
				}
				if (TransferStatus == TransferOperationStatus.Transferring)
				{
					TransferStatus = TransferOperationStatus.Success;
				}
			}
			catch (Exception ex)
			{
				if (TransferStatus != TransferOperationStatus.Canceled)
				{
					Exception = ex;
					TransferStatus = TransferOperationStatus.Failed;
				}
			}
		}
	}
}

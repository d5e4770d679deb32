using System;
using System.Net;
using SharpBits.Base;

namespace Torritix.Obviria.Transfer
{
	internal class BITSFileTransferOperation : IFileTransferOperation
	{
		const int NUMBER_OF_FILES_PER_JOB = 1;
		
		private string _localPathName = String.Empty;

		public System.Uri RemoteUri { get { return _remoteUri; } }
		public string LocalPathName { get { return _localPathName; } }
		public long TotalBytesToTransfer { get => (long)(_bitsJob.Progress.BytesTotal); }
		public long BytesTransferred { get => (long)(_bitsJob.Progress.BytesTransferred); }
		public NetworkCredential ServerCredential { get => _serverCredential; set { _serverCredential = value; } }
		public WebProxy Proxy { get => _proxy; set { _proxy = value; } }
		public Guid Guid { get => _guid; }
		public TransferOperationStatus TransferStatus { get => _transferStatus; }
		public string CustomHttpHeaders { get => _bitsJob.CustomHeaders; set => _bitsJob.CustomHeaders = value; }

		public uint MinimumRetryDelay { get => _bitsJob.MinimumRetryDelay; set => _bitsJob.MinimumRetryDelay = value; }
		public Exception Exception { get => _exception; internal set => _exception = value; }
		public IProgress<IFileTransferOperation> Progress { set => _progress = value; }
		public uint NoProgressTimeout { get => _bitsJob.NoProgressTimeout; set => _bitsJob.NoProgressTimeout = value; }

		bool IsActive { get => (_transferStatus == TransferOperationStatus.New || _transferStatus == TransferOperationStatus.Waiting || _transferStatus == TransferOperationStatus.Transferring); }

		//private members

		Uri					_remoteUri;
		bool				_jobStarted			= false;
		TransferOperationStatus _transferStatus = TransferOperationStatus.New;
		Guid				_guid;
		BitsJob				_bitsJob;
		NetworkCredential	_serverCredential	= null;
		WebProxy			_proxy				= null;
		JobState?           _lastJobState       = null;
		IProgress<IFileTransferOperation> _progress = null;
		long _lastReportedProgress = 0;
		Exception _exception;

		object _bitsJobLock = new object();

		/// <summary>
		/// The constructor of BITSFileTransferOperation. 
		/// </summary>
		/// <param name="bitsJob"> the BitsJob to create this operation from.</param>
		public BITSFileTransferOperation(BitsJob bitsJob)
		{
			// Set default job priority to foreground
			bitsJob.Priority = SharpBits.Base.JobPriority.ForeGround;

			//extract file paths from job
			BitsFiles bitsFiles = bitsJob.EnumFiles();

			//assuming that one job has only one file associate with it
			if (bitsFiles.Count == NUMBER_OF_FILES_PER_JOB)
			{
				var bitsFile = bitsFiles[0];
				//assuming that the job won't be created with an empty remote path
				string remoteUri = bitsFile.RemoteName;
				_remoteUri = new Uri(remoteUri);
				//assuming that the local path won't be empty
				_localPathName = bitsFile.LocalName;

				//assign guid
				_guid = bitsJob.JobId;
				_bitsJob = bitsJob;
			}
			else
			{
				_exception = new Exception("The BITS job has incorrect number of files.");
				throw Exception;
			}
		}

		/// <summary>
		/// Start the file transfer operation
		/// </summary>
		public void Start()
		{
			lock (_bitsJobLock)
			{
				try
				{
					if (_jobStarted)
					{
						return; // Already started
					}
					if (!IsActive)
					{
						return; // we won't start this job again
					}

					SetupProxyOrCredential();

					if (_transferStatus != TransferOperationStatus.New && _transferStatus != TransferOperationStatus.Waiting)
					{
						return; // we won't start this job again
					}

					_bitsJob.Resume();
					_jobStarted = true;
				}
				catch (Exception ex)
				{
					_exception = ex;
					SetAndRaiseStatusChange(TransferOperationStatus.Failed);
				}
			}
		}

		/// <summary>
		/// Cancel the file transfer operation
		/// </summary>
		public void Cancel()
		{
			lock (_bitsJobLock)
			{
				if (IsActive)
				{
					try
					{
						_bitsJob.Cancel();
						SetAndRaiseStatusChange(TransferOperationStatus.Canceled);
					}
					catch (Exception ex)
					{
						_exception = ex;
					}
				}
			}
		}

		// Function to update transfer status according to the state of backbone job 
		internal void UpdateTransferStatus()
		{
			try
			{
				lock (_bitsJobLock)
				{
					if (!IsActive)
					{
						return;
					}

					if (_lastJobState == null || _lastJobState != _bitsJob.State)
					{
						_lastJobState = _bitsJob.State;
					}

					TransferOperationStatus newStatus;
					switch (_bitsJob.State)
					{
						case SharpBits.Base.JobState.Connecting:
						case SharpBits.Base.JobState.Queued:
						case SharpBits.Base.JobState.Suspended:
						case SharpBits.Base.JobState.TransientError:
						case SharpBits.Base.JobState.Acknowledged:
							newStatus = TransferOperationStatus.Waiting;
							break;
						case SharpBits.Base.JobState.Transferring:
							newStatus = TransferOperationStatus.Transferring;
							break;
						case SharpBits.Base.JobState.Cancelled:
							newStatus = TransferOperationStatus.Canceled;
							break;
						case SharpBits.Base.JobState.Error:
							newStatus = TransferOperationStatus.Failed;
							_bitsJob.Cancel();
							break;
						case SharpBits.Base.JobState.Transferred:
							// Complete() will change the state to SharpBits.Base.JobState.Acknowledged
							_bitsJob.Complete();

							//Update status
							newStatus = TransferOperationStatus.Success;
							break;
						default:
							// ignore all the other job status
							newStatus = _transferStatus; 
							break;
					}
					if (newStatus != _transferStatus)
					{
						SetAndRaiseStatusChange(newStatus);
					}
					else if (_transferStatus == TransferOperationStatus.Transferring && BytesTransferred != _lastReportedProgress)
					{
						_lastReportedProgress = BytesTransferred;
						_progress?.Report(this);
					}
				}
			}
			catch(Exception)
			{
				// Ignore the BITS job exceptions here.
				// Always raise the tranfer error from the BITS manager only
			}
		}
		
		private void SetAndRaiseStatusChange(TransferOperationStatus newStatus)
		{
			_transferStatus = newStatus;
			_progress?.Report(this);
		}

		/// <summary>
		/// Dispose the BITS job by releasing the COM object reference
		/// </summary>
		public void Dispose()
		{
			if (_bitsJob != null)
			{
				_bitsJob.Dispose();
			}
		}

		/// <summary>
		/// Attach server, proxy credentials and settings
		/// </summary>
		private void SetupProxyOrCredential()
		{
			if (_serverCredential != null)
			{
				var proxyCredentials = new BitsCredentials()
				{
					UserName = _serverCredential.UserName,
					Password = _serverCredential.Password,
					AuthenticationScheme = AuthenticationScheme.Basic,
					AuthenticationTarget = AuthenticationTarget.Server
				};

				_bitsJob.AddCredentials(proxyCredentials);
			}

			if (_proxy != null)
			{
				// Use the proxy passed down from the caller.
				_bitsJob.ProxySettings = new SharpBits.Base.ProxySettings(SharpBits.Base.ProxyUsage.Override, _proxy.Address.Authority, "");
				
				if (_proxy.Credentials == null)
				{
					// BITS does not use the default credentials automatically, so they are added here
					// with a scheme that depends on whether we are in an interactive session.
					
					SharpBits.Base.AuthenticationScheme authenticationScheme;
					if (Environment.UserInteractive == false)
					{
						authenticationScheme = SharpBits.Base.AuthenticationScheme.Negotiate;
					}
					else
					{
						authenticationScheme = SharpBits.Base.AuthenticationScheme.Ntlm;
					}

					var systemProxyCredentials = new BitsCredentials()
					{
						UserName = null,
						Password = null,
						AuthenticationScheme = authenticationScheme,
						AuthenticationTarget = SharpBits.Base.AuthenticationTarget.Proxy
					};
					_bitsJob.AddCredentials(systemProxyCredentials);
				}
				else
				{
					SharpBits.Base.AuthenticationScheme[] schemes = new SharpBits.Base.AuthenticationScheme[] { 
						SharpBits.Base.AuthenticationScheme.Digest,
						SharpBits.Base.AuthenticationScheme.Ntlm, 
						SharpBits.Base.AuthenticationScheme.Negotiate,
						SharpBits.Base.AuthenticationScheme.Basic
					};
					foreach (SharpBits.Base.AuthenticationScheme authenticationScheme in schemes)
					{
						NetworkCredential credentials = _proxy.Credentials.GetCredential(RemoteUri, authenticationScheme.ToString())
							?? _proxy.Credentials.GetCredential(_proxy.Address, authenticationScheme.ToString());
						if (credentials == null)
						{
							continue;
						}
						string userName = String.IsNullOrEmpty(credentials.Domain) ? credentials.UserName : credentials.Domain + "\\" + credentials.UserName;

						var productCredentials = new BitsCredentials()
						{
							UserName = userName,
							Password = credentials.Password,
							AuthenticationScheme = authenticationScheme,
							AuthenticationTarget = SharpBits.Base.AuthenticationTarget.Proxy
						};

						_bitsJob.AddCredentials(productCredentials);
					}
				}
			}
			else // Prevent issues with a previous job using proxy credentials, and connect pushing down a null proxy
			{
				// This means we don't have a proxy
				_bitsJob.ProxySettings = new SharpBits.Base.ProxySettings(SharpBits.Base.ProxyUsage.NoProxy, null, null);
			}
		}		
	}
}

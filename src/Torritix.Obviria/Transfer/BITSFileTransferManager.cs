using System;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using System.Collections.Generic;
using SharpBits.Base;

namespace Torritix.Obviria.Transfer
{
	internal class BITSFileTransferManager : IFileTransferManager
	{
		const int JOB_UPDATE_INTERVAL = 1000;
		const char JOB_NAME_SEPERATOR = '.';

		Timer _updateJobTimer;
		string _appID;

		List<IFileTransferOperation> _fileTransferOperations;
		BitsManager _BITS;

		/// <summary>
		/// The constructor of BITSFileTransferManager.
		/// </summary>
		public BITSFileTransferManager(string appID)
		{
			_appID = appID;

			_fileTransferOperations  = new List<IFileTransferOperation>();

			_BITS					 = new BitsManager();
			_BITS.OnInterfaceError  += BITS_OnInterfaceError;
			_BITS.OnJobAdded        += BITS_OnJobAdded;
			_BITS.OnJobModified     += BITS_OnJobModified;
			_BITS.OnJobRemoved      += BITS_OnJobRemoved;
			_BITS.OnJobTransferred  += BITS_OnJobTransferred;
			_BITS.OnJobError        += BITS_OnJobError;
		}

		/// <summary>
		/// Initialize the file transfer mananger.
		/// </summary>
		/// <returns>true if succeeds, false if fails.</returns>
		public bool Initialize()
		{
			//handle the situation that we are killed but some jobs are still running
			ReloadAndCancelExistingBITSJobs();

			// Start the timer to update all jobs periodically
			_updateJobTimer = new Timer();
			_updateJobTimer.Elapsed += UpdateJobTimerCallback;
			_updateJobTimer.Interval = JOB_UPDATE_INTERVAL;
			_updateJobTimer.Enabled = true;

			return true;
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
			return Task<IFileTransferOperation>.Factory.StartNew(() =>
			{
				try
				{
					var op = CreateBITSTransferOperation(remoteUri, localPathName);
					if (op != null)
					{
						op.Progress = progress;
						lock (_fileTransferOperations)
						{
							_fileTransferOperations.Insert(0, op);
						}
					}
					return op;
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
			return Task.FromResult<IReadOnlyList<ITransferOperation>>(_fileTransferOperations.AsReadOnly());
		}


		// Called when BITS completes or errors out
		void BITS_OnInterfaceError(object ender, BitsInterfaceNotificationEventArgs e)
		{
			BITSFileTransferOperation fto = SelectTransferOperationByJob(e.Job);
			fto?.UpdateTransferStatus();
		}

		// Called when BITS job is added
		void BITS_OnJobAdded(object ender, NotificationEventArgs e)
		{
			BITSFileTransferOperation fto = SelectTransferOperationByJob(e.Job);
			fto?.UpdateTransferStatus();
		}

		// Called when BITS job is modified
		void BITS_OnJobModified(object ender, NotificationEventArgs e)
		{
			BITSFileTransferOperation fto = SelectTransferOperationByJob(e.Job);
			fto?.UpdateTransferStatus();
		}

		// Called when BITS job is removed
		void BITS_OnJobRemoved(object ender, NotificationEventArgs e)
		{
			BITSFileTransferOperation fto = SelectTransferOperationByJob(e.Job);
			fto?.UpdateTransferStatus();
		}

		// Called when BITS job is transferred
		void BITS_OnJobTransferred(object ender, NotificationEventArgs e)
		{
			BITSFileTransferOperation fto = SelectTransferOperationByJob(e.Job);
			fto?.UpdateTransferStatus();
		}

		// Called when BITS job is in error
		void BITS_OnJobError(object ender, ErrorNotificationEventArgs e)
		{
			BITSFileTransferOperation fto = SelectTransferOperationByJob(e.Job);
			if (fto != null)
			{
				fto.Exception = new TransferException(e.Error.Description, e.Error.ErrorCode);
				fto.UpdateTransferStatus();
			}				
		}

		// Retrieve the transferOperation by job
		BITSFileTransferOperation SelectTransferOperationByJob(BitsJob job)
		{
			IFileTransferOperation transferOperation = _fileTransferOperations.FirstOrDefault(o => o.Guid == job.JobId);
			if (transferOperation != null)
			{
				return transferOperation as BITSFileTransferOperation;
			}
			return null;
		}

		/// <summary>
		/// Create the BITSFileTransferOperation for the transfer job
		/// </summary>
		/// <param name="localPathName"></param>
		/// <param name="remoteUri"></param>
		/// <returns></returns>
		BITSFileTransferOperation CreateBITSTransferOperation(Uri remoteUri, string localPathName)
		{
			// Name the BITS job 
			string jobName = MakeBITSJobName(remoteUri.ToString());
			var bitsJob = _BITS.CreateJob(jobName, SharpBits.Base.JobType.Download);

			BITSFileTransferOperation op;
			if (bitsJob != null)
			{
				try
				{
					bitsJob.CustomHeaders = "User-Agent: " + _appID + Environment.NewLine;
					bitsJob.AddFile(remoteUri.ToString(), localPathName);

					op = new BITSFileTransferOperation(bitsJob);
				}
				catch (Exception)
				{
					bitsJob.Cancel();
					throw;
				}
			}
			else
			{
				// bitsJob could be null if BITS service is disabled in host
				return null;
			}
			return op;			
		}

		// Cancel the BITS jobs left over from this entity.
		void ReloadAndCancelExistingBITSJobs()
		{
			var jobs = _BITS.EnumJobs();
			int jobCount = 0;
			foreach (var id in jobs)
			{
				try
				{
					using (BITSFileTransferOperation op = new BITSFileTransferOperation(id.Value))
					{
						string jobName = MakeBITSJobName(op.RemoteUri.ToString());

						if (id.Value.DisplayName.Equals(jobName))
						{
							op.Cancel();
							jobCount += 1;
						}
					}
				}
				catch (Exception)
				{
					// This means BITS has problems with the url so we need to cancel the job
					if (id.Value.DisplayName.StartsWith(Literals.ASIMOV_LITERAL + JOB_NAME_SEPERATOR))
					{
						id.Value.Cancel();
					}
				}
			}
		}

		string MakeBITSJobName(string url)
		{
			return Literals.ASIMOV_LITERAL + JOB_NAME_SEPERATOR + EncryptionUtils.GetStringHashWithSalt(_appID + url);
		}

		// The callback function to update all jobs
		void UpdateJobTimerCallback(object sender, ElapsedEventArgs e)
		{
			lock (_fileTransferOperations)
			{
				foreach (IFileTransferOperation op in _fileTransferOperations)
				{
					BITSFileTransferOperation bitOp = op as BITSFileTransferOperation;
					if (bitOp != null)
					{
						bitOp.UpdateTransferStatus();
					}
				}
			}
		}
		
		public void Dispose()
		{
			foreach (var op in _fileTransferOperations)
			{
				op.Cancel();
			}
		}
	}
}

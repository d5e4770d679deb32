namespace Torritix.Client.Framework.Downloader.BITSDownloader
{
    using Torritix.Client.Framework.Downloader.FileDownloadValidator;
    using Torritix.Client.Framework.Downloader.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.ServiceProcess;
    using usis.Net.Bits;

    /// <summary>
    /// Downloader that downloads the files using the BITS Service.
    /// </summary>
    public class FileDownloader : IDownloader, ILogger
    {
        private static readonly Lazy<FileDownloader> _instance = new Lazy<FileDownloader>(() => new FileDownloader(), true);
        private readonly object downloadLock;
        private const string ModuleId = "DownloaderWrapper";
        private const string JobNotFoundMessage = "The job with the given context is not found.";
        private const string InvalidFileNameMessage = "The list of files provided has an invalid filename.";
        private const string ComExceptionMessage = "The RPC server is unavailable.";
        private const int HResultForUnknownError = -2147023174;
        private const string BitsServiceUnavailableMessage = "Cannot initiate process because required service has crashed";
        private const string BitsServiceName = "Background Intelligent Transfer Service";
        private const string BitsServiceRecoveryMessage = "A required service recovered from a crash. Please reconnect your app to the downloader to proceed further.";
        private BackgroundCopyManager backgroundCopyManager;

        /// <summary>
        /// Gets singleton instance of FileDownloader.
        /// </summary>
        public static FileDownloader Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the FileDownloader class.
        /// </summary>
        private FileDownloader()
        {
            this.downloadLock = new object();
            this.backgroundCopyManager = BackgroundCopyManager.Connect();
        }

        /// <summary>
        /// Cancels an already kicked off downloader job.
        /// </summary>
        /// <param name="context"><see cref="JobContext"/> with details about the job to be cancelled.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool CancelJob(JobContext context)
        {
            lock (this.downloadLock)
            {
                try
                {
                    BackgroundCopyJob job = this.backgroundCopyManager.GetJob(new Guid(context.JobId));
                    job.Cancel();
                    return true;
                }
                catch (Exception ex)
                {
                    this.ProcessException(ex, JobAction.CancelJob);
                    return false;
                }
            }
        }

        /// <summary>
        /// Kicks off a new downloader job.
        /// </summary>
        /// <param name="jobName">Name of the job to be kicked off.</param>
        /// <param name="files">List of <see cref="FileDownload"/> representing files in the job.</param>
        /// <param name="networkCredential">Network credential required by the file share (FTP/HTTP/UNC/etc.)</param>
        /// <returns><see cref="JobContext"/> with details about the job kicked off.</returns>
        public JobContext Download(string jobName, List<FileDownload> files, NetworkCredential networkCredential)
        {
            lock (this.downloadLock)
            {
                try
                {
                    BackgroundCopyJob backgroundCopyJob = this.backgroundCopyManager.CreateJob(jobName, BackgroundCopyJobType.Download);
                    if (networkCredential != null)
                    {
                        string userName = string.IsNullOrEmpty(networkCredential.Domain) ? networkCredential.UserName : networkCredential.Domain + "\\" + networkCredential.UserName;
                        backgroundCopyJob.SetCredentials(BackgroundCopyJobCredentialTarget.Server, BackgroundCopyJobCredentialScheme.Negotiate, userName, networkCredential.Password);
                        backgroundCopyJob.SetCredentials(BackgroundCopyJobCredentialTarget.Server, BackgroundCopyJobCredentialScheme.Ntlm, userName, networkCredential.Password);
                    }

                    JobContext jobContext = new JobContext
                    {
                        JobId = backgroundCopyJob.Id.ToString(),
                        JobName = jobName,
                        Files = files,
                        NetworkCredential = networkCredential
                    };

                    this.KickOffDownload(backgroundCopyJob, jobContext);
                    return jobContext;
                }
                catch (Exception ex)
                {
                    this.ProcessException(ex, JobAction.Download);
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets equivalent <see cref="JobStatus"/> type from <see cref="BackgroundCopyJobState"/> types.
        /// </summary>
        /// <param name="state"><see cref="BackgroundCopyJobState"/> type to check.</param>
        /// <returns>Equivalent <see cref="JobStatus"/> type.</returns>
        private JobStatus GetEquivalentJobStateFromBitsJobsState(BackgroundCopyJobState state)
        {
            if (state == BackgroundCopyJobState.Error)
            {
                return JobStatus.Error;
            }
            else if (state == BackgroundCopyJobState.Queued || state == BackgroundCopyJobState.Connecting)
            {
                return JobStatus.Connecting;
            }
            else if (state == BackgroundCopyJobState.Transferring)
            {
                return JobStatus.Downloading;
            }
            else if (state == BackgroundCopyJobState.Transferred)
            {
                return JobStatus.Success;
            }
            else if (state == BackgroundCopyJobState.Acknowledged)
            {
                return JobStatus.Cancelled;
            }
            else if (state == BackgroundCopyJobState.TransientError)
            {
                return JobStatus.Suspended;
            }
            return JobStatus.Invalid;
        }

        /// <summary>
        /// Gets job status for a given job.
        /// </summary>
        /// <param name="context"><see cref="JobContext"/> with details about the job to check status for.</param>
        /// <returns><see cref="JobStatus"/> for the given job.</returns>
        public JobStatus GetJobStatus(JobContext context)
        {
            lock (this.downloadLock)
            {
                try
                {
                    BackgroundCopyJob backgroundCopyJob = this.backgroundCopyManager.GetJob(new Guid(context.JobId));

                    if (backgroundCopyJob is null)
                    {
                        throw new JobNotFoundException(JobNotFoundMessage);
                    }

                    BackgroundCopyJobState state = backgroundCopyJob.State;
                    return this.GetEquivalentJobStateFromBitsJobsState(state);
                }
                catch (Exception ex)
                {
                    this.ProcessException(ex, JobAction.GetJobStatus);
                    return JobStatus.Failure;
                }
            }
        }

        /// <summary>
        /// Retry a job after cancelling an ongoing job.
        /// </summary>
        /// <param name="context"><see cref="JobContext"/> with details about the job to retry.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool RetryJob(JobContext context)
        {
            lock (this.downloadLock)
            {
                try
                {
                    BackgroundCopyJob backgroundCopyJob = this.backgroundCopyManager.GetJob(new Guid(context.JobId));

                    if (backgroundCopyJob is null)
                    {
                        throw new JobNotFoundException(JobNotFoundMessage);
                    }

                    if (backgroundCopyJob.State == BackgroundCopyJobState.Transferred)
                    {
                        this.HandleSuccess(backgroundCopyJob, context.Files);
                    }
                    else if (backgroundCopyJob.State == BackgroundCopyJobState.Error)
                    {
                        this.HandleError(backgroundCopyJob, context.Files);
                    }
                    else if (backgroundCopyJob.State == BackgroundCopyJobState.Suspended)
                    {
                        // An ongoing job can only be resumed when it is on suspended state.
                        this.ResumeJob(backgroundCopyJob, context);
                    }
                    else
                    {
                        // if already kicked off, handle events
                        this.HandleEvents(backgroundCopyJob, context.Files);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    this.ProcessException(ex, JobAction.Retry);
                    return false;
                }
            }
        }

        /// <summary>
        /// Processes given exception, takes appropriate action based on the given exception.
        /// </summary>
        /// <param name="ex">Exception to process.</param>
        /// <param name="action">Job action invoked that caused the exception.</param>
        private void ProcessException(Exception ex, JobAction action)
        {
            string exceptionMessage = string.Empty;

            if ((this.IsBitsServiceRunning() && ex.Message.Contains(ComExceptionMessage)) || ex.HResult == HResultForUnknownError)
            {
                exceptionMessage = BitsServiceRecoveryMessage;
            }
            else if (!this.IsBitsServiceRunning())
            {
                exceptionMessage = BitsServiceUnavailableMessage;
            }
            else
            {
                exceptionMessage = ex.Message;
            }

            this.Error(ModuleId, exceptionMessage);
        }

        /// <summary>
        /// Kicks of a new downloader job.
        /// </summary>
        /// <param name="bcj"><see cref="BackgroundCopyJob"/> object representing the new job.</param>
        /// <param name="jobContext"><see cref="JobContext"/> with details about the new job.</param>
        private void KickOffDownload(BackgroundCopyJob bcj, JobContext jobContext)
        {
            List<FileDownload> files = jobContext.Files;

            if (files != null)
            {
                BackgroundCopyFileInfo[] bitsFiles = new BackgroundCopyFileInfo[files.Count];
                for (int index = 0; index < files.Count; index++)
                {
                    if (!this.IsValid(files[index].DestinationFileName))
                    {
                        throw new InvalidFileNameException(InvalidFileNameMessage);
                    }

                    bitsFiles[index] = new BackgroundCopyFileInfo
                    {
                        LocalName = files[index].DestinationFileName,
                        RemoteName = files[index].SourceUrl
                    };
                }

                // Once we are sure files with an invalid filename are not provided, add files to the job
                // and start downloading.
                bcj.AddFiles(bitsFiles);
                this.ResumeJob(bcj, jobContext);
            }
        }

        /// <summary>
        /// Whether the given path is valid.
        /// </summary>
        /// <param name="path">Path to check if it's valid.</param>
        /// <returns>True if valid, false otherwise.</returns>
        private bool IsValid(string path)
        {
            string extractedFileNameFromPath = Path.GetFileNameWithoutExtension(path);
            return Path.GetInvalidFileNameChars().All(invalidChar => extractedFileNameFromPath == null || extractedFileNameFromPath.IndexOf(invalidChar) == -1);
        }

        /// <summary>
        /// Resumes a job.
        /// </summary>
        /// <param name="bcj"><see cref="BackgroundCopyJob"/> representing the job.</param>
        /// <param name="jobContext"><see cref="JobContext"/> instance with the job's details.</param>
        private void ResumeJob(BackgroundCopyJob bcj, JobContext jobContext)
        {
            bcj.HttpOptions.SecurityOptions = BackgroundCopyJobHttpSecurityOptions.EnableCrlCheck
                | BackgroundCopyJobHttpSecurityOptions.RedirectPolicyDisallow;
            
            bcj.Resume();
            
            this.HandleEvents(bcj, jobContext.Files);
        }

        /// <summary>
        /// Checks if BITS Service is running.
        /// </summary>
        /// <returns>True if it's running, false otherwise.</returns>
        private bool IsBitsServiceRunning()
        {
            ServiceController bitsServer = new ServiceController(
            BitsServiceName);

            switch (bitsServer.Status)
            {
                case ServiceControllerStatus.Running:
                    return true;
                case ServiceControllerStatus.Stopped:
                case ServiceControllerStatus.StopPending:
                case ServiceControllerStatus.ContinuePending:
                case ServiceControllerStatus.Paused:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles BITS Service events like Job failure or Job completion.
        /// </summary>
        /// <param name="bcj">Job to add event handlers to.</param>
        /// <param name="files">List of <see cref="FileDownload"/> to check hash for.</param>
        private void HandleEvents(BackgroundCopyJob bcj, List<FileDownload> files)
        {
            bcj.Failed += (sender, e) => this.HandleError(bcj, files);
            bcj.Transferred += (sender, e) => this.HandleSuccess(bcj, files);
        }

        /// <summary>
        /// Handles job failure by informing the client about the failure.
        /// </summary>
        /// <param name="bcj">Failed job.</param>
        /// <param name="files">List of <see cref="FileDownload"/>.</param>
        private void HandleError(BackgroundCopyJob bcj, List<FileDownload> files)
        {
            EventHandler<DownloadEventArgs> downloadErrorEvent = this.DownloadError;

            var downloadEventArg = new DownloadEventArgs
            {
                JobId = bcj.Id.ToString(),
                IsTransferComplete = false,
                ErrorCode = bcj.GetErrorInfo().Code,
                ErrorReason = bcj.GetErrorInfo().Description
    };

            bcj.Cancel();

            if (downloadErrorEvent is null)
            {
                return;
            }

            downloadErrorEvent(this, downloadEventArg);
        }

        /// <summary>
        /// Handles job success by informing the client about the success.
        /// </summary>
        /// <param name="bcj">Successful job.</param>
        /// <param name="files">List of <see cref="FileDownload"/> to check file hash.</param>
        private void HandleSuccess(BackgroundCopyJob bcj, List<FileDownload> files)
        {
            EventHandler<DownloadEventArgs> downloadCompleteEvent = this.DownloadComplete;

            var downloadEventArg = new DownloadEventArgs
            {
                JobId = bcj.Id.ToString(),
                IsTransferComplete = true,
                IsChecksumValidationSuccessful = true
            };

            bcj.Complete();
            if (!this.ValidateChecksumForDownloadedFiles(files))
            {
                downloadEventArg.IsChecksumValidationSuccessful = false;
                this.DeleteDownloadedFiles(files);
            }

            if (downloadCompleteEvent is null)
            {
                return;
            }

            downloadCompleteEvent(this, downloadEventArg);
        }

        /// <summary>
        /// Deletes downloaded files since checksum validation is failed.
        /// </summary>
        /// <param name="files">List of <see cref="FileDownload"/> to delete.</param>
        private void DeleteDownloadedFiles(List<FileDownload> files)
        {
            foreach (FileDownload file in files)
            {
                File.Delete(file.DestinationFileName);
            }
        }

        /// <summary>
        /// Validates hash/checksum for files.
        /// </summary>
        /// <param name="files">List of downloaded, <see cref="FileDownload"/> to validate.</param>
        /// <returns>True if checksum matches for all files, false otherwise.</returns>
        public bool ValidateChecksumForDownloadedFiles(List<FileDownload> files)
        {
            try
            {
                FileIntegrityValidator validator = new FileIntegrityValidator();

                foreach (FileDownload file in files)
                {
                    if (!validator.Validate(file.DestinationFileName, file.HashType, file.Hash))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.Error(ModuleId, ex.ToString());
                return false;
            }
        }

        #region ILogger
        /// <summary>
        /// Event raised by the producer for logging.
        /// </summary>
        public event EventHandler<LogRequestArgs> LogEntryRequest;

        /// <summary>
        /// Logs a error message.
        /// </summary>
        /// <param name="moduleId">Unique identifier for the module (Class name or Method name).</param>
        /// <param name="entry">Error message to be logged.</param>
        public void Error(string moduleId, string entry)
        {
            this.LogEntryRequest?.Invoke(this, new LogRequestArgs(LogRequestArgs.LogLevel.Error, moduleId, entry));
        }

        /// <summary>
        /// Logs warning message.
        /// </summary>
        /// <param name="moduleId">Unique identifier for the module (Class name or Method name).</param>
        /// <param name="entry">Warning message to be logged.</param>
        public void Warning(string moduleId, string entry)
        {
            this.LogEntryRequest?.Invoke(this, new LogRequestArgs(LogRequestArgs.LogLevel.Warning, moduleId, entry));
        }

        /// <summary>
        /// Logs a informational message.
        /// </summary>
        /// <param name="moduleId">Unique identifier for the module (Class name or Method name).</param>
        /// <param name="entry">Informational message to be logged.</param>
        public void Info(string moduleId, string entry)
        {
            this.LogEntryRequest?.Invoke(this, new LogRequestArgs(LogRequestArgs.LogLevel.Info, moduleId, entry));
        }

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="moduleId">Unique identifier for the module (Class name or Method name).</param>
        /// <param name="entry">Debug message to be logged.</param>
        public void Debug(string moduleId, string entry)
        {
            this.LogEntryRequest?.Invoke(this, new LogRequestArgs(LogRequestArgs.LogLevel.Debug, moduleId, entry));
        }
        #endregion

        #region IDownloader
        /// <summary>
        /// Event called upon job completion - success or failure.
        /// </summary>
        public event EventHandler<DownloadEventArgs> DownloadComplete;

        /// <summary>
        /// Event called upon job Error.
        /// </summary>
        public event EventHandler<DownloadEventArgs> DownloadError;

        /// <summary>
        /// Kicks off a single file download.
        /// </summary>
        /// <param name="jobName">Name to provide for the job.</param>
        /// <param name="file"><see cref="FileDownload"/> representing the file.</param>
        /// <param name="networkCredential">NetworkCredential required for accessing file share (FTP/HTTP/UNC/etc.).</param>
        /// <returns>Job context for reference by clients.</returns>
        public JobContext Download(string jobName, FileDownload file, NetworkCredential networkCredential)
        {
            List<FileDownload> filesToDownload = new List<FileDownload>() { file };
            return this.Download(jobName, filesToDownload, networkCredential);
        }
        #endregion
    }
}

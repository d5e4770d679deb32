using System;
using System.Net;

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// Downloads files in the background and reports each job's outcome.
    /// </summary>
    public interface IDownloader
    {
        event EventHandler<DownloadEventArgs> DownloadComplete;

        event EventHandler<DownloadEventArgs> DownloadError;

        JobContext Download(string jobName, FileDownload file, NetworkCredential networkCredential);

        bool CancelJob(JobContext context);
    }
}

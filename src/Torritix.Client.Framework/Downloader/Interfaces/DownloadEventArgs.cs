using System;

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// Outcome of a download job.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
        public string JobId { get; set; }

        public bool IsTransferComplete { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorReason { get; set; }

        public bool IsChecksumValidationSuccessful { get; set; }
    }
}

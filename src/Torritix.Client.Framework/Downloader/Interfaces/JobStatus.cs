namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// State of a download job.
    /// </summary>
    public enum JobStatus
    {
        Error,
        Connecting,
        Downloading,
        Success,
        Cancelled,
        Suspended,
        Invalid,
        Failure
    }
}

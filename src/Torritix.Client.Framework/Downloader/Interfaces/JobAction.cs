namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// Action on a job that raised an exception.
    /// </summary>
    public enum JobAction
    {
        CancelJob,
        Download,
        GetJobStatus,
        Retry
    }
}

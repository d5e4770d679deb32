// Stands in for usis.Net.Bits.BackgroundCopyJobState (BG_JOB_STATE).
namespace usis.Net.Bits
{
    public enum BackgroundCopyJobState
    {
        Queued,
        Connecting,
        Transferring,
        Suspended,
        Error,
        TransientError,
        Transferred,
        Acknowledged,
        Cancelled
    }
}

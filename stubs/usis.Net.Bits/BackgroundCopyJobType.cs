// Stands in for usis.Net.Bits.BackgroundCopyJobType (BG_JOB_TYPE).
namespace usis.Net.Bits
{
    public enum BackgroundCopyJobType
    {
        Download
    }
}

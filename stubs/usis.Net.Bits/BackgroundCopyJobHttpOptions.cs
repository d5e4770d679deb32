// Stands in for usis.Net.Bits.BackgroundCopyJobHttpOptions: the HTTP options of a BITS job.
namespace usis.Net.Bits
{
    public sealed class BackgroundCopyJobHttpOptions
    {
        public BackgroundCopyJobHttpSecurityOptions SecurityOptions { get; set; }
    }
}

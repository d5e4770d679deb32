// Stands in for usis.Net.Bits.BackgroundCopyFileInfo: a file of a BITS job.
namespace usis.Net.Bits
{
    public sealed class BackgroundCopyFileInfo
    {
        public string LocalName { get; set; }

        public string RemoteName { get; set; }
    }
}

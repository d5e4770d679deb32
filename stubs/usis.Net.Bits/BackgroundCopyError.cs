// Stands in for usis.Net.Bits.BackgroundCopyError: the error of a failed BITS job.
namespace usis.Net.Bits
{
    public sealed class BackgroundCopyError
    {
        internal BackgroundCopyError(int code, string description)
        {
            Code = code;
            Description = description;
        }

        public int Code { get; }

        public string Description { get; }
    }
}

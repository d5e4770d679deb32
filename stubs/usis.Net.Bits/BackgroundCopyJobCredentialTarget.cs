// Stands in for usis.Net.Bits.BackgroundCopyJobCredentialTarget (BG_AUTH_TARGET): whom a job's credential is for.
namespace usis.Net.Bits
{
    public enum BackgroundCopyJobCredentialTarget
    {
        Server = 1
    }
}

// Stands in for usis.Net.Bits.BackgroundCopyJobCredentialScheme (BG_AUTH_SCHEME): the HTTP authentication scheme of a
// job's credential.
namespace usis.Net.Bits
{
    public enum BackgroundCopyJobCredentialScheme
    {
        Ntlm = 3,
        Negotiate = 4
    }
}

// Stands in for usis.Net.Bits.BackgroundCopyJobHttpSecurityOptions (BG_HTTP_* flags).
using System;

namespace usis.Net.Bits
{
    [Flags]
    public enum BackgroundCopyJobHttpSecurityOptions
    {
        EnableCrlCheck = 0x0001,
        RedirectPolicyDisallow = 0x0200
    }
}

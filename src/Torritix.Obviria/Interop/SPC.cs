namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Software publishing (Authenticode) values
    /// </summary>
    public static class SPC
    {
        /// <summary>
        /// Flags of <see cref="WINTRUST_SIGNATURE_SETTINGS.dwFlags"/>
        /// </summary>
        public enum SIGNATURE_SETTINGS : uint
        {
            WSS_VERIFY_SPECIFIC = 0x00000001,
            WSS_GET_SECONDARY_SIG_COUNT = 0x00000002
        }
    }
}

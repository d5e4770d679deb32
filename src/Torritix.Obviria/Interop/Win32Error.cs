namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Win32 error and HRESULT codes
    /// </summary>
    public static class Win32Error
    {
        /// <summary>
        /// Success
        /// </summary>
        public const int S_OK = 0;
    }
}

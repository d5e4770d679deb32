namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// Kind of checksum a downloaded file is validated with.
    /// </summary>
    public enum VerificationCodeType
    {
        Sha256
    }
}

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// One file of a download job and the checksum it must have.
    /// </summary>
    public class FileDownload
    {
        public string SourceUrl { get; set; }

        public string DestinationFileName { get; set; }

        public VerificationCodeType HashType { get; set; }

        public string Hash { get; set; }
    }
}

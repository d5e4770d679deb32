using System.Collections.Generic;
using System.Net;

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    /// <summary>
    /// A download job as its client refers to it.
    /// </summary>
    public class JobContext
    {
        public string JobId { get; set; }

        public string JobName { get; set; }

        public List<FileDownload> Files { get; set; }

        public NetworkCredential NetworkCredential { get; set; }
    }
}

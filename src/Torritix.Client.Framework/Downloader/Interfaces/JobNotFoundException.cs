using System;

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    public class JobNotFoundException : Exception
    {
        public JobNotFoundException(string message) : base(message)
        {
        }
    }
}

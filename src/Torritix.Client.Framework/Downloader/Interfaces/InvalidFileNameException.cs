using System;

namespace Torritix.Client.Framework.Downloader.Interfaces
{
    public class InvalidFileNameException : Exception
    {
        public InvalidFileNameException(string message) : base(message)
        {
        }
    }
}

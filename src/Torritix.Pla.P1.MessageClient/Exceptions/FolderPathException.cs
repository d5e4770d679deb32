using System;

namespace Torritix.Pla.P1.MessageClient.Exceptions
{
    public class FolderPathException : Exception
    {
        public FolderPathException(string message) : base(message)
        {
        }
    }
}

using System;

namespace Torritix.Pla.P1.Common
{
    public class WmiException : Exception
    {
        public WmiException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

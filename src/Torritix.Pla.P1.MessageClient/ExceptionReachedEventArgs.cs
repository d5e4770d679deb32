using System;

namespace Torritix.Pla.P1.MessageClient
{
    public class ExceptionReachedEventArgs : EventArgs
    {
        public Exception ExceptionDetails { get; }

        public ExceptionReachedEventArgs(Exception exceptionDetails)
        {
            ExceptionDetails = exceptionDetails;
        }
    }
}

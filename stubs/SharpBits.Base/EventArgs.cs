// Stands in for SharpBITS.Base: the arguments of the BitsManager events.
using System;

namespace SharpBits.Base
{
    public class NotificationEventArgs : EventArgs
    {
        internal NotificationEventArgs(BitsJob job)
        {
            Job = job;
        }

        public BitsJob Job { get; }
    }

    public class ErrorNotificationEventArgs : NotificationEventArgs
    {
        internal ErrorNotificationEventArgs(BitsJob job, BitsError error) : base(job)
        {
            Error = error;
        }

        public BitsError Error { get; }
    }

    public class BitsInterfaceNotificationEventArgs : NotificationEventArgs
    {
        internal BitsInterfaceNotificationEventArgs(BitsJob job) : base(job)
        {
        }
    }

    public class BitsError
    {
        internal BitsError(string description, int errorCode)
        {
            Description = description;
            ErrorCode = errorCode;
        }

        public string Description { get; }

        public int ErrorCode { get; }
    }
}

using System;

namespace Torritix.Pla.LogFile.Capture.SDK.Exceptions
{
    /// <summary>
    /// An upload to the log-file service failed.
    /// </summary>
    public class LogFileClientException : Exception
    {
        public string StatusCode { get; }

        public string StatusMessage { get; }

        public LogFileClientException(string statusCode, string statusMessage, Exception innerException = null) : base($"{statusCode}: {statusMessage}", innerException)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }
    }
}

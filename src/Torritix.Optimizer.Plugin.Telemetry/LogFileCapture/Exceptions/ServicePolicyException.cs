using System;

namespace Torritix.Pla.LogFile.Capture.SDK.Exceptions
{
    /// <summary>
    /// The log-file service refused an upload by its policy.
    /// </summary>
    public class ServicePolicyException : Exception
    {
        public string ServicePolicyReturnStatusCode { get; }

        public string ServicePolicyReturnStatusMessage { get; }

        public ServicePolicyException(string statusCode, string statusMessage) : base($"{statusCode}: {statusMessage}")
        {
            ServicePolicyReturnStatusCode = statusCode;
            ServicePolicyReturnStatusMessage = statusMessage;
        }
    }
}

using System;

namespace Torritix.Pla.P1.MessageClient.Exceptions
{
    public class ServicePolicyException : Exception
    {
        public string ServicePolicyReturnStatusCode { get; }

        public string ServicePolicyReturnStatusMessage { get; }

        public ServicePolicyException(string statusCode, string statusMessage) : base(string.Format("{0}: {1}", statusCode, statusMessage))
        {
            ServicePolicyReturnStatusCode = statusCode;
            ServicePolicyReturnStatusMessage = statusMessage;
        }
    }
}

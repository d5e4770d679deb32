namespace Torritix.Pla.P1.MessageClient.Exceptions
{
    public class ServiceDisabledException : ServicePolicyException
    {
        public ServiceDisabledException(string statusCode, string statusMessage) : base(statusCode, statusMessage)
        {
        }
    }
}

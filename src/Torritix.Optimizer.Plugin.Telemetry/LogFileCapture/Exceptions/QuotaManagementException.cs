namespace Torritix.Pla.LogFile.Capture.SDK.Exceptions
{
    /// <summary>
    /// The log-file service refused an upload that exceeds a quota (the daily volume or the size of one upload).
    /// </summary>
    public class QuotaManagementException : ServicePolicyException
    {
        public QuotaManagementException(string statusCode, string statusMessage) : base(statusCode, statusMessage)
        {
        }
    }
}

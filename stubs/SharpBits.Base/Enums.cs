// Stands in for SharpBITS.Base: the BITS enumerations 038 uses.
namespace SharpBits.Base
{
    public enum JobState
    {
        Queued,
        Connecting,
        Transferring,
        Suspended,
        Error,
        TransientError,
        Transferred,
        Acknowledged,
        Cancelled
    }

    public enum JobType
    {
        Download,
        Upload,
        UploadReply
    }

    public enum JobPriority
    {
        ForeGround,
        High,
        Normal,
        Low
    }

    public enum ProxyUsage
    {
        Preconfig,
        NoProxy,
        Override,
        AutoDetect
    }

    public enum AuthenticationScheme
    {
        Basic,
        Digest,
        Ntlm,
        Negotiate,
        Passport
    }

    public enum AuthenticationTarget
    {
        Server,
        Proxy
    }
}

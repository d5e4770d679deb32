// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// Error: what the service reports to IFeatureCallback.OnError.
#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public class Error
    {
        public Error(ErrorType errorType, string description)
        {
            ErrorType = errorType;
            Description = description;
        }

        public ErrorType ErrorType { get; }

        public string Description { get; }
    }
}

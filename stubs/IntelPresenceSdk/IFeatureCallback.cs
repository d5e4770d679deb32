// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// IFeatureCallback: the application's callbacks, called by the service.
#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public interface IFeatureCallback
    {
        void OnSuccess(FeatureType featureType, ResponseType responseType);

        void OnEvent(FeatureType featureType, EventType eventType, object eventPayload);

        void OnError(FeatureType featureType, Error state);
    }
}

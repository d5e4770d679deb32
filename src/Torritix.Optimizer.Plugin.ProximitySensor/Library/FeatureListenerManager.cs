/*
 * Relays error, event and success notifications unchanged to the IFeatureCallBackListener supplied
 * at construction, adding no state or logic of its own.
 */
using RalveZa.Plugin.ProximitySensor.Library.IUASLibrary;
using HumanPresenceServiceClient;

namespace RalveZa.Plugin.ProximitySensor.Library
{
    public class FeatureListenerManager
    {
        private readonly IFeatureCallBackListener _FeatureCallback;

        /// <summary>
        /// The listener is not null-checked here, and each relay method dereferences it directly,
        /// so it must be set.
        /// </summary>
        public FeatureListenerManager(IFeatureCallBackListener featureCallback)
        {
            _FeatureCallback = featureCallback;
        }

        public void OnError(FeatureType featureType, Error state)
        {
            _FeatureCallback.OnError(featureType, state);
        }

        public void OnEvent(FeatureType featureType, EventType eventType, object eventPayload)
        {
            _FeatureCallback.OnEvent(featureType, eventType, eventPayload);
        }

        public void OnSuccess(FeatureType featureType, ResponseType responseType)
        {
            _FeatureCallback.OnSuccess(featureType, responseType);
        }
    }
}

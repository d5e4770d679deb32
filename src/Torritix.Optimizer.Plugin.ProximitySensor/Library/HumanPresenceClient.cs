/*
 * Builds the five feature-settings objects against one of two listener libraries, chosen by
 * PersistentSettings.IsICSSLibrary at construction. The caller's callback is cast to that
 * library's listener interface, and a matching FeatureEvents and ClientBackendLinkManager are
 * created. All five settings objects then share those same three instances.
 */
using RalveZa.Plugin.ProximitySensor.FeatureSettings;
using RalveZa.Plugin.ProximitySensor.Library.ICSSLibrary;
using RalveZa.Plugin.ProximitySensor.Library.IUASLibrary;
using RalveZa.Plugin.ProximitySensor.Settings;
using ClientBackendLinkManager = RalveZa.Plugin.ProximitySensor.Library.IUASLibrary.ClientBackendLinkManager;
using FeatureEvents = RalveZa.Plugin.ProximitySensor.Library.IUASLibrary.FeatureEvents;
using IFeatureCallBackListener = RalveZa.Plugin.ProximitySensor.Library.IUASLibrary.IFeatureCallBackListener;

namespace RalveZa.Plugin.ProximitySensor.Library
{
    public class HumanPresenceClient
    {
        #region "Definations"
        public LockSettings LockSettings;
        public WakeSettings WakeSettings;
        public KeepAliveSettings KeepAliveSettings;
        public ApplicationSettings ApplicationSettings;
        public AdaptiveDimmingSettings AdaptiveDimmingSettings;
        /// <summary>
        /// Declared dynamic so it can hold the link manager from either library.
        /// </summary>
        public dynamic ClientCallBack;
        #endregion

        public HumanPresenceClient(dynamic pfeatureCallback)
        {
            dynamic clientListener;
            dynamic featureEvents;

            // The flag is read only here, so changing it later does not switch an existing client
            // to the other library.
            if (PersistentSettings.IsICSSLibrary)
            {
                // An 'as' cast gives null when the callback lacks this interface, and that null is
                // then passed to the link manager and to every settings object.
                clientListener = pfeatureCallback as ICSSLibrary.IFeatureCallBackListener;
                featureEvents = new ICSSLibrary.FeatureEvents();
                ClientCallBack = new ICSSLibrary.ClientBackendLinkManager(clientListener);
            }
            else
            {
                clientListener = pfeatureCallback as IUASLibrary.IFeatureCallBackListener;
                featureEvents = new IUASLibrary.FeatureEvents();
                // The unqualified names resolve through this file's using aliases to the IUAS
                // library types.
                ClientCallBack = new ClientBackendLinkManager(clientListener);
            }

            LockSettings = new LockSettings(featureEvents, clientListener, ClientCallBack);
            WakeSettings = new WakeSettings(featureEvents, clientListener, ClientCallBack);
            KeepAliveSettings = new KeepAliveSettings(featureEvents, clientListener, ClientCallBack);
            ApplicationSettings = new ApplicationSettings(featureEvents, clientListener, ClientCallBack);
            AdaptiveDimmingSettings = new AdaptiveDimmingSettings(featureEvents, clientListener, ClientCallBack);
        }
    }
}

using System;
using System.Threading.Tasks;
using HumanPresenceServiceClient;

namespace RalveZa.Plugin.ProximitySensor.Library.IUASLibrary
{
    /// <summary>
    /// Client backend link manager
    /// </summary>
    public class ClientBackendLinkManager : ClientBackendLink
    {
        /// <summary>
        /// <see cref="ClientBackendLinkManager" /> constructor
        /// </summary>
        /// <param name="applicationCallback">Provides method to callback into the application
        ///                                  (i.e. caller of <see cref="ClientBackendLinkManager" /></param>
        public ClientBackendLinkManager(IFeatureCallback applicationCallback)
            : base(applicationCallback)
        {

        }

        /// <summary>
        /// Get sensor settings by feature type.
        /// </summary>
        /// <param name="featureType">Feature Type.</param>
        /// <returns>Settings of sensor.</returns>
        public virtual Task<FeatureSetting> GetOptionsByFeature(FeatureType featureType, SettingsAccessType settingsAccessType)
        {
            // Passes both arguments unchanged to the HumanPresenceServiceClient base GetOptions
            // and hands back that same task.
            return GetOptions(featureType, settingsAccessType);
        }

        /// <summary>
        /// To Set sensor settings by feature type. 
        /// </summary>
        /// <param name="featureType">Feature Type.</param>
        /// <param name="property">Setting Property</param>
        /// <param name="propertyValue">The value of property</param>
        /// <returns>Settings of setter.</returns>
        public virtual Task SetOptionByFeature(FeatureType featureType, FeatureProperty property, object propertyValue, SettingsAccessType settingsAccessType)
        {
            // The base task is returned without being awaited, so a failure from SetOption reaches
            // the caller only when it awaits the task, not in this method.
            return SetOption(featureType, property, propertyValue, settingsAccessType);
        }

        /// <summary>
        /// To Disable the sensor.
        /// </summary>
        /// <param name="featureType">Feature Type.</param>
        public virtual void DisableFeature(FeatureType featureType)
        {
            // Synchronous and void, so this method reports no outcome for the disable request.
            Disable(featureType);
        }

        /// <summary>
        /// To Enable the sensor.
        /// </summary>
        /// <param name="featureType">Feature Type.</param>
        public virtual void EnableFeature(FeatureType featureType)
        {
            // Forwards the feature type unchanged to the base Enable, mirroring DisableFeature.
            Enable(featureType);
        }
    }
}

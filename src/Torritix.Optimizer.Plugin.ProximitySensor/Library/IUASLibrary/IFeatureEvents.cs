namespace RalveZa.Plugin.ProximitySensor.Library.IUASLibrary
{
    #region Interface
    /// <summary>
    /// This interface defines a function relate to service operation
    /// </summary>
    public interface IFeatureEvents
    {
        /// <summary>
        /// Get the value of one option
        /// </summary>
        /// <param name="clientCallBack"></param>
        /// <param name="featureType"></param>
        /// <returns></returns>
        HumanPresenceServiceClient.FeatureSetting GetOptions(ClientBackendLinkManager clientCallBack, HumanPresenceServiceClient.FeatureType featureType);
    }
    #endregion
}

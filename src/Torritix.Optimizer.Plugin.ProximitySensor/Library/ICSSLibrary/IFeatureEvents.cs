namespace RalveZa.Plugin.ProximitySensor.Library.ICSSLibrary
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
        ContextSensingClient.FeatureSetting GetOptions(ClientBackendLinkManager clientCallBack, ContextSensingClient.FeatureType featureType);
    }
    #endregion
}

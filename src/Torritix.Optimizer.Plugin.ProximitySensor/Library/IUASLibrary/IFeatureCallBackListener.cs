namespace RalveZa.Plugin.ProximitySensor.Library.IUASLibrary
{
    #region Interface
    /// <summary>
    /// Compose interface for IUAS callback and add a reset, success and error function
    /// </summary>
    public interface IFeatureCallBackListener : HumanPresenceServiceClient.IFeatureCallback
    {
        /// <summary>
        /// Property to provide service operation result
        /// </summary>
        bool Success { get; set; }

        /// <summary>
        /// Property to get error type when the result is failure
        /// </summary>
        string ErrorType { get; set; }

        /// <summary>
        /// Property to get error description when the result is failure
        /// </summary>
        string ErrorDescription { get; set; }

        /// <summary>
        /// Method to reset result
        /// </summary>
        void Reset();
    }
    #endregion
}

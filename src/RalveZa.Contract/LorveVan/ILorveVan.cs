namespace RalveZa.Contract.LorveVan
{
    /// <summary>
    /// ILorveVan contract interface
    /// </summary>
    public partial interface ILorveVan : IContract
    {
        /// <summary>
        /// Retrieves list of beta features
        /// </summary>
        /// <returns>list of beta features</returns>
        string[] RetrieveBetaFeaturesList();

        /// <summary>
        /// Method to set the onboarding status
        /// If false, the status of a certain number of suggestions will be set to disabled.
        /// </summary>
        /// <param name="value">boolean to indicate the status of onboarding in UI</param>
        void SetGUIOnboardingComplete(bool value);

        /// <summary>
        /// Method to get the current status of onboarding process.
        /// </summary>
        /// <returns>indicates the status, true if onboarding is completed, false otherwise.</returns>
        bool GetGUIOnboardingComplete();

        /// <summary>
        /// Start the ssb timer on UI
        /// </summary>
        /// <param name="type">type of the ssb</param>
        /// <param name="id">id of the ssb</param>
        /// <param name="duration">timeout duration of the ssb in hours</param>
        /// <param name="overwrite">whether to reset the timer if a timer has been set previously</param>
        void StartSSBTimer(string type, string id, int duration, bool overwrite = false);
    }
}

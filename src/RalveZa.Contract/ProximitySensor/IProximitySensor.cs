namespace RalveZa.Contract.ProximitySensor
{
    /// <summary>
    /// IProximitySensor contract interface
    /// </summary>
    public interface IProximitySensor : IContract
    {
        /// <summary>
        /// Set analytics report export based on on boarding completion
        /// </summary>
        /// <param name="value">status of the on-boarding.</param>
        void SetOnboardingCompletionStatus(bool value);

        /// <summary>
        /// Returns whether the current platform is cvf or non cvf
        /// </summary>
        /// <returns></returns>
        bool IsCVFPlatform();
    }
}

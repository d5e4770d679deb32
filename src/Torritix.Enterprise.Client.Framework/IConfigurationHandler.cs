namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// Interface providing a nearly Singleton API for monitoring configuration changes.
    /// NOTE -- This is not guaranteed to be singleton, but it is expected that most/all
    /// concrete implementations will be Singletons.
    /// </summary>
    public interface IConfigurationHandler
    {
        /// <summary>
        /// The configuration handler is told to monitor configuration details for the
        /// specified contract name.
        /// </summary>
        void OnCreate(string contractName);

        /// <summary>
        /// The configuration handler is told to stop monitoring the specific contract
        /// name's configuration details.
        /// </summary>
        void OnDispose();
    }
}

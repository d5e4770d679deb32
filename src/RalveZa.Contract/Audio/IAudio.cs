namespace RalveZa.Contract.Audio
{
    /// <summary>
    /// IAudio contract interface
    /// </summary>
    public interface IAudio : IContract
    {
        /// <summary>
        /// Return list of features supported on the platform
        /// </summary>
        /// <returns></returns>
        string[] GetAudioSupportedFeaturesList();

        /// <summary>
        /// Check if the audio driver installed is a new driver
        /// with new features or an older driver
        /// </summary>
        /// <returns></returns>
        bool IsAudioDriverCurrent();
    }
}

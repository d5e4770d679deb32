namespace RalveZa.Contract.Privacy
{
    /// <summary>
    /// IPrivacy contract interface
    /// </summary>
    public interface IPrivacy : IContract
    {
        /// <summary>
        /// Check if Microphone and Camera privacy is supported on Platform
        /// </summary>
        /// <returns></returns>
        bool IsCameraOrMicrophonePrivacySupported();

        /// <summary>
        /// Check if Safe Screen is supported on Platform
        /// </summary>
        /// <returns></returns>
        bool IsSafeScreenSupported();
    }
}

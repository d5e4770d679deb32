namespace TorvoRia
{
    /// <summary>
    /// Parameters of the RalveZa controller; the names equal their <see cref="MaxxAudioPro.APIValueType"/> names.
    /// </summary>
    public enum DOAPIValueType
    {
        NotSet = 0,
        GlobalPower,
        GlobalNXPower,
        GlobalVoiceProfile,
        IsNXOSEnabled,
        DoNotShowJackSenseDialog,
        RenderDeviceState,
        CaptureDeviceState,
        IsDOPlatform,
        GlobalNoiseGuard,
        IsAutoMuteSupported,
        DOVersion
    }
}

namespace TorvoRia
{
    /// <summary>
    /// Values of the <see cref="DOAPIValueType.GlobalVoiceProfile"/> parameter: the environment the voice is captured in.
    /// </summary>
    public enum DOEnvironmentProfile
    {
        QuietRoom,
        NoisyOffice,
        MultipleVoices,
        RecordingStudio
    }
}

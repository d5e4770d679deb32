namespace MaxxAudioAPOShellFactory.Communication.Shell
{
    /// <summary>
    /// How the shell reaches the Waves service.
    /// </summary>
    public enum ShellType
    {
        eRPCNative
    }
}

namespace TorvoRia
{
    public enum DOErrorCode
    {
        Success,
        DriverNotInstalled,
        PlatformNotSupported,
        RPCFailure
    }
}

namespace RalveZa.Contract.Update
{
    public interface IUpdate : IContract
    {
        bool StartDownloadAndInstallUpdate();

        bool IsUpdateAvailable();

        void SetDeferredInstallation(bool value);
    }
}

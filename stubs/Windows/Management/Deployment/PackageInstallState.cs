// Stands in for the WinRT Windows.Management.Deployment.PackageInstallState (values as in Windows).
namespace Windows.Management.Deployment
{
    public enum PackageInstallState
    {
        NotInstalled = 0,
        Staged = 1,
        Installed = 2,
        Paused = 6
    }
}

// Stands in for the WinRT Windows.Management.Deployment.PackageUserInformation: a user a package is registered for.
namespace Windows.Management.Deployment
{
    public sealed class PackageUserInformation
    {
        internal PackageUserInformation(string userSecurityId, PackageInstallState installState)
        {
            UserSecurityId = userSecurityId;
            InstallState = installState;
        }

        public string UserSecurityId { get; }

        public PackageInstallState InstallState { get; }
    }
}

// Stands in for the WinRT Windows.Management.Deployment.PackageManager: the app packages of this machine are the folders
// of its package store (WindowsApps beside Windows.dll, or the folder that the environment variable WINRT_PACKAGES names),
// one per package, named by the package full name (Name_Version_Architecture_ResourceId_PublisherId). A package's file
// "Users" lists the users it is registered for, one "<user SID> <PackageInstallState>" a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.ApplicationModel;

namespace Windows.Management.Deployment
{
    public sealed class PackageManager
    {
        private static string Store => Environment.GetEnvironmentVariable("WINRT_PACKAGES")
            ?? Path.Combine(Path.GetDirectoryName(typeof(PackageManager).Assembly.Location), "WindowsApps");

        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            return Packages()
                .Where(package => string.Equals(package.Id.FamilyName, packageFamilyName, StringComparison.OrdinalIgnoreCase))
                .Where(package => FindUsers(package.Id.FullName).Any(user => string.Equals(user.UserSecurityId, userSecurityId, StringComparison.OrdinalIgnoreCase)))
                .ToList();
        }

        public IEnumerable<PackageUserInformation> FindUsers(string packageFullName)
        {
            string users = Path.Combine(Store, packageFullName, "Users");
            if (!File.Exists(users))
            {
                return Enumerable.Empty<PackageUserInformation>();
            }

            return File.ReadAllLines(users)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length == 2)
                .Select(fields => new PackageUserInformation(fields[0], (PackageInstallState)Enum.Parse(typeof(PackageInstallState), fields[1], true)))
                .ToList();
        }

        private static IEnumerable<Package> Packages()
        {
            if (!Directory.Exists(Store))
            {
                return Enumerable.Empty<Package>();
            }

            return Directory.GetDirectories(Store).Select(folder => new Package(folder)).Where(package => package.Id.FamilyName != null);
        }
    }
}

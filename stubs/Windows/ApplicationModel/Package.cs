// Stands in for the WinRT Windows.ApplicationModel.Package: a package of the stand-in package store (see PackageManager),
// read from its folder.
using System.IO;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        internal Package(string folder)
        {
            Id = new PackageId(Path.GetFileName(folder));
            InstalledLocation = new StorageFolder(folder);
            Status = new PackageStatus(folder);
        }

        public PackageId Id { get; }

        public StorageFolder InstalledLocation { get; }

        public PackageStatus Status { get; }
    }
}

// Stands in for the WinRT Windows.ApplicationModel.PackageStatus: a package of the stand-in store is in good condition
// while its manifest (AppxManifest.xml) is in its folder.
using System.IO;

namespace Windows.ApplicationModel
{
    public sealed class PackageStatus
    {
        private readonly string _Folder;

        internal PackageStatus(string folder)
        {
            _Folder = folder;
        }

        public bool VerifyIsOK()
        {
            return File.Exists(Path.Combine(_Folder, "AppxManifest.xml"));
        }
    }
}

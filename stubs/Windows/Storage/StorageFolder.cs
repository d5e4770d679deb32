// Stands in for the WinRT Windows.Storage.StorageFolder: a folder of this machine.
using System;
using System.IO;

namespace Windows.Storage
{
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public DateTimeOffset DateCreated => Directory.GetCreationTime(Path);
    }
}

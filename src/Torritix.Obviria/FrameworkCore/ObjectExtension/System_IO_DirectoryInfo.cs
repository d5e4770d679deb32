using System.IO;

namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    /// <summary>
    ///     Extensions of <see cref="DirectoryInfo" />.
    /// </summary>
    public static class System_IO_DirectoryInfo
    {
        /// <summary>
        ///     Creates the directory unless it exists already, and refuses one that is a reparse point (junction or link).
        /// </summary>
        public static void SafeCreate(this DirectoryInfo directory)
        {
            directory.Refresh();
            if (directory.Exists && directory.Attributes.HasFlag(FileAttributes.ReparsePoint))
            {
                throw new IOException($"{directory.FullName} is a reparse point.");
            }

            directory.Create();
        }
    }
}

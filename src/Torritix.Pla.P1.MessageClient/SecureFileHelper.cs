/*
 * Creates directories and files but refuses to work through reparse points such as symbolic links
 * and junctions. Directory creation checks an existing parent or an existing target, and replaces
 * a target that is itself a reparse point. File creation checks the parent folder, always deletes
 * any existing file and opens a new one, which WriteAllTextSecure then fills.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace Torritix.Pla.P1.MessageClient
{
    public class SecureFileHelper
    {
        public static System.IO.DirectoryInfo CreateSecureDirectory(string path)
        {
            return CreateSecureDirectoryCore(path, null);
        }

        public static System.IO.DirectoryInfo CreateSecureDirectory(string path, System.Security.AccessControl.DirectorySecurity sec)
        {
            return CreateSecureDirectoryCore(path, sec);
        }

        /// <summary>
        /// When the path is missing, only a parent that already exists is checked. A missing parent
        /// is left to CreateDirectory, which creates any intermediate directories without this
        /// check.
        /// </summary>
        private static System.IO.DirectoryInfo CreateSecureDirectoryCore(string path, System.Security.AccessControl.DirectorySecurity sec)
        {
            if (!System.IO.Directory.Exists(path))
            {
                var parent = System.IO.Directory.GetParent(path);
                if (parent.Exists && !IsDirectoryValid(parent))
                {
                    throw new System.InvalidOperationException("The directory cannot be created because its parent directory is a symbolic link or junction point.");
                }
                if (sec == null)
                {
                    return System.IO.Directory.CreateDirectory(path);
                }
                else
                {
                    return System.IO.Directory.CreateDirectory(path, sec);
                }
            }

            var directory = new System.IO.DirectoryInfo(path);
            if (!IsDirectoryValid(directory))
            {
                // A reparse-point directory is deleted non-recursively and recreated as a real
                // directory, with the same optional security.
                directory.Delete();
                if (sec == null)
                {
                    return System.IO.Directory.CreateDirectory(path);
                }
                else
                {
                    return System.IO.Directory.CreateDirectory(path, sec);
                }
            }

            return directory;
        }

        public static System.IO.FileStream CreateSecureFile(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            var folder = System.IO.Path.GetDirectoryName(path);
            if (!System.IO.Directory.Exists(folder))
            {
                throw new System.IO.DirectoryNotFoundException("The parent directory does not exist.");
            }

            if (!IsDirectoryValid(new System.IO.DirectoryInfo(folder)))
            {
                throw new System.InvalidOperationException("The file cannot be created because its parent directory is a symbolic link or junction point.");
            }

            if (System.IO.File.Exists(path))
            {
                var targetFile = new System.IO.FileInfo(path);
                if (!IsFileValid(targetFile))
                {
                    System.IO.File.Delete(path);
                }
            }

            // Deleting before opening with CreateNew means the open throws IOException if a file
            // reappears in between. The returned stream is therefore always for a file this call
            // created.
            System.IO.File.Delete(path);
            return System.IO.File.Open(path, System.IO.FileMode.CreateNew);
        }

        public static void WriteAllTextSecure(string path, string contents)
        {
            using (System.IO.FileStream stream = CreateSecureFile(path))
            {
               // Disposing the writer flushes the contents into the stream before the outer using
               // closes it.
               using(System.IO.StreamWriter writer = new System.IO.StreamWriter(stream))
                {
                    writer.Write(contents);
                }
            }
        }

        /// <summary>
        /// Only the ReparsePoint attribute is checked, and no other attribute affects the result.
        /// </summary>
        static bool IsDirectoryValid(System.IO.DirectoryInfo targetDirectory)
        {
            return !targetDirectory.Attributes.HasFlag(System.IO.FileAttributes.ReparsePoint);
        }

        static bool IsFileValid(System.IO.FileInfo targetFile)
        {
            return !targetFile.Attributes.HasFlag(System.IO.FileAttributes.ReparsePoint);
        }
    }
} 

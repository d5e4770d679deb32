// Stands in for Shell32.Folder: a directory, or a CAB file seen as a folder. CopyHere copies the items of another
// Folder into this directory; the items of a CAB are extracted with gcab. The options (no UI, yes to all) change nothing here.
using System;
using System.Diagnostics;
using System.IO;

namespace Shell32
{
    public class Folder
    {
        private readonly string _Path;

        internal Folder(string path)
        {
            _Path = path;
        }

        public FolderItems Items()
        {
            return new FolderItems(this);
        }

        public void CopyHere(object vItem, object vOptions)
        {
            var source = ((FolderItems)vItem).Parent._Path;
            if (Directory.Exists(source))
            {
                foreach (var file in Directory.GetFiles(source))
                {
                    File.Copy(file, Path.Combine(_Path, Path.GetFileName(file)), true);
                }
                return;
            }

            using (var gcab = Process.Start(new ProcessStartInfo("gcab", $"-x -C \"{_Path}\" \"{source}\"") { UseShellExecute = false, RedirectStandardError = true }))
            {
                var error = gcab.StandardError.ReadToEnd();
                gcab.WaitForExit();
                if (gcab.ExitCode != 0)
                {
                    throw new InvalidOperationException($"gcab failed to expand {source}: {error}");
                }
            }
        }
    }
}

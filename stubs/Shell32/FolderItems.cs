// Stands in for Shell32.FolderItems: the items of a Folder, handed to Folder.CopyHere.
namespace Shell32
{
    public class FolderItems
    {
        internal FolderItems(Folder parent)
        {
            Parent = parent;
        }

        internal Folder Parent { get; }
    }
}

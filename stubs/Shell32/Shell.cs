// Stands in for Shell32.Shell: opens a folder or a CAB file as a Folder.
namespace Shell32
{
    public class Shell
    {
        public Folder NameSpace(object vDir)
        {
            return new Folder((string)vDir);
        }
    }
}

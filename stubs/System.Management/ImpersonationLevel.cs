// Stands in for System.Management.ImpersonationLevel (WMI, Windows only); the stand-in connects locally only.
namespace System.Management
{
    public enum ImpersonationLevel
    {
        Impersonate = 3,
    }
}

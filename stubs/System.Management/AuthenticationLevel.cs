// Stands in for System.Management.AuthenticationLevel (WMI, Windows only); the stand-in connects locally only.
namespace System.Management
{
    public enum AuthenticationLevel
    {
        PacketPrivacy = 6,
    }
}

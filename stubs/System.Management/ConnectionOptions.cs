// Stands in for System.Management.ConnectionOptions (WMI, Windows only): kept as given, the stand-in connects locally only.
namespace System.Management
{
    public class ConnectionOptions
    {
        public AuthenticationLevel Authentication { get; set; }

        public ImpersonationLevel Impersonation { get; set; }
    }
}

// Stands in for System.ServiceProcess.ServiceStartMode (how the Service Control Manager starts a service).
namespace System.ServiceProcess
{
    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Automatic = 2,
        Manual = 3,
        Disabled = 4
    }
}

// Part of the stand-in for the Service Control Manager (see ServiceController.cs): how a service starts (the values of
// the registry's Start value).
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

// Stands in for System.ServiceProcess.ServiceControllerStatus: the states the stand-in's ServiceController reports.
namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4,
    }
}

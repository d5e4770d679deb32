// Part of the stand-in for the Service Control Manager (see ServiceController.cs): WaitForStatus ran out of time.
namespace System.ServiceProcess
{
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message)
            : base(message)
        {
        }
    }
}

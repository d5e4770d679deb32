using System.ServiceProcess;

namespace RalveZa.Service
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase.Run(new Main());
        }
    }
}

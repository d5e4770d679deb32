// Stands in for System.ServiceProcess.ServiceController (the Service Control Manager, Windows only; Mono's throws
// NotImplementedException), for RalveZa.Cli: GetServices lists the services of Scm/Services.xml (the SCM database of this
// machine) whose image is in the install folder; a service is Running while mono-service runs its image (/proc).
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        private readonly string _ImagePath;

        private ServiceController(string serviceName, string imagePath)
        {
            ServiceName = serviceName;
            _ImagePath = imagePath;
        }

        public string ServiceName { get; }

        public ServiceControllerStatus Status => IsHostedByMonoService(Path.GetFileName(_ImagePath)) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;

        public static ServiceController[] GetServices()
        {
            string folder = Path.GetDirectoryName(typeof(ServiceController).Assembly.Location);
            string installFolder = Path.GetDirectoryName(folder);

            return XDocument.Load(Path.Combine(folder, "Services.xml")).Root.Elements("Service")
                .Select(service => new ServiceController((string)service.Attribute("Name"), Path.Combine(installFolder, (string)service.Attribute("ImagePath"))))
                .Where(service => File.Exists(service._ImagePath))
                .ToArray();
        }

        private static bool IsHostedByMonoService(string image)
        {
            foreach (string process in Directory.GetDirectories("/proc").Where(path => Path.GetFileName(path).All(char.IsDigit)))
            {
                string[] arguments;
                try
                {
                    arguments = File.ReadAllText(Path.Combine(process, "cmdline")).Split('\0');
                }
                catch (IOException)
                {
                    continue;
                }

                if (arguments.Any(argument => Path.GetFileName(argument) == "mono-service.exe") &&
                    arguments.Any(argument => !argument.StartsWith("-") && string.Equals(Path.GetFileName(argument), image, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

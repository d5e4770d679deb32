// Stands in for Microsoft.VisualBasic.Devices.ComputerInfo (Microsoft.VisualBasic, which this Mono lacks): the total
// physical memory of this machine, in bytes, from MemTotal of /proc/meminfo, read when asked as Windows does.
using System.IO;
using System.Linq;

namespace Microsoft.VisualBasic.Devices
{
    public class ComputerInfo
    {
        public ulong TotalPhysicalMemory
        {
            get
            {
                string[] memTotal = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                return ulong.Parse(memTotal[1]) * 1024;
            }
        }
    }
}

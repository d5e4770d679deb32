
using System.Management;

namespace RalveZa.Plugin.Battery.BiosInterface
{
}

// Stands in for System.Management.Instrumentation.ManagementBindAttribute (WMI.NET provider extensions, which Mono lacks):
// marks a member of a provider class for the WMI host.
namespace System.Management.Instrumentation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ManagementBindAttribute : Attribute
    {
    }
}

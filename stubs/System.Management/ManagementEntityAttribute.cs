// Stands in for System.Management.Instrumentation.ManagementEntityAttribute (WMI.NET provider extensions, which Mono lacks):
// marks a provider class and names the WMI class it exposes.
namespace System.Management.Instrumentation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ManagementEntityAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

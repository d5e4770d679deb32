// Stands in for System.Management.Instrumentation.WmiConfigurationAttribute (WMI.NET provider extensions, which Mono lacks):
// the WMI namespace a provider assembly registers its classes in.
namespace System.Management.Instrumentation
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class WmiConfigurationAttribute : Attribute
    {
        public WmiConfigurationAttribute(string scope)
        {
            Scope = scope;
        }

        public string Scope { get; }
    }
}

// Stands in for System.Management.Instrumentation.InstanceNotFoundException: a provider's answer that no instance has the key.
namespace System.Management.Instrumentation
{
    public class InstanceNotFoundException : Exception
    {
        public InstanceNotFoundException()
        {
        }

        public InstanceNotFoundException(string message) : base(message)
        {
        }
    }
}

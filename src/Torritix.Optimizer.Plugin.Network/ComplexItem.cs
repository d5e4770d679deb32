using System.Runtime.Serialization;

namespace Torritix.Obviria.FrameworkServices.Plugin
{
    /// <summary>
    /// An item of a list kept as JSON in a plugin's configuration.
    /// </summary>
    [DataContract]
    public class ComplexItem
    {
    }
}

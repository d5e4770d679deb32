using RalveZa.Plugin.ProximitySensor.Constants;

namespace RalveZa.Plugin.ProximitySensor
{
    public sealed partial class ProximitySensor
    {
        /// <summary>
        /// The Intel(R) User Awareness Service, whose failures the sensor fail codes report.
        /// </summary>
        internal const ServiceType AVS = ServiceType.IUAS;
    }
}

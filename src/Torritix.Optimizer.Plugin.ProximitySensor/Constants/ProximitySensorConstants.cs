/*
 * Declares the enums naming the backing service, the platform and the kind of presence sensor;
 * ServiceType descriptions are what GetEnumDescription yields.
 */
using System.ComponentModel;

namespace RalveZa.Plugin.ProximitySensor.Constants
{
    public enum ServiceType
    {
        [Description("Intel(R) User Awareness Service")]
        IUAS,
        [Description("Intel Context Sensing Service")]
        ICSS
    }

    public enum Platform
    {
        WHLU,
        CMLU,
        CMLH,
        TGL,
        Others,
    }

    public enum SensorType
    {
        None,
        ToF,
        CvF,
        ToFandCvF
    }
}

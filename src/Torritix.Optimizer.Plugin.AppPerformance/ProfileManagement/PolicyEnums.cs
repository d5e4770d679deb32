using System.ComponentModel;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{

    /// <summary>
    /// Policy types
    /// </summary>
    public enum PolicyType
    {
        /// <summary>
        /// Unknown policy
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// System and power optimizations
        /// </summary>
        [Description("System and Power Optimizations")]
        SystemAndPower = 1,

        /// <summary>
        /// CPU optimizations
        /// </summary>
        [Description("CPU Optimizations")]
        CPU = 2,

        /// <summary>
        /// Storage and Memory optimizations
        /// </summary>
        [Description("Storage Optimizations")]
        Storage = 3,

        /// <summary>
        /// Graphics and display optimizations
        /// </summary>
        [Description("Graphics Optimizations")]
        Graphics = 4,
        Anywhere = 5,
    }
}

namespace RalveZa.Plugin.Analytics
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The PerformanceCounter class
    /// </summary>
    [ExcludeFromCodeCoverage]
    public struct PerformanceCounter
    {
        /// <summary>
        /// The ProcessName of the performance counter
        /// </summary>
        /// <value>The ProcessName string</value>
        public string ProcessName { get; set; }

        /// <summary>
        /// The Value of the performance counter
        /// </summary>
        /// <value>The double value</value>
        public double Value { get; set; }
    }
}

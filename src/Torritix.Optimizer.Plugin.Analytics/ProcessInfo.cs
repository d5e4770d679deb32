namespace RalveZa.Plugin.Analytics
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The ProcessInfo struct
    /// </summary>
    [ExcludeFromCodeCoverage]
    public struct ProcessInfo
    {
        /// <summary>
        /// the process name string which will be returned to user
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string processName;

        /// <summary>
        /// the double value which will be returned to user
        /// </summary>
        public double value;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ProcessInfo" /> struct.
        /// </summary>
        /// <param name="processName">The process Name.</param>
        /// <param name="value"> The Value .</param>
        public ProcessInfo(string processName, double value)
        {
            // The parameters shadow the fields, so "this." is required; without it each parameter
            // would be assigned to itself and the fields would stay unset.
            this.processName = processName;
            this.value = value;
        }
    }
}

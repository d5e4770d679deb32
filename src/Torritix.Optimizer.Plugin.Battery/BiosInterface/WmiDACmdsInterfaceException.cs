using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// Need to exclude from CodeCoverage since we don't want to raise exceptions on purpose API calls
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WmiDACmdsInterfaceException : Exception
    {
        public WmiDACmdsInterfaceException(string msg)
           : base(msg)
        {
        }

        /// <summary>
        /// InvokeTorritixBiosCmd uses this to wrap WMI and marshalling failures, keeping the
        /// original as InnerException.
        /// </summary>
        public WmiDACmdsInterfaceException(string msg, Exception inner)
           : base(msg, inner)
        {
        }
    }
}

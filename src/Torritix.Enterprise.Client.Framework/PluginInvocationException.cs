/*
 * Exception subclass with the three standard constructors, each forwarding its message and inner
 * exception to the base class; it adds no state of its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework
{
    [ExcludeFromCodeCoverage]
    public class PluginInvocationException : Exception
    {
        public PluginInvocationException()
        {
        }

        public PluginInvocationException(string message)
            : base(message)
        {
        }

        public PluginInvocationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

/*
 * Defines the exception for diagnostics BIOS interface failures, with constructors taking a
 * message alone or a message with the inner exception that caused it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    [ExcludeFromCodeCoverage]
    public class TorritixDiagsBiosInterfaceException : Exception
    {
        public TorritixDiagsBiosInterfaceException(string msg)
            : base(msg)
        { }

        public TorritixDiagsBiosInterfaceException(string msg, Exception inner)
            : base(msg, inner)
        { }
    }
}

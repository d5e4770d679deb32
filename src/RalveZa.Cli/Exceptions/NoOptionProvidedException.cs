/*
 * Sealed exception that carries only a message string; the parameterless constructor passes an
 * empty message to the base class.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Cli.Exceptions
{
    [ExcludeFromCodeCoverage]
    internal sealed class NoOptionProvidedException : Exception
    {
        public NoOptionProvidedException() : base("")
        { }

        public NoOptionProvidedException(string message) : base(message)
        { }
    }
}

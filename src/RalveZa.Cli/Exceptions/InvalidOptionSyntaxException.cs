/*
 * Sealed exception that carries only a message string; the parameterless constructor passes an
 * empty message to the base class.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Cli.Exceptions
{
    [ExcludeFromCodeCoverage]
    internal sealed class InvalidOptionSyntaxException : Exception
    {
        public InvalidOptionSyntaxException() : base("")
        { }

        public InvalidOptionSyntaxException(string message) : base(message)
        { }
    }
}

/*
 * Sealed exception holding a message, which can be given directly or built from a value name and
 * its usage text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Cli.Exceptions
{
    [ExcludeFromCodeCoverage]
    internal sealed class InvalidValueProvidedException : Exception
    {
        public InvalidValueProvidedException() : base("")
        { }

        public InvalidValueProvidedException(string message) : base(message)
        { }

        /// <summary>
        /// Puts the usage text on the next line after the value name, for example "count", a
        /// platform newline, then the usage.
        /// </summary>
        public InvalidValueProvidedException(string valueName, string usage)
            : this(valueName + Environment.NewLine + usage)
        { }
    }
}

using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Cli.Exceptions
{
    /// <summary>
    /// Invalid command provided exception - only command sees exception
    /// </summary>  
    [ExcludeFromCodeCoverage]
    internal sealed class InvalidCommandProvidedException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InvalidCommandProvidedException()
            : base("") { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public InvalidCommandProvidedException(string message)
            : base(message) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="valueName">value name</param>
        /// <param name="usage">usage text</param>
        public InvalidCommandProvidedException(string valueName, string usage)
            : this(valueName + Environment.NewLine + usage) { }
    }
}

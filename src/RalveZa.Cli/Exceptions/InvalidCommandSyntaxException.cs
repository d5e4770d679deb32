using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Cli.Exceptions
{
    /// <summary>
    /// Invalid command syntax exception
    /// </summary>    
    [ExcludeFromCodeCoverage]
    internal sealed class InvalidCommandSyntaxException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InvalidCommandSyntaxException()
            : base("") { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public InvalidCommandSyntaxException(string message)
            : base(message) { }
    }
}

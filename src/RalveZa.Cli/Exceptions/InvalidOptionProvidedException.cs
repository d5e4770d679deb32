using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Cli.Exceptions
{
    /// <summary>
    /// Invalid command option provided exception - only command sees exception
    /// </summary>  
    [ExcludeFromCodeCoverage]
    internal sealed class InvalidOptionProvidedException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InvalidOptionProvidedException()
            : base("") { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public InvalidOptionProvidedException(string message)
            : base(message) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="valueName">value name</param>
        /// <param name="usage">usage text</param>
        public InvalidOptionProvidedException(string valueName, string usage)
            : this(valueName + Environment.NewLine + usage) { }
    }
}

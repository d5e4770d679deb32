using System.Collections.Generic;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is a public class called CommandInfo with getters and setters of "command" and "commandOption".
    /// </summary>
    public class CommandInfo
    {
        public CommandInfo() { }

        public string Command { get; set; }

        /// <summary>
        /// Null when no options were given; keys are lower-case.
        /// </summary>
        public Dictionary<string, string> CommandOption { get; set; }
    }
}

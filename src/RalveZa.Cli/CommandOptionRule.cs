using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is an internal class called CommandOptionRule with getters and setters for CommandOptions and methods to get a help string and to verify the command option against the available commands. 
    /// </summary>
    internal class CommandOptionRule
    {
        /// <summary>
        /// Null means the command accepts no options at all.
        /// </summary>
        public HashSet<CommandOption> CommandOptions { get; }

        public CommandOptionRule(HashSet<CommandOption> commandOptions)
        {
            CommandOptions = commandOptions;
        }

        public string GetHelpString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var option in CommandOptions)
            {
                // The option text is used as a format string, so it must not contain "{" or "}".
                builder.AppendFormat(option.GetHelpString());
                builder.Append(" ");
            }

            return builder.ToString();
        }

        public bool Verify(IReadOnlyDictionary<string, string> commandOptions)
        {
            // An option that doesn't come with a value is also considered valid.

            // Command doesn't require options
            if (commandOptions == null)
            {
                // Having no options is valid only when the rule also has none.
                return CommandOptions == null;
            }

            // Command doesn't accept options
            if (CommandOptions == null)
            {
                return false;
            }

            // Not enough options were provided
            if (commandOptions.Count < CommandOptions.Count(option => option.Required))
            {
                return false;
            }

            foreach (var commandOptionKeyValuePair in commandOptions)
            {
                var match = CommandOptions.FirstOrDefault(option => option.Name.Equals(commandOptionKeyValuePair.Key, System.StringComparison.OrdinalIgnoreCase));
                // A value-taking option needs a non-empty value. Any other option must have a null
                // value, so "-listcategories=" fails.
                if (match == null || (match.ValueRequired && string.IsNullOrEmpty(commandOptionKeyValuePair.Value))
                                || (!match.ValueRequired && commandOptionKeyValuePair.Value != null))
                {
                    return false;
                }
            }

            return true;
        }
    }
}

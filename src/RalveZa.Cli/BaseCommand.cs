using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is an abstract class called BaseCommand which contains the command name and list of it's supported actions.
    /// </summary>
    internal abstract class BaseCommand : ICommandModule
    {
        public readonly string CommandName;
        protected readonly Dictionary<string, ICommandAction> CommandActions;

        protected BaseCommand(string commandName, Dictionary<string, ICommandAction> commandActions)
        {
            CommandName = commandName;
            CommandActions = commandActions;
        }

        /// <summary>
        /// An abstract method to get the appropriate action for the command.
        /// </summary>
        /// <param name="commandOptions">A dictionary of command options, name as string and value as string.</param>
        /// <returns>Returns the requested ICommandAction.</returns>
        public abstract ICommandAction GetCommandAction(Dictionary<string, string> commandOptions);

        public string Help(string optionName = null)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Environment.NewLine).Append("Usage:").Append(Environment.NewLine);
            if (CommandActions == null || CommandActions.Count == 0)
            {
                builder.Append('/').Append(CommandName).Append(Environment.NewLine);
                return builder.ToString();
            }

            if (!string.IsNullOrEmpty(optionName) && CommandActions.TryGetValue(optionName, out var commandAction))
            {
                builder.Append('/').Append(CommandName).Append(' ').Append(commandAction.Help());
                return builder.ToString();
            }

            foreach (var item in CommandActions.Values)
            {
                builder.Append('/').Append(CommandName).Append(' ').Append(item.Help()).Append(Environment.NewLine);
            }

            return builder.ToString();
        }
    }
}

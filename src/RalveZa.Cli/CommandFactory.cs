/*
 * Maps a command name, already stripped of its leading '/', to a new command module, and builds
 * the general usage text listing each supported command.
 */
using System;
using System.Text;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is a sealed class called CommandFactory with methods to get a CommandModule  depending on the given command and to retrieve usage information.
    /// </summary>
    internal sealed class CommandFactory
    {
        public static ICommandModule GetCommandModule(string command)
        {
            // Matching is exact and case-sensitive, and the parser keeps the command's casing, so
            // "/Get" falls to the default branch.
            switch (command)
            {
                case HelpCommand.COMMAND_NAME:
                    return new HelpCommand();
                case "version":
                    return new VersionCommand();
                case GetCommand.COMMAND_NAME:
                    return new GetCommand();
                case ConfigureCommand.COMMAND_NAME:
                    return new ConfigureCommand();
                case "appperformance":
                    return new AppPerformanceCommand();
                case "notificationsettings":
                    return new NotificationSettingCommand();
                case "network":
                    return new NetworkCommand();
                default:
                    // Unknown names raise InvalidCommandProvidedException carrying the usage text,
                    // so the caller can show which commands exist.
                    throw new InvalidCommandProvidedException(command, GetCommandUsage());
            }
        }

        public static string GetCommandUsage()
        {
            StringBuilder builder = new StringBuilder();
            // Lists the same seven commands as the switch above, in the same order; a command
            // added to one belongs in the other too.
            builder.Append(Environment.NewLine).Append($"Usage:{Environment.NewLine}")
                .Append($"/{HelpCommand.COMMAND_NAME}{Environment.NewLine}")
                .Append($"/version{Environment.NewLine}")
                .Append($"/{GetCommand.COMMAND_NAME} [Options]{Environment.NewLine}")
                .Append($"/{ConfigureCommand.COMMAND_NAME} [Options]{Environment.NewLine}")
                .Append($"/appperformance [Options]{Environment.NewLine}")
                .Append($"/notificationsettings [Options]{Environment.NewLine}")
                .Append($"/network [Options]{Environment.NewLine}");
            return builder.ToString();
        }
    }
}

/*
 * Handles the configure command, which either sets a setting's value or locks or unlocks it.
 * GetCommandAction picks the action whose key (value or lock) appears among the parsed options.
 * That action's Verify checks the full option set and stores the name and value in ParameterArray,
 * and the action is returned for DoAction to send to the settings contract. Each action's rule
 * requires both -name and its own option with values, so extra or missing options are rejected.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// This sealed class ConfigureCommand contains the command name and nested classes ConfigureAction and LockAction. 
    /// </summary>
    internal sealed class ConfigureCommand : BaseCommand
    {
        public const string COMMAND_NAME = "configure";
        public const string OPTION_NAME = "name";
        public const string OPTION_VALUE = "value";
        public const string OPTION_LOCK = "lock";

        public ConfigureCommand() : base(COMMAND_NAME, new Dictionary<string, ICommandAction>
        {
            [OPTION_VALUE] = new ConfigureAction(),
            [OPTION_LOCK] = new LockAction()
        })
        { }

        /// <summary>
        /// Options come from Arguments.ParseCommands, which leaves them null when none were given
        /// and otherwise lower-cases the keys.
        /// </summary>
        public override ICommandAction GetCommandAction(Dictionary<string, string> commandOptions)
        {
            if (commandOptions == null)
            {
                throw new NoOptionProvidedException(Help(null));
            }

            foreach (var commandAction in CommandActions)
            {
                // Whichever action key is found first is chosen, and its rule then rejects any
                // option it does not list. For example, "-name=A -value=1 -lock=true" fails Verify
                // and raises InvalidValueProvidedException with that action's help.
                if (commandOptions.Keys.Contains(commandAction.Key, System.StringComparer.OrdinalIgnoreCase))
                {
                    if (!commandAction.Value.Verify(commandOptions))
                    {
                        throw new InvalidValueProvidedException(Help(commandAction.Key));
                    }

                    return commandAction.Value;
                }
            }

            // None of the options named an action, so the first one given is reported as invalid.
            throw new InvalidOptionProvidedException(commandOptions.First().Key, Help(null));
        }

        /// <summary>
        /// A nested class ConfigureAction that inherits from SettingsAction.
        /// </summary>
        private class ConfigureAction : SettingsAction
        {
            public ConfigureAction() : base(new CommandOptionRule(new HashSet<CommandOption>
            {
                new CommandOption(OPTION_NAME, true, true, "setting name"),
                new CommandOption(OPTION_VALUE, true, true, "setting value"),
            })) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                // Relies on Verify having stored the name at index 0 and the value at index 1.
                return HandleResultFromPlugins("ISettings", SetItemValue((string)ParameterArray[0], ParameterArray[1]));
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (!CommandOptionRule.Verify(commandOptions))
                {
                    return false;
                }

                // Exact-key lookups work because the parser lower-cased the keys; the value is
                // passed on as the raw string.
                commandOptions.TryGetValue(ConfigureCommand.OPTION_NAME, out var name);
                commandOptions.TryGetValue(ConfigureCommand.OPTION_VALUE, out var value);
                ParameterArray = new object[] { name, value };
                return true;
            }
        }

        /// <summary>
        /// A nested class LockAction that inherits from SettingsAction.
        /// </summary>
        private class LockAction : SettingsAction
        {
            public LockAction() : base(new CommandOptionRule(new HashSet<CommandOption>
            {
                new CommandOption(OPTION_NAME, true, true, "setting name"),
                new CommandOption(OPTION_LOCK, true, true, "true|false"),
            })) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return HandleResultFromPlugins("ISettings", LockItem((string)ParameterArray[0], (bool)ParameterArray[1]));
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (!CommandOptionRule.Verify(commandOptions))
                {
                    return false;
                }

                commandOptions.TryGetValue(OPTION_NAME, out var name);

                commandOptions.TryGetValue(ConfigureCommand.OPTION_LOCK, out var lockString);
                // bool.TryParse accepts "true" or "false" in any case with surrounding whitespace;
                // anything else, such as "-lock=yes", makes Verify fail.
                if (!bool.TryParse(lockString, out bool lockBool))
                {
                    return false;
                }
                ParameterArray = new object[] { name, lockBool };
                return true;
            }
        }
    }
}

/*
 * Handles the get command, which reads settings: with no options it lists every item, and
 * otherwise one of -listcategories, -category or -name selects what to read. GetCommandAction
 * finds the action whose key appears among the options and has its Verify check the whole option
 * set and store parameters in ParameterArray. It then returns the action, so DoAction can query
 * the settings contract and print the result through HandleResultFromPlugins.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// This sealed class GetCommand contains the command name and nested classes GetAllAction, ListCategoryAction,
    /// GetByNameAction and GetByCategoryAction. 
    /// </summary>
    internal sealed class GetCommand : BaseCommand
    {
        public const string COMMAND_NAME = "get";
        public const string OPTION_LIST_CATEGORIES = "listcategories";
        public const string OPTION_CATEGORY = "category";
        public const string OPTION_NAME = "name";

        public GetCommand() : base(COMMAND_NAME, new Dictionary<string, ICommandAction>
        {
            [OPTION_LIST_CATEGORIES] = new ListCategoryAction(),
            [OPTION_CATEGORY] = new GetByCategoryAction(),
            [OPTION_NAME] = new GetByNameAction()
        })
        { }

        public override ICommandAction GetCommandAction(Dictionary<string, string> commandOptions)
        {
            // No options at all means "get everything". GetAllAction has a null rule, which
            // Verify(null) accepts, so the NoOptionProvidedException path is reached only if that
            // rule changes.
            if (commandOptions == null)
            {
                GetAllAction getAllAction = new GetAllAction();
                if (!getAllAction.Verify(null))
                {
                    throw new NoOptionProvidedException(Help(null));
                }

                return getAllAction;
            }

            foreach (var commandAction in CommandActions)
            {
                // The first action key found among the options wins, and its rule rejects the
                // rest: "-category=A -name=B" fails Verify for whichever of the two is matched.
                if (commandOptions.Keys.Contains(commandAction.Key, System.StringComparer.OrdinalIgnoreCase))
                {
                    if (!commandAction.Value.Verify(commandOptions))
                    {
                        // Unlike the configure command, the offending option key is passed along
                        // with that action's help text.
                        throw new InvalidValueProvidedException(commandAction.Key, Help(commandAction.Key));
                    }

                    return commandAction.Value;
                }
            }

            // Options exist but none names an action, so the first one given is reported.
            throw new InvalidOptionProvidedException(commandOptions.First().Key, Help(null));
        }

        /// <summary>
        /// This is a nested class GetAllAction which inherits from SettingsAction.
        /// </summary>
        private class GetAllAction : SettingsAction
        {
            /// <summary>
            /// A null option set makes the rule accept only a null options dictionary.
            /// </summary>
            public GetAllAction() : base(new CommandOptionRule(null)) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return HandleResultFromPlugins("ISettings", GetAllItems());
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                ParameterArray = new object[0];
                return CommandOptionRule.Verify(commandOptions);
            }
        }

        /// <summary>
        /// This is a nested class ListCategoryAction which inherits from SettingsAction.
        /// </summary>
        private class ListCategoryAction : SettingsAction
        {
            /// <summary>
            /// -listcategories is required and takes no value, so "-listcategories=x" fails because
            /// a value was given for an option that accepts none.
            /// </summary>
            public ListCategoryAction() : base(new CommandOptionRule(new HashSet<CommandOption>
            {
                new CommandOption(OPTION_LIST_CATEGORIES)
            })) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return HandleResultFromPlugins("ISettings", GetCategoryList());
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                ParameterArray = new object[0];
                return CommandOptionRule.Verify(commandOptions);
            }
        }

        /// <summary>
        /// This is a nested class GetByNameAction which inherits from SettingsAction.
        /// </summary>
        private class GetByNameAction : SettingsAction
        {
            /// <summary>
            /// -name must be present with a non-empty value; a bare "-name" reaches the rule with a
            /// null value and fails verification.
            /// </summary>
            public GetByNameAction() : base(new CommandOptionRule(new HashSet<CommandOption>
            {
                new CommandOption(OPTION_NAME, true, true, "setting name")
            })) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                // ParameterArray holds exactly the one name stored by Verify.
                return HandleResultFromPlugins("ISettings", GetItemIgnoreCase((string)ParameterArray.FirstOrDefault()));
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (!CommandOptionRule.Verify(commandOptions))
                {
                    return false;
                }

                // The lookup uses the lower-case constant, which matches because the parser
                // lower-cased every key.
                commandOptions.TryGetValue(OPTION_NAME, out var name);
                ParameterArray = new object[] { name };
                return true;
            }
        }

        /// <summary>
        /// This is a nested class GetByCategoryAction which inherits from SettingsAction.
        /// </summary>
        private class GetByCategoryAction : SettingsAction
        {
            /// <summary>
            /// -category must carry a non-empty value, as in "-category=A".
            /// </summary>
            public GetByCategoryAction() : base(new CommandOptionRule(new HashSet<CommandOption>
            {
                new CommandOption(OPTION_CATEGORY, true, true, "category name")
            })) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return HandleResultFromPlugins("ISettings", GetItemListByCategory((string)ParameterArray.FirstOrDefault()));
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (!CommandOptionRule.Verify(commandOptions))
                {
                    return false;
                }

                commandOptions.TryGetValue(OPTION_CATEGORY, out var category);
                ParameterArray = new object[] { category };
                return true;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is a sealed class HelpCommand with methods to retrieve the help options and a nested class HelpAction to get help when the help command invokes.
    /// </summary>
    internal sealed class HelpCommand : BaseCommand
    {
        public const string COMMAND_NAME = "help";

        /// <summary>
        /// There is no action map; GetCommandAction always builds a HelpAction.
        /// </summary>
        public HelpCommand() : base(COMMAND_NAME, null) { }

        public override ICommandAction GetCommandAction(Dictionary<string, string> commandOptions)
        {
            HelpAction action = new HelpAction();
            // Any option makes Verify fail. In that case commandOptions is non-null and has an
            // entry, so First is safe.
            if (!action.Verify(commandOptions))
            {
                throw new InvalidOptionProvidedException(commandOptions.First().Key, Help(null));
            }

            return action;
        }

        /// <summary>
        /// A nested class HelpAction that inherits from BaseAction.
        /// </summary>
        private sealed class HelpAction : BaseAction
        {
            public HelpAction() : base(new CommandOptionRule(null)) { }

            public override ReturnCodes DoAction()
            {
                DisplayHelp();

                return ReturnCodes.Success;
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                return CommandOptionRule.Verify(commandOptions);
            }

            private static void DisplayHelp()
            {
                // This prints only the command list, not the per-action option help.
                Console.WriteLine(CommandFactory.GetCommandUsage());
            }
        }
    }
}

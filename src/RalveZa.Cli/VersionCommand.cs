using System;
using System.Linq;
using System.Reflection;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// Command hander for "version"
    /// </summary>
    internal sealed class VersionCommand : BaseCommand
    {
        /// <summary>
        /// Program lower-cases the command before lookup, so this name must stay lower case.
        /// </summary>
        public const string COMMAND_NAME = "version";

        public VersionCommand()
            : base(COMMAND_NAME, null) { }

        /// <summary>
        /// When Verify rejects the options, the first option key is reported together with the help
        /// text.
        /// </summary>
        public override ICommandAction GetCommandAction(System.Collections.Generic.Dictionary<string, string> commandOptions)
        {
            // version action
            var versionAction = new VersionAction();

            // if the options are validate
            if (!versionAction.Verify(commandOptions))
            {
                // throw exception
                throw new InvalidOptionProvidedException(commandOptions.First().Key, Help());
            }

            // return version action
            return versionAction;
        }

        /// <summary>
        /// Action command "version"
        /// </summary>
        private class VersionAction : BaseAction
        {
            public VersionAction()
                : base(new CommandOptionRule(null)) {}

            /// <summary>
            /// Main entrance of the action
            /// </summary>
            /// <returns>return always success, for unexpected stuff, it will be caught by the mainframe and return its specific return code</returns>
            public override ReturnCodes DoAction()
            {
                Version();
                // This always returns Success, and any exception is left to the handlers in Main.
                return ReturnCodes.Success;
            }

            /// <summary>
            /// Verify command options
            /// </summary>
            /// <param name="commandOptions">command options</param>
            /// <returns>true or false</returns>
            public override bool Verify(System.Collections.Generic.IReadOnlyDictionary<string, string> commandOptions)
            {
                return CommandOptionRule.Verify(commandOptions);
            }

            /// <summary>
            /// Print version
            /// </summary>
            private static void Version()
            {
                // This prints the assembly version, not the file or informational version.
                Console.WriteLine($"{Assembly.GetExecutingAssembly().GetName().Name} {Assembly.GetExecutingAssembly().GetName().Version}");
            }
        }
    }
}

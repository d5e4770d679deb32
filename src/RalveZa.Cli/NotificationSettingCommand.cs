/*
 * Exposes a single restore option that, once verified, calls EnableAll on the IToast contract with
 * an empty argument array. GetCommandAction matches option keys against the registered actions
 * ignoring case, and returns an action only after its Verify succeeds.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// Command line module for Notification Setting
    /// </summary>   
    internal sealed class NotificationSettingCommand : BaseCommand
    {
        public const string COMMAND_NAME = "notificationsettings";
        public const string OPTION_RESTORE = "restore";

        public NotificationSettingCommand()
        : base(COMMAND_NAME, new Dictionary<string, ICommandAction>
        {
            { OPTION_RESTORE, new RestoreAction() }
        }) { }

        public override ICommandAction GetCommandAction(Dictionary<string, string> commandOptions)
        {
            if (commandOptions == null)
            {
                throw new NoOptionProvidedException(Help());
            }

            // for notification settings
            foreach (KeyValuePair<string, ICommandAction> action in CommandActions)
            {
                // Case is ignored here, so --Restore and --restore both select the restore action;
                // Verify still receives the original dictionary.
                if (commandOptions.Keys.Contains(action.Key, StringComparer.OrdinalIgnoreCase))
                {
                    // if verify option failed
                    if (!action.Value.Verify(commandOptions))
                    {
                        // A false Verify is reported as a value error, with help for the restore
                        // option alone.
                        throw new InvalidValueProvidedException(action.Key, Help(action.Key));
                    }
                    return action.Value;
                }
            }

            // Reached when no option matches restore; the first option given is named in the
            // error, followed by the general help.
            throw new InvalidOptionProvidedException(commandOptions.First().Key, Help());
        }

        #region Command Action

        private class RestoreAction : BaseAction
        {
            /// <summary>
            /// Restores notification settings by enabling all notifications
            /// Constructor
            /// </summary>
            public RestoreAction() : base(new CommandOptionRule(new HashSet<CommandOption> { new CommandOption(OPTION_RESTORE, true, false) })) { }

            /// <summary>
            /// Do Action
            /// </summary>
            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return BaseAction.Invoke("IToast", "EnableAll", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                // The empty argument array is prepared before verification so that DoAction passes
                // no arguments.
                ParameterArray = new object[0];
                // verify command option list
                return CommandOptionRule.Verify(commandOptions);
            }
        }

        #endregion
    }
}

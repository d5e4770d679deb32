/*
 * Maps the options of the network command to one of three actions, and lets the chosen action
 * check and convert its own option values. GetCommandAction picks the first registered action
 * whose option key appears on the command line and calls its Verify. It returns that action only
 * when Verify succeeds, so the action's ParameterArray is filled before DoAction forwards it to
 * the INetwork contract through Invoke. The option rules are static and shared, while new action
 * objects are created for each command instance.
 */
using System;
using System.Linq;
using RalveZa.Cli.Exceptions;
using System.Collections.Generic;
using RalveZa.Contract.Network;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Cli
{
    /// <summary>
    /// Command line module for Network
    /// </summary>   
    internal class NetworkCommand : BaseCommand
    {
        public const string COMMAND_NAME = "network";

        private const string OPTION_SET_TRAFFIC_PRIORITY = "settrafficpriority";
        private const string OPTION_GET_TRAFFIC_PRIORITY = "gettrafficpriority";
        private const string OPTION_PRIORITY = "priority";
        private const string OPTION_GET_WIFIDIAGS = "getnetworkwifidiags";

        private static readonly CommandOption _SetTrafficPriority = new CommandOption(OPTION_SET_TRAFFIC_PRIORITY, true, false);
        private static readonly CommandOption _GetTrafficPriority = new CommandOption(OPTION_GET_TRAFFIC_PRIORITY, true, false);
        /// <summary>
        /// Unlike the other three options, priority is created with true as its third argument and
        /// carries a description; the rule below groups it with settrafficpriority.
        /// </summary>
        private static readonly CommandOption _Priority = new CommandOption(OPTION_PRIORITY, true, true, "traffic types in priority order and separated by commas");
        private static readonly CommandOption _GetWiFiDiags = new CommandOption(OPTION_GET_WIFIDIAGS, true, false);

        private static readonly CommandOptionRule _SetTrafficPriorityRule = new CommandOptionRule(new HashSet<CommandOption>
        {
            _SetTrafficPriority, _Priority
        });

        private static readonly CommandOptionRule _GetTrafficPriorityRule = new CommandOptionRule(new HashSet<CommandOption>
        {
            _GetTrafficPriority
        });

        private static readonly CommandOptionRule _GetWiFiDiagsRule = new CommandOptionRule(new HashSet<CommandOption>
        {
            _GetWiFiDiags
        });
            
        /// <summary>
        /// Constructor
        /// </summary>
        public NetworkCommand()
        : base(COMMAND_NAME, new Dictionary<string, ICommandAction>
        {
            { OPTION_SET_TRAFFIC_PRIORITY, new SetTrafficPriorityAction() },
            { OPTION_GET_TRAFFIC_PRIORITY, new GetTrafficPriorityAction() },
            { OPTION_GET_WIFIDIAGS, new GetWiFiDiagsAction() }
        }) { }

        public override ICommandAction GetCommandAction(Dictionary<string, string> commandOptions)
        {
            if (commandOptions == null)
            {
                throw new NoOptionProvidedException(Help());
            }

            // for network, only allow single command option
            foreach (KeyValuePair<string, ICommandAction> action in CommandActions)
            {
                // Actions are tried in the dictionary's enumeration order and the first whose key
                // is present wins; Verify then receives the whole option set, so any other options
                // given with it are judged by that action's rule.
                if (commandOptions.Keys.Contains(action.Key))
                {
                    if (action.Value.Verify(commandOptions))
                    {
                        return action.Value;
                    }

                    // A Verify that returns false is reported with help for that one option; a
                    // Verify that throws its own InvalidValueProvidedException passes straight
                    // through to the caller.
                    throw new InvalidValueProvidedException(action.Key, Help(action.Key));
                }
            }

            // No known option key was found, so the first option the user gave is named in the
            // error along with the general help.
            throw new InvalidOptionProvidedException(commandOptions.First().Key, Help());
        }

        #region Command Action

        private class SetTrafficPriorityAction : BaseAction
        {
            public SetTrafficPriorityAction()
                : base(_SetTrafficPriorityRule) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("INetwork", "SetNetworkTrafficPriority", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                // Values are converted only after the rule accepts the option set; otherwise false
                // goes back to GetCommandAction, which reports it.
                if (CommandOptionRule.Verify(commandOptions))
                {
                    // convert value to TrafficType list
                    try
                    {
                        // Splits the priority value on commas, parses each piece as a TrafficType
                        // ignoring case, and drops repeats; the resulting list is the single
                        // argument later passed to SetNetworkTrafficPriority.
                        ParameterArray = new object[]
                        {
                            commandOptions[OPTION_PRIORITY].Split(',')
                                .Select(trafficType => (TrafficType)Enum.Parse(typeof(TrafficType), trafficType, ignoreCase: true))
                                .Distinct()
                                .ToList()
                        };
                    }
                    catch
                    {
                        // Any parse failure, such as an unknown name or an empty piece left by a
                        // trailing comma, becomes this one generic value error.
                        throw new InvalidValueProvidedException("Given traffic types are not all supported");
                    }

                    // make sure contains all traffic types
                    var trafficTypeNames = Enum.GetNames(typeof(TrafficType));
                    // Every traffic type must be listed: if the enum had three names A, B and C,
                    // "c,a,b" gives three entries and passes, while "a,a,b" shrinks to two after
                    // Distinct and fails here.
                    if (((List<TrafficType>)ParameterArray[0]).Count != trafficTypeNames.Length)
                    {
                        throw new InvalidValueProvidedException($"Not all traffic types ({string.Join(",", trafficTypeNames)}) are given");
                    }
                    return true;
                }
                return false;
            }
        }

        private class GetTrafficPriorityAction : BaseAction
        {
            public GetTrafficPriorityAction()
                : base(_GetTrafficPriorityRule) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("INetwork", "GetNetworkTrafficPriority", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                // Set before the rule check, so DoAction has an empty, non-null argument array
                // once GetCommandAction returns this action.
                ParameterArray = new object[0];
                return CommandOptionRule.Verify(commandOptions);
            }
        }

        private class GetWiFiDiagsAction : BaseAction
        {
            public GetWiFiDiagsAction()
                : base(_GetWiFiDiagsRule) { }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("INetwork", "GetNetworkWiFiDiags", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                ParameterArray = new object[0];
                return CommandOptionRule.Verify(commandOptions);
            }
        }

        #endregion
    }
}

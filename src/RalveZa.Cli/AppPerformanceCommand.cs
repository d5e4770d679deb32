using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    internal sealed class AppPerformanceCommand : BaseCommand
    {
        public const string COMMAND_NAME = "appperformance";

        private const string OPTION_LIST_PROFILES = "listprofiles";

        private const string OPTION_ENABLE_PROFILE = "enableprofile";

        private const string OPTION_DISABLE_PROFILE = "disableprofile";

        private const string OPTION_IMPORT_PROFILE = "importprofile";

        private const string OPTION_EXPORT_PROFILE = "exportprofile";

        private const string OPTION_LIST_LEARNING_APPS = "listlearningapps";

        private const string OPTION_START_LEARNING = "startlearning";

        private const string OPTION_PAUSE_LEARNING = "pauselearning";

        private const string OPTION_RESUME_LEARNING = "resumelearning";

        private const string OPTION_DELETE_PROFILE = "deleteprofile";

        private const string OPTION_SET_PRIORITY = "setpriority";

        private const string OPTION_RESTORE_TO_DEFAULT = "restoretodefault";

        private const string OPTION_DISABLE_PROFILE_AND_PAUSE_LEARNING = "disableprofileandpauselearning";

        private const string OPTION_PROFILE_NAME = "profilename";

        private const string OPTION_PROFILE_GUID = "profileguid";

        private const string OPTION_PROFILE_PATH = "profilepath";

        private const string OPTION_PROCESS_NAME = "processname";

        private const string OPTION_PRIORITY = "priority";

        public AppPerformanceCommand()
            : base(
                COMMAND_NAME,
                new Dictionary<string, ICommandAction>()
                {
                    { OPTION_LIST_PROFILES, new ListProfilesAction() },
                    { OPTION_ENABLE_PROFILE, new EnableProfileAction() },
                    { OPTION_DISABLE_PROFILE, new DisableProfileAction() },
                    { OPTION_IMPORT_PROFILE, new ImportProfileAction() },
                    { OPTION_EXPORT_PROFILE, new ExportProfileAction() },
                    { OPTION_LIST_LEARNING_APPS, new ListLearningAppsAction() },
                    { OPTION_START_LEARNING, new StartLearningAction() },
                    { OPTION_PAUSE_LEARNING, new PauseLearningAction() },
                    { OPTION_RESUME_LEARNING, new ResumeLearningAction() },
                    { OPTION_DELETE_PROFILE, new DeleteProfileAction() },
                    { OPTION_SET_PRIORITY, new SetPriorityAction() },
                    { OPTION_RESTORE_TO_DEFAULT, new RestoreToDefaultAction() },
                })
        {
        }

        public override ICommandAction GetCommandAction(Dictionary<string, string> commandOptions)
        {
            if (commandOptions == null)
            {
                throw new NoOptionProvidedException(Help());
            }

            // Fetch action and perform corresponding options verification.
            foreach (var option in CommandActions)
            {
                if (commandOptions.Keys.Contains(option.Key))
                {
                    if (option.Value.Verify(commandOptions) == true)
                    {
                        return option.Value;
                    }
                    else
                    {
                        throw new InvalidValueProvidedException(option.Key, Help(option.Key));
                    }
                }
            }

            throw new InvalidOptionProvidedException(commandOptions.First().Key, Help());
        }

        private static string RemoveInvalidPathCharacters(string fileName)
        {
            var invalids = Array.ConvertAll(Path.GetInvalidPathChars(), c => (int)c);
            var validChars = Enumerable.Range(0x20, 0x7f - 0x20)
                .Except(invalids)
                .ToDictionary(x => x, x => x);
            var sb = new StringBuilder();
            foreach (var c in fileName)
            {
                if (validChars.TryGetValue(c, out var code))
                {
                    sb.Append((char)code);
                }
            }

            return sb.ToString();
        }

        private static bool CopyProfile(string source, string target)
        {
            if (string.IsNullOrEmpty(source) == true)
            {
                return false;
            }

            var fullPath = Path.GetFullPath(target);
            if (Path.IsPathRooted(fullPath) == false)
            {
                return false;
            }

            var profileName = Path.GetFileName(fullPath);
            if (string.IsNullOrEmpty(profileName) == true)
            {
                return false;
            }

            var parentPath = Path.GetDirectoryName(fullPath);
            if (string.IsNullOrEmpty(parentPath) == true)
            {
                return false;
            }

            if (profileName.EndsWith(".dpz", StringComparison.InvariantCulture) == false)
            {
                profileName += ".dpz";
            }

            File.Copy(source, Path.Combine(parentPath, RemoveInvalidPathCharacters(profileName)), true);
            return true;
        }

        private static readonly CommandOption _ListProfiles = new CommandOption(OPTION_LIST_PROFILES, true, false, "");

        private static readonly CommandOption _EnableProfile = new CommandOption(OPTION_ENABLE_PROFILE, true, false, "");

        private static readonly CommandOption _DisableProfile = new CommandOption(OPTION_DISABLE_PROFILE, true, false, "");

        private static readonly CommandOption _ImportProfile = new CommandOption(OPTION_IMPORT_PROFILE, true, false, "");

        private static readonly CommandOption _ExportProfile = new CommandOption(OPTION_EXPORT_PROFILE, true, false, "");

        private static readonly CommandOption _ListLearningApps = new CommandOption(OPTION_LIST_LEARNING_APPS, true, false, "");

        private static readonly CommandOption _StartLearning = new CommandOption(OPTION_START_LEARNING, true, false, "");

        private static readonly CommandOption _PauseLearning = new CommandOption(OPTION_PAUSE_LEARNING, true, false, "");

        private static readonly CommandOption _ResumeLearning = new CommandOption(OPTION_RESUME_LEARNING, true, false, "");

        private static readonly CommandOption _DeleteProfile = new CommandOption(OPTION_DELETE_PROFILE, true, false, "");

        private static readonly CommandOption _SetPriority = new CommandOption(OPTION_SET_PRIORITY, true, false, "");

        private static readonly CommandOption _RestoreToDefault = new CommandOption(OPTION_RESTORE_TO_DEFAULT, true, false, "");

        private static readonly CommandOption _DisableProfileAndPauseLearning = new CommandOption(OPTION_DISABLE_PROFILE_AND_PAUSE_LEARNING, false, true, "disable profile & pause learning");

        private static readonly CommandOption _ProfileName = new CommandOption(OPTION_PROFILE_NAME, true, true, "profile name");

        private static readonly CommandOption _ProfileGuid = new CommandOption(OPTION_PROFILE_GUID, true, true, "profile guid");

        private static readonly CommandOption _ProfilePath = new CommandOption(OPTION_PROFILE_PATH, true, true, "profile file path");

        private static readonly CommandOption _ProcessName = new CommandOption(OPTION_PROCESS_NAME, true, true, "process name");

        private static readonly CommandOption _Priority = new CommandOption(OPTION_PRIORITY, true, true, "");

        private static readonly CommandOptionRule _ListProfilesRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _ListProfiles,
            });

        private static readonly CommandOptionRule _EnableProfileByNameRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _EnableProfile,
                _ProfileName,
            });

        private static readonly CommandOptionRule _EnableProfileByGuidRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _EnableProfile,
                _ProfileGuid,
            });

        private static readonly CommandOptionRule _DisableProfileByNameRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _DisableProfile,
                _ProfileName,
            });

        private static readonly CommandOptionRule _DisableProfileByGuidRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _DisableProfile,
                _ProfileGuid,
            });

        private static readonly CommandOptionRule _ImportProfileRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _ImportProfile,
                _ProfilePath,
            });

        private static readonly CommandOptionRule _ExportProfileByNameRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _ExportProfile,
                _ProfileName,
                _ProfilePath,
            });

        private static readonly CommandOptionRule _ExportProfileByGuidRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _ExportProfile,
                _ProfileGuid,
                _ProfilePath,
            });

        private static readonly CommandOptionRule _ListLearningAppsRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _ListLearningApps,
            });

        private static readonly CommandOptionRule _StartLearningRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _StartLearning,
                _ProfileName,
                _ProcessName,
                _Priority,
            });

        private static readonly CommandOptionRule _PauseLearningRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _PauseLearning,
                _ProfileName,
            });

        private static readonly CommandOptionRule _ResumeLearningRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _ResumeLearning,
                _ProfileName,
            });

        private static readonly CommandOptionRule _DeleteProfileByNameRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _DeleteProfile,
                _ProfileName,
            });

        private static readonly CommandOptionRule _DeleteProfileByGuidRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _DeleteProfile,
                _ProfileGuid,
            });

        private static readonly CommandOptionRule _SetPriorityByNameRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _SetPriority,
                _ProfileName,
                _Priority,
            });

        private static readonly CommandOptionRule _SetPriorityByGuidRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _SetPriority,
                _ProfileGuid,
                _Priority,
            });

        private static readonly CommandOptionRule _RestoreToDefaultRule = new CommandOptionRule(
            new HashSet<CommandOption>()
            {
                _RestoreToDefault,
                _DisableProfileAndPauseLearning,
            });

        private class ListProfilesAction : BaseAction
        {
            public ListProfilesAction()
                : base (_ListProfilesRule)
            {
                // do nothing.
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "ListProfiles", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                ParameterArray = new object[] { };
                return CommandOptionRule.Verify(commandOptions);
            }
        }

        private class EnableProfileByNameAction : BaseAction
        {
            public EnableProfileByNameAction()
                : base(_EnableProfileByNameRule)
            {
                // do nothing.
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "EnableProfileByName", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                    };
                    return true;
                }

                return false;
            }
        }

        private class EnableProfileByGuidAction : BaseAction
        {
            public EnableProfileByGuidAction()
                : base(_EnableProfileByGuidRule)
            {
                // do nothing.
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "EnableProfileByGuid", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_GUID],
                    };
                    return true;
                }

                return false;
            }
        }

        private class EnableProfileAction : BaseAction
        {
            public EnableProfileAction()
                : base(null)
            {
                // do nothing.
            }

            private ICommandAction _Action = null;

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return _Action.DoAction();
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (commandOptions == null)
                {
                    return false;
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_NAME) == true)
                {
                    _Action = new EnableProfileByNameAction();
                    return _Action.Verify(commandOptions);
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_GUID) == true)
                {
                    _Action = new EnableProfileByGuidAction();
                    return _Action.Verify(commandOptions);
                }

                return false;
            }

            /// <inheritdoc/>
            public override string Help()
            {
                if (_Action != null)
                {
                    return _Action.Help();
                }

                var sb = new StringBuilder(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_EnableProfileByNameRule.GetHelpString());
                sb.Append(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_EnableProfileByGuidRule.GetHelpString());
                return sb.ToString();
            }
        }

        private class DisableProfileByNameAction : BaseAction
        {
            public DisableProfileByNameAction()
                : base(_DisableProfileByNameRule)
            {

            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "DisableProfileByName", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                    };
                    return true;
                }

                return false;
            }
        }

        private class DisableProfileByGuidAction : BaseAction
        {
            public DisableProfileByGuidAction()
                : base(_DisableProfileByGuidRule)
            {

            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "DisableProfileByGuid", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_GUID],
                    };
                    return true;
                }

                return false;
            }
        }

        private class DisableProfileAction : BaseAction
        {
            public DisableProfileAction()
                : base(null)
            {

            }

            private ICommandAction _Action = null;

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return _Action.DoAction();
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (commandOptions == null)
                {
                    return false;
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_NAME) == true)
                {
                    _Action = new DisableProfileByNameAction();
                    return _Action.Verify(commandOptions);
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_GUID) == true)
                {
                    _Action = new DisableProfileByGuidAction();
                    return _Action.Verify(commandOptions);
                }

                return false;
            }

            public override string Help()
            {
                if (_Action != null)
                {
                    return _Action.Help();
                }

                var sb = new StringBuilder(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_DisableProfileByNameRule.GetHelpString());
                sb.Append(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_DisableProfileByGuidRule.GetHelpString());
                return sb.ToString();
            }
        }

        private class ImportProfileAction : BaseAction
        {
            public ImportProfileAction()
                : base(_ImportProfileRule)
            {

            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "ImportProfile", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_PATH],
                    };
                    return true;
                }

                return false;
            }
        }

        private class ExportProfileByNameAction : BaseAction
        {
            public ExportProfileByNameAction()
                : base(_ExportProfileByNameRule)
            {

            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                var profilePath = InvokeContractMethod("IAppPerformance", "ExportProfileByName", new[]{ParameterArray[0]}) as string;
                var result = CopyProfile(profilePath, ParameterArray[1] as string);
                Console.WriteLine(result);
                return ReturnCodes.Success;
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                        commandOptions[OPTION_PROFILE_PATH],
                    };
                    return true;
                }

                return false;
            }
        }

        private class ExportProfileByGuidAction : BaseAction
        {
            public ExportProfileByGuidAction()
                : base(_ExportProfileByGuidRule)
            {

            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                var profilePath = InvokeContractMethod("IAppPerformance", "ExportProfileByGuid", new[]{ParameterArray[0]}) as string;
                var result = CopyProfile(profilePath, ParameterArray[1] as string);
                Console.WriteLine(result);
                return ReturnCodes.Success;
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_GUID],
                        commandOptions[OPTION_PROFILE_PATH],
                    };
                    return true;
                }

                return false;
            }
        }

        private class ExportProfileAction : BaseAction
        {
            public ExportProfileAction()
                : base(null)
            {

            }

            private ICommandAction _Action = null;

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return _Action.DoAction();
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (commandOptions == null)
                {
                    return false;
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_NAME) == true)
                {
                    _Action = new ExportProfileByNameAction();
                    return _Action.Verify(commandOptions);
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_GUID) == true)
                {
                    _Action = new ExportProfileByGuidAction();
                    return _Action.Verify(commandOptions);
                }

                return false;
            }

            public override string Help()
            {
                if (_Action != null)
                {
                    return _Action.Help();
                }

                var sb = new StringBuilder(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_ExportProfileByNameRule.GetHelpString());
                sb.Append(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_ExportProfileByGuidRule.GetHelpString());
                return sb.ToString();
            }
        }

        private class ListLearningAppsAction : BaseAction
        {
            public ListLearningAppsAction()
                : base(_ListLearningAppsRule)
            {

            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "ListLearningApplication", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                ParameterArray = new object[] { };
                return CommandOptionRule.Verify(commandOptions);
            }
        }

        private class StartLearningAction : BaseAction
        {
            public StartLearningAction()
                : base(_StartLearningRule)
            {

            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "StartLearning", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true &&
                    int.TryParse(commandOptions[OPTION_PRIORITY], out var priority) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                        commandOptions[OPTION_PROCESS_NAME],
                        priority,
                    };
                    return true;
                }

                return false;
            }
        }

        private class PauseLearningAction : BaseAction
        {
            public PauseLearningAction()
                : base(_PauseLearningRule)
            {
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "PauseLearning", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                    };
                    return true;
                }

                return false;
            }
        }

        private class ResumeLearningAction : BaseAction
        {
            public ResumeLearningAction()
                : base(_ResumeLearningRule)
            {
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "ResumeLearning", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                    };
                    return true;
                }

                return false;
            }
        }

        private class DeleteProfileByNameAction : BaseAction
        {
            public DeleteProfileByNameAction()
                : base(_DeleteProfileByNameRule)
            {
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "DeleteProfileAndLearningByName", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                    };
                    return true;
                }

                return false;
            }
        }

        private class DeleteProfileByGuidAction : BaseAction
        {
            public DeleteProfileByGuidAction()
                : base(_DeleteProfileByGuidRule)
            {
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "DeleteProfileAndLearningByGuid", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_GUID],
                    };
                    return true;
                }

                return false;
            }
        }

        private class DeleteProfileAction : BaseAction
        {
            public DeleteProfileAction()
                : base(null)
            {
            }

            private ICommandAction _Action = null;

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return _Action.DoAction();
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (commandOptions == null)
                {
                    return false;
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_NAME) == true)
                {
                    _Action = new DeleteProfileByNameAction();
                    return _Action.Verify(commandOptions);
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_GUID) == true)
                {
                    _Action = new DeleteProfileByGuidAction();
                    return _Action.Verify(commandOptions);
                }

                return false;
            }

            public override string Help()
            {
                if (_Action != null)
                {
                    return _Action.Help();
                }

                var sb = new StringBuilder(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_DeleteProfileByNameRule.GetHelpString());
                sb.Append(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_DeleteProfileByGuidRule.GetHelpString());
                return sb.ToString();
            }
        }

        private class SetPriorityByNameAction : BaseAction
        {
            public SetPriorityByNameAction()
                : base(_SetPriorityByNameRule)
            {
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "SetAppPriorityByName", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true &&
                    int.TryParse(commandOptions[OPTION_PRIORITY], out var priority) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_NAME],
                        priority,
                    };
                    return true;
                }

                return false;
            }
        }

        private class SetPriorityByGuidAction : BaseAction
        {
            public SetPriorityByGuidAction()
                : base(_SetPriorityByGuidRule)
            {
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "SetAppPriorityByGuid", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == true &&
                    int.TryParse(commandOptions[OPTION_PRIORITY], out var priority) == true)
                {
                    ParameterArray = new object[]
                    {
                        commandOptions[OPTION_PROFILE_GUID],
                        priority,
                    };
                    return true;
                }

                return false;
            }
        }

        private class SetPriorityAction : BaseAction
        {
            public SetPriorityAction()
                : base(null)
            {
            }

            private ICommandAction _Action = null;

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return _Action.DoAction();
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (commandOptions == null)
                {
                    return false;
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_NAME) == true)
                {
                    _Action = new SetPriorityByNameAction();
                    return _Action.Verify(commandOptions);
                }

                if (commandOptions.ContainsKey(OPTION_PROFILE_GUID) == true)
                {
                    _Action = new SetPriorityByGuidAction();
                    return _Action.Verify(commandOptions);
                }

                return false;
            }

            public override string Help()
            {
                if (_Action != null)
                {
                    return _Action.Help();
                }

                var sb = new StringBuilder(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_SetPriorityByNameRule.GetHelpString());
                sb.Append(Environment.NewLine);
                sb.Append("\t");
                sb.Append(_SetPriorityByGuidRule.GetHelpString());
                return sb.ToString();
            }
        }

        private class RestoreToDefaultAction : BaseAction
        {
            public RestoreToDefaultAction()
                : base(_RestoreToDefaultRule)
            {
            }

            [ExcludeFromCodeCoverage]
            public override ReturnCodes DoAction()
            {
                return Invoke("IAppPerformance", "RestoreToDefault", ParameterArray);
            }

            public override bool Verify(IReadOnlyDictionary<string, string> commandOptions)
            {
                if (CommandOptionRule.Verify(commandOptions) == false)
                {
                    return false;
                }

                if (commandOptions.ContainsKey(OPTION_DISABLE_PROFILE_AND_PAUSE_LEARNING) == true &&
                    bool.TryParse(commandOptions[OPTION_DISABLE_PROFILE_AND_PAUSE_LEARNING], out var disable) == true)
                {
                    ParameterArray = new object[]
                    {
                        disable
                    };
                    return true;
                }
                else
                {
                    ParameterArray = new object[]
                    {
                        true
                    };
                    return true;
                }
            }
        }
    }
}

/*
 * Manages per-application performance profiles and background app learning as a host plugin. It
 * coordinates a profile store, a metadata store, a profile controller and a dynamic learning
 * agent. OnStart configures persistent settings and initializes the stores and the agent.
 * OnActivate subscribes to settings changes and, when the State setting is on, starts the
 * controller, binds profile and learning events and starts the learning worker. The public API
 * finds profiles by name or GUID and acts through the controller or the agent, sending telemetry
 * for external requests. Most of its methods then recompute the Active/Busy plugin state and post
 * a data-changed toast so clients re-read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Communication;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Settings;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.AppPerformance;
using RalveZa.Contract.Common;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Telemetry;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.AppPerformance.DynamicLearning;
using RalveZa.Plugin.AppPerformance.PerformanceScore;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using RalveZa.Plugin.AppPerformance.SystemSnapshot;
using RalveZa.Plugin.AppPerformance.TelemetryEvent;
using RalveZa.Plugin.AppPerformance.Utility;

namespace RalveZa.Plugin.AppPerformance
{
    /// <summary>
    /// Describes the plugin to the host framework through the attribute's name, version, id and
    /// description.
    /// </summary>
    [PluginInfo(Name = "AppPerformance", Version = "1.0", Id = "F5F1EA4E-06F2-42B1-B92A-4348C1E9E0EA",
                Description = "App Performance Plugin.")]
    public sealed class AppPerformance : Plugin<AppPerformance>, IAppPerformance
    {
        /// <summary>
        /// Runs the learning worker that StartWorker and StopWorker control on enable and disable,
        /// and answers every query about applications being learned.
        /// </summary>
        private readonly IDynamicLearningAgent _DynamicLearningAgent;

        /// <summary>
        /// Keyed by profile GUID; its metadata carries the process name and path and the simulated
        /// before and after benchmark scores that GetLearningData reads.
        /// </summary>
        private readonly IProfileMetadataStore _ProfileMetadataStore;

        /// <summary>
        /// Source of profiles by name or GUID; it also saves, deletes, imports and exports them.
        /// ListProfiles hides its Snapshot-type entries.
        /// </summary>
        private readonly IProfileStore _ProfileStore;

        /// <summary>
        /// Starts and stops profile application as a whole and enables or disables single profiles;
        /// IsEnabled decides AppProfile.Enabled.
        /// </summary>
        private readonly IProfileController _ProfileController;

        /// <summary>
        /// Set only after the controller's Start succeeds and cleared only after its Stop succeeds,
        /// so EnableAppPerformance and DisableAppPerformance return early instead of binding events
        /// or starting the worker twice.
        /// </summary>
        private bool _IsEnabledAppPerformance;

        /// <summary>
        /// Template name of the toast posted by RefreshUiView to announce that profile or learning
        /// data changed.
        /// </summary>
        private const string APP_PERFORMANCE_DATA_CHANGED = "AppPerformanceDataChanged";

        /// <summary>
        /// A profile's benchmark counts as finished only when its after-score has at least this
        /// many runs.
        /// </summary>
        private const int MinBenchmarkRuns = 3;

        /// <summary>
        /// Wires the singleton instances of the store, controller and agent into the internal
        /// constructor, which also accepts substitutes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public AppPerformance(Torritix.Client.Framework.Agent.IAgent agent)
            : this(agent,
                    DynamicLearningAgent.Instance,
                    ProfileMetadataStore.Instance,
                    ProfileStore.Instance,
                    ProfileController.Instance)
        {
        }

        /// <summary>
        /// Only RestoreToDefault calls this; it passes either true or whether no enabled
        /// non-snapshot profile exists, and the Result is returned to the caller.
        /// </summary>
        private readonly Func<bool, Result> _ApplySnapshot = SnapshotManager.ApplySnapshot;

        /// <summary>
        /// Called by EnableAppPerformance only when some listed profile is enabled; the returned
        /// bool is not checked.
        /// </summary>
        private readonly Func<bool> _TakeSnapshot = SnapshotManager.TakeSnapshot;

        /// <summary>
        /// BindEvents and UnbindEvents pass the same method groups to the add and remove delegates,
        /// so each removal matches the earlier subscription.
        /// </summary>
        private readonly Action<LearningStatusChangedHandler> _AddLearningStatusChangedHandler = AppPerformanceEventManager.AddLearningStatusChangedHandler;
        private readonly Action<ProfileCreatedHandler> _AddProfileCreatedHandler = AppPerformanceEventManager.AddProfileCreatedHandler;

        private readonly Action<LearningStatusChangedHandler> _RemoveLearningStatusChangedHandler = AppPerformanceEventManager.RemoveLearningStatusChangedHandler;
        private readonly Action<ProfileCreatedHandler> _RemoveProfileCreatedHandler = AppPerformanceEventManager.RemoveProfileCreatedHandler;

        /// <summary>
        /// Stores the dependencies as given, without null checks; base(agent) sets up the plugin
        /// infrastructure such as settings, CommandRouter and PluginStateInfo.
        /// </summary>
        internal AppPerformance(Torritix.Client.Framework.Agent.IAgent agent, IDynamicLearningAgent dynamicLearningAgent, IProfileMetadataStore profileMetadataStore,
            IProfileStore profileStore, IProfileController profileController)
            : base(agent)
        {
            _DynamicLearningAgent = dynamicLearningAgent;
            _ProfileMetadataStore = profileMetadataStore;
            _ProfileStore = profileStore;
            _ProfileController = profileController;
        }

        /// <summary>
        /// Called only after the controller starts, and undone by UnbindEvents only after it stops,
        /// so the enabled flag keeps the handlers from being added twice.
        /// </summary>
        private void BindEvents()
        {
            _AddLearningStatusChangedHandler(OnLearningStatusChanged);
            _AddProfileCreatedHandler(OnProfileCreated);
        }

        private void UnbindEvents()
        {
            _RemoveLearningStatusChangedHandler(OnLearningStatusChanged);
            _RemoveProfileCreatedHandler(OnProfileCreated);
        }

        /// <summary>
        /// Registers one static settings handler for the Settings type, constructed with the
        /// argument true.
        /// </summary>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new StaticSettingsHandler<Settings>
                (
                    true
                ),
            };
        }

        /// <summary>
        /// Only prepares data at start: the settings file is configured first so PersistentSettings
        /// reads go to its file, then the stores and agent initialize; the worker starts later at
        /// activation.
        /// </summary>
        protected override void OnStart()
        {
            PreparePersistentSettingsFile();

            _ProfileMetadataStore.Initialize();
            _ProfileStore.Initialize();

            _DynamicLearningAgent.Initialize();
        }

        /// <summary>
        /// Does nothing when the feature was never enabled, because DisableAppPerformance returns
        /// at once in that case.
        /// </summary>
        protected override void OnStop()
        {
            DisableAppPerformance();
        }

        /// <summary>
        /// Settings handlers are attached before the State check, so a plugin activated while
        /// disabled still enables itself when State later changes to true.
        /// </summary>
        protected override void OnActivate()
        {
            PluginSettings.ValueChanging += PluginSettings_ValueChanging;
            PluginSettings.ValueChanged += PluginSettings_ValueChanged;

            if (!(bool)Settings.State.Value)
            {
                // If the feature is disabled, then do not activate everything
                return;
            }

            // A failed start marks a soft dependency failure and skips the new-score check below;
            // the settings handlers stay attached, so a later State change can retry.
            if (!EnableAppPerformance())
            {
                _Logger.Error($"OnActivate: Failed to activate Plugin {PluginName}");
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(
                    DependencyFailCode.AppPerformanceInitializationFailure);
                return;
            }

            // Clears the new-score suggestion when none of its saved GUIDs belong to an enabled
            // profile.
            UpdateNewScoreStatus();
        }

        /// <summary>
        /// Detaches the handlers added in OnActivate before disabling, so a State change during
        /// shutdown no longer reaches EnableAppPerformance.
        /// </summary>
        protected override void OnDeactivate()
        {
            PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;

            DisableAppPerformance();
        }

        /// <summary>
        /// Empty handler, attached and detached in pairs with the ValueChanged handler.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void PluginSettings_ValueChanging(object sender, ValueChangingEventArgs e)
        {
        }

        /// <summary>
        /// Reacts only to the State setting; the new value is turned into text and parsed, so
        /// "True" or "false" switch the feature and any unparsable value is ignored. The Enable and
        /// Disable results are not checked, and the UI is refreshed either way.
        /// </summary>
        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Name.LastPart == nameof(Settings.State) &&
                bool.TryParse(e.ValueTo.ToString(), out bool isEnable))
            {
                if (isEnable)
                {
                    EnableAppPerformance();
                }
                else
                {
                    DisableAppPerformance();
                }

                RefreshUiView();
            }
        }

        private void PreparePersistentSettingsFile()
        {
            try
            {
                // Resolves AppPerformance.cfg under the local application-data folder.
                var persistentSettingsPath = LorveVan.ApplicationData.GetLocalPathName("AppPerformance.cfg");

                // Binds the PersistentSettings type to an XML file through a
                // FirstReadLastWriteSelector; the final true is passed as is.
                ConfigManager.Configure
                (
                    typeof(PersistentSettings),
                    new FirstReadLastWriteSelector
                    (
                        new XmlFileStorage(persistentSettingsPath)
                    ),
                    true
                );

                _Logger.Info("AppPerformance Persistent settings file configured.");
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so OnStart still goes on to initialize
                // the stores and the agent.
                _Logger.Error($"PreparePersistentSettingsFile: Exception: ", ex);
            }
        }

        /// <summary>
        /// Trace: when already enabled it returns true at once. Otherwise it snapshots if any
        /// listed profile is enabled and starts the controller; on success it binds events, starts
        /// the worker and sets the flag. Exceptions are logged and isStarted keeps its last value.
        /// The plugin state is recomputed in every outcome.
        /// </summary>
        private bool EnableAppPerformance()
        {
            if (_IsEnabledAppPerformance)
            {
                return true;
            }

            bool isStarted = false;
            try
            {
                // ListProfiles skips Snapshot profiles, and a profile only reports Enabled while
                // the State setting is on, so the snapshot is taken only when a real profile is
                // active.
                if (ListProfiles().FirstOrDefault(p => p.Enabled) != null)
                {
                    _TakeSnapshot();
                }

                isStarted = _ProfileController.Start();

                if (isStarted)
                {
                    BindEvents();

                    // OnExceptionOccurred handles a faulted worker task by marking a hard failure;
                    // OnDynamicLearningAgentInitialized recomputes the Busy state once the agent
                    // is ready.
                    _DynamicLearningAgent.StartWorker(OnExceptionOccurred, OnDynamicLearningAgentInitialized);

                    _IsEnabledAppPerformance = true;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(EnableAppPerformance)}: Some errors happened ", ex);
            }

            _Logger.Info($"{nameof(EnableAppPerformance)}: {isStarted}");

            UpdatePluginState();
            return isStarted;
        }

        /// <summary>
        /// Mirror of EnableAppPerformance: when Stop returns false, events stay bound and the flag
        /// stays set, so a later call tries to stop again.
        /// </summary>
        private bool DisableAppPerformance()
        {
            if (!_IsEnabledAppPerformance)
            {
                return true;
            }

            bool isStopped = false;

            try
            {
                isStopped = _ProfileController.Stop();

                if (isStopped)
                {
                    UnbindEvents();

                    _DynamicLearningAgent.StopWorker();

                    _IsEnabledAppPerformance = false;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(DisableAppPerformance)}: Some errors happened ", ex);
            }

            _Logger.Info($"{nameof(DisableAppPerformance)}: {isStopped}");

            UpdatePluginState();
            return isStopped;
        }
        /// <summary>
        /// A null profile maps to null, which ImportProfile turns into an exception. Enum fields
        /// are cast by numeric value. Enabled needs both the State setting and the controller.
        /// Without metadata, ProcessName falls back to the file name of profile.Process, e.g.
        /// "C:\Apps\tool.exe" gives "tool.exe", and ProcessPath stays null.
        /// </summary>
        private AppProfile ConvertToAppProfile(Profile profile)
        {
            if (profile == null)
            {
                return null;
            }

            return new AppProfile
            {
                Type = (AppProfileType)profile.Type,
                Guid = profile.Guid,
                Name = profile.Name,
                Enabled = Settings.State.Value && _ProfileController.IsEnabled(profile),
                Imported = profile.Imported,
                ExecutionState = (AppProfileExecutionState)profile.ExecutionState,
                NeedsReboot = profile.NeedsReboot,
                Priority = profile.Priority,
                Description = profile.Description,
                Generic = profile.IsGeneric,
                ProcessName = profile.Metadata?.ProcessName ?? Path.GetFileName(profile.Process),
                ProcessPath = profile.Metadata?.ProcessPath
            };
        }

        #region IAppPerformance API
        /// <summary>
        /// Converts each profile the store returns, in its order, leaving out Snapshot-type
        /// profiles.
        /// </summary>
        public List<AppProfile> ListProfiles()
        {
            List<AppProfile> appProfiles = new List<AppProfile>();

            foreach (var p in _ProfileStore.GetAllProfiles())
            {
                if  (
                        (p.Type == ProfileType.Snapshot)
                    )
                {
                    continue;
                }

                appProfiles.Add(ConvertToAppProfile(p));
            }

            return appProfiles;
        }

        /// <summary>
        /// Telemetry is sent only when Enable succeeds, and SendTelemetryProfileState drops it for
        /// internal requests. The finally block recomputes plugin state and refreshes the UI even
        /// when a call throws.
        /// </summary>
        public bool EnableProfileByName(string profileName)
        {
            try
            {
                Profile profile = _ProfileStore.GetProfileByName(profileName);
                bool bStatus = _ProfileController.Enable(profile);
                if (bStatus)
                {
                    SendTelemetryProfileState("Enabled", Path.GetFileName(profile.Process), profile.Guid.ToString());
                }
                return bStatus;
            }
            finally
            {
                UpdatePluginState();
                RefreshUiView();
            }
        }

        /// <summary>
        /// A malformed GUID returns false before the try, so neither plugin state nor the UI is
        /// refreshed on that path.
        /// </summary>
        public bool EnableProfileByGuid(string profileGuid)
        {
            if (!Guid.TryParse(profileGuid, out Guid guid))
            {
                _Logger.Error($"EnableProfileByGuid: Invalid Profile Guid: {profileGuid}");
                return false;
            }
            try
            {
                Profile profile = _ProfileStore.GetProfileByGuid(guid);
                bool bStatus = _ProfileController.Enable(profile);
                if (bStatus)
                {
                    SendTelemetryProfileState("Enabled", Path.GetFileName(profile.Process), profile.Guid.ToString());
                }
                return bStatus;
            }
            finally
            {
                UpdatePluginState();
                RefreshUiView();
            }
        }

        /// <summary>
        /// Besides the refreshes done when enabling, disabling also rechecks the new-score
        /// suggestion, since the disabled profile may have been the last enabled one listed there.
        /// </summary>
        public bool DisableProfileByName(string profileName)
        {
            try
            {
                Profile profile = _ProfileStore.GetProfileByName(profileName);
                bool bStatus = _ProfileController.Disable(profile);
                if (bStatus)
                {
                    SendTelemetryProfileState("Disabled", Path.GetFileName(profile.Process), profile.Guid.ToString());
                }
                return bStatus;
            }
            finally
            {
                UpdatePluginState();
                UpdateNewScoreStatus();
                RefreshUiView();
            }
        }

        /// <summary>
        /// As with enabling by GUID, a malformed GUID returns false before the finally-protected
        /// block.
        /// </summary>
        public bool DisableProfileByGuid(string profileGuid)
        {
            if (!Guid.TryParse(profileGuid, out Guid guid))
            {
                _Logger.Error($"DisableProfileByGuid: Invalid Profile Guid: {profileGuid}");
                return false;
            }
            try
            {
                Profile profile = _ProfileStore.GetProfileByGuid(guid);
                bool bStatus = _ProfileController.Disable(profile);
                if (bStatus)
                {
                    SendTelemetryProfileState("Disabled", Path.GetFileName(profile.Process), profile.Guid.ToString());
                }
                return bStatus;
            }
            finally
            {
                UpdatePluginState();
                UpdateNewScoreStatus();
                RefreshUiView();
            }
        }

        /// <summary>
        /// Requires administrator rights and checks capacity before touching the store; at capacity
        /// it throws instead of returning false. A null result from the store also becomes an
        /// exception, while the finally block still refreshes state and UI.
        /// </summary>
        public AppProfile ImportProfile(string dpzFilePath)
        {
            ClientPermission.Demand(ClientPermissionLevel.Administrator);
            if (IsApplicationCountExceeded())
            {
                throw new Exception($"{nameof(ImportProfile)}: Unable to add more than" +
                                $" {Settings.MaximumLearningApplication.Value} application(s)");
            }
            try
            {
                return ConvertToAppProfile(_ProfileStore.ImportProfile(dpzFilePath)) ??
                        throw new Exception("Failed to import the profile");
            }
            finally
            {
                UpdatePluginState();
                RefreshUiView();
            }
        }

        /// <summary>
        /// A missing profile, or one whose GUID is empty, is logged and gives null instead of an
        /// export.
        /// </summary>
        public string ExportProfileByName(string profileName)
        {
            ClientPermission.Demand(ClientPermissionLevel.Administrator);

            Profile profile = _ProfileStore.GetProfileByName(profileName);
            if (profile == null || profile.Guid == Guid.Empty)
            {
                _Logger.Error($"ExportProfileByName: The profile doesn't exist: {profileName}");
                return null;
            }

            return _ProfileStore.ExportProfile(profile.Guid);
        }

        /// <summary>
        /// The parsed GUID goes straight to the store without checking that a profile exists.
        /// </summary>
        public string ExportProfileByGuid(string profileGuid)
        {
            ClientPermission.Demand(ClientPermissionLevel.Administrator);

            if (!Guid.TryParse(profileGuid, out Guid guid))
            {
                _Logger.Error($"ExportProfileByGuid: Invalid Profile Guid: {profileGuid}");
                return null;
            }
            return _ProfileStore.ExportProfile(guid);
        }

        /// <summary>
        /// Checks run in order: priority range, then capacity, then the agent. For example,
        /// priority 0 returns false before capacity is counted. Telemetry and the UI refresh happen
        /// only when the agent accepts.
        /// </summary>
        public bool StartLearning(string profileName, string processName, int priority)
        {
            if (!IsPriorityValid(priority))
            {
                _Logger.Error($"StartLearning: Priority of application {profileName} is not valid");
                return false;
            }
            if (IsApplicationCountExceeded())
            {
                _Logger.Warn($"{nameof(StartLearning)}: Unable to add more than" +
                                $" {Settings.MaximumLearningApplication.Value} application(s)");
                return false;
            }

            bool bStatus = _DynamicLearningAgent.StartLearning(profileName, processName, priority);
            if (bStatus)
            {
                SendTelemetryLearningState("Started", processName);
                RefreshUiView();
            }
            return bStatus;
        }

        /// <summary>
        /// Exceptions from the agent or the lookup are logged and bStatus is returned, so the
        /// result can be true when pausing worked but the lookup threw. A missing learning entry
        /// gives a null process name, which SendTelemetryLearningState only logs.
        /// </summary>
        public bool PauseLearning(string profileName)
        {
            bool bStatus = false;
            try
            {
                bStatus = _DynamicLearningAgent.PauseLearning(profileName);
                if (bStatus)
                {
                    AppLearningData learningData = FindLearningApplicationByName(profileName);
                    SendTelemetryLearningState("Paused", learningData?.ProcessName);
                }
                return bStatus;
            }
            catch (Exception ex)
            {
                _Logger.Error($"Exception occurs while pausing learning for profile {profileName}", ex);
                return bStatus;
            }
        }

        /// <summary>
        /// Unlike PauseLearning, there is no try block, so exceptions from the agent or the lookup
        /// reach the caller.
        /// </summary>
        public bool ResumeLearning(string profileName)
        {
            bool bStatus = _DynamicLearningAgent.ResumeLearning(profileName);
            if (bStatus)
            {
                AppLearningData learningData = FindLearningApplicationByName(profileName);
                SendTelemetryLearningState("Resumed", learningData?.ProcessName);
            }
            return bStatus;
        }

        /// <summary>
        /// The profile is deleted first, then learning data of the same name; either failure
        /// returns false at once, so a failed profile delete leaves the learning data in place.
        /// Learning deletion is reported only when no profile existed, so a combined delete sends
        /// one profile event. The result is true when at least one item existed and all deletions
        /// succeeded.
        /// </summary>
        public bool DeleteProfileAndLearningByName(string profileName)
        {
            try
            {
                Profile profile = _ProfileStore.GetProfileByName(profileName);
                if (profile != null)
                {
                    if (_ProfileStore.DeleteProfile(profile))
                    {
                        SendTelemetryProfileState("Deleted", Path.GetFileName(profile.Process), profile.Guid.ToString());
                    }
                    else
                    {
                        _Logger.Error($"DeleteProfileAndLearningByName: Failed to delete the profile {profileName}");
                        return false;
                    }
                }

                AppLearningData learningData = FindLearningApplicationByName(profileName);
                if (learningData != null)
                {
                    if (_DynamicLearningAgent.CancelAndDeleteLearning(learningData.Name))
                    {
                        if (profile == null)
                        {
                            SendTelemetryLearningState("Deleted", Path.GetFileName(learningData.ProcessName));
                        }
                    }
                    else
                    {
                        _Logger.Error($"DeleteProfileAndLearningByName: Failed to delete the learning data {profileName}");
                        return false;
                    }
                }

                return (learningData != null || profile != null);
            }
            finally
            {
                UpdatePluginState();
                UpdateNewScoreStatus();
                RefreshUiView();
            }
        }

        /// <summary>
        /// Learning data is looked up by the profile's name and only when the profile exists, so an
        /// entry that only has learning data returns false here. A malformed GUID returns inside
        /// the try, so the refreshes in finally still run.
        /// </summary>
        public bool DeleteProfileAndLearningByGuid(string profileGuid)
        {
            try
            {
                if (!Guid.TryParse(profileGuid, out Guid guid))
                {
                    _Logger.Error($"DeleteProfileAndLearningByGuid: Invalid Profile Guid: {profileGuid}");
                    return false;
                }

                Profile profile = _ProfileStore.GetProfileByGuid(guid);
                if (profile != null)
                {
                    if (_ProfileStore.DeleteProfile(profile))
                    {
                        SendTelemetryProfileState("Deleted", Path.GetFileName(profile.Process), profile.Guid.ToString());
                    }
                    else
                    {
                        _Logger.Error($"DeleteProfileAndLearningByGuid: Failed to delete profile {profileGuid}");
                        return false;
                    }

                    AppLearningData learningData = FindLearningApplicationByName(profile.Name);
                    if (learningData != null && !_DynamicLearningAgent.CancelAndDeleteLearning(learningData.Name))
                    {
                        _Logger.Error($"DeleteProfileAndLearningByGuid: Failed to delete learning data {profileGuid}");
                        return false;
                    }
                }
                return (profile != null);
            }
            finally
            {
                UpdatePluginState();
                UpdateNewScoreStatus();
                RefreshUiView();
            }
        }

        /// <summary>
        /// Starts from the agent's data with zero scores and an empty ProfileGuid, which remain for
        /// entries with no saved profile; ProcessPath is kept only when the agent returned a rooted
        /// path.
        /// </summary>
        public AppLearningData GetLearningData(string name)
        {
            if (!_DynamicLearningAgent.GetLearningData(name, out string processName, out LearningAppStatus learningStatus,
                                                        out double percentLearned, out int priority))
            {
                return null;
            }

            var appLearningData = new AppLearningData
            {
                Name = name,
                ProfileGuid = Guid.Empty, // => Learning data, there is no profile GUID
                ProcessName = Path.GetFileName(processName),
                ProcessPath = Path.IsPathRooted(processName) ? processName : null,
                Priority = priority,
                Status = Settings.State.Value ? learningStatus : LearningAppStatus.Disabled,
                PercentLearned = percentLearned,
                IsBenchmarkFinished = false,
                CpuPercentScore = 0,
                StoragePercentScore = 0,
                OverallPercentScore = 0,
            };
            // A missing profile is normal while learning runs; it is logged as an error only when
            // the agent already reports LearningComplete.
            Profile profile = _ProfileStore.GetProfileByName(name);
            if (profile == null)
            {
                if (learningStatus == LearningAppStatus.LearningComplete)
                {
                    _Logger.Error($"{nameof(GetLearningData)}: Failed to get profile by name: {name}");
                }
                return appLearningData;
            }

            appLearningData.ProfileGuid = profile.Guid;
            // The metadata is used without a null check; only its SimulatedData and score parts
            // are accessed with null-conditional operators.
            ProfileMetadata metadata = _ProfileMetadataStore.GetMetadataByGuid(profile.Guid);

            // Finished needs at least three after-score runs and a CPU or storage score above
            // zero; when SimulatedData or AfterScore is null the lifted comparison is false.
            appLearningData.IsBenchmarkFinished = metadata.SimulatedData?.AfterScore?.Runs >= MinBenchmarkRuns &&
                                                    (metadata.SimulatedData.AfterScore.CpuScore > 0 ||
                                                        metadata.SimulatedData.AfterScore.StorageScore > 0);
            // Missing before or after scores are passed to the calculator as 0.
            appLearningData.CpuPercentScore = ScoreCalculator.Instance
                                                .CalculatePercentScore(
                                                        metadata.SimulatedData?.BeforeScore?.CpuScore ?? 0,
                                                        metadata.SimulatedData?.AfterScore?.CpuScore ?? 0);
            appLearningData.StoragePercentScore = ScoreCalculator.Instance
                                                    .CalculatePercentScore(
                                                        metadata.SimulatedData?.BeforeScore?.StorageScore ?? 0,
                                                        metadata.SimulatedData?.AfterScore?.StorageScore ?? 0);
            // The overall value is the plain sum of the two percentages, e.g. 12 CPU and 5 storage
            // give 17.
            appLearningData.OverallPercentScore = appLearningData.CpuPercentScore +
                                                  appLearningData.StoragePercentScore;

            // A completed, non-generic profile with fewer than three after-score runs, or none,
            // shows ScoreCalculating, e.g. Runs 2; at Runs 3, or for any generic profile, it shows
            // Optimized.
            if (learningStatus == LearningAppStatus.LearningComplete)
            {
                learningStatus = (!profile.IsGeneric && !(metadata.SimulatedData?.AfterScore?.Runs >= MinBenchmarkRuns)) ?
                                    LearningAppStatus.ScoreCalculating : LearningAppStatus.Optimized;
            }

            // With the feature off, every entry reports Disabled whatever the agent says.
            appLearningData.Status = Settings.State.Value ? learningStatus : LearningAppStatus.Disabled;

            return appLearningData;
        }

        /// <summary>
        /// Asks the agent for at most MaximumLearningApplication names. An agent failure or null
        /// array gives an empty list, never null. Empty names are skipped, and each other name
        /// costs one GetLearningData call with its store lookups.
        /// </summary>
        public List<AppLearningData> ListLearningApplication()
        {
            int maxProcessCount = (int)Settings.MaximumLearningApplication.Value;

            var learningData = new List<AppLearningData>();

            if (!_DynamicLearningAgent.ListAllProcessesBeingLearned(maxProcessCount, out string[] names))
            {
                _Logger.Error($"{nameof(ListLearningApplication)}: failed to get learning ");
                return learningData;
            }

            if (names == null)
            {
                _Logger.Error($"{nameof(ListLearningApplication)}: The names is null");
                return learningData;
            }

            foreach (string name in names)
            {
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                AppLearningData data = GetLearningData(name);

                if (data != null)
                {
                    learningData.Add(data);
                }

            }

            return learningData;
        }

        /// <summary>
        /// The profile's priority is saved first, and a failed save returns false before the agent
        /// is called. Imported profiles stop after the save. Without a profile, the given name is
        /// passed to the agent as the learning name.
        /// </summary>
        public bool SetAppPriorityByName(string profileName, int priority)
        {
            _Logger.Info($"{nameof(SetAppPriorityByName)}: Set the priority of the profile {profileName} to {priority}");

            if (!IsPriorityValid(priority))
            {
                return false;
            }

            Profile profile = _ProfileStore.GetProfileByName(profileName);
            if (profile != null)
            {
                profile.Priority = priority;
                if (!_ProfileStore.SaveProfile(profile))
                {
                    _Logger.Error($"{nameof(SetAppPriorityByName)}: Failed to set profile priority");
                    return false;
                }

                if (profile.Imported)
                {
                    _Logger.Info($"{nameof(SetAppPriorityByName)}: Imported Profile. Ignore to set priority for learning data");
                    RefreshUiView();
                    return true;
                }
            }

            bool bStatus = _DynamicLearningAgent.SetAppPriority(profile?.Name ?? profileName, priority);
            if (bStatus)
            {
                RefreshUiView();
            }
            return bStatus;
        }

        /// <summary>
        /// When no profile has this GUID, the GUID string itself is passed to the agent as the
        /// learning name.
        /// </summary>
        public bool SetAppPriorityByGuid(string profileGuid, int priority)
        {
            if (!Guid.TryParse(profileGuid, out Guid guid))
            {
                _Logger.Error($"SetAppPriorityByGuid: Invalid Profile Guid: {profileGuid}");
                return false;
            }

            _Logger.Info($"{nameof(SetAppPriorityByGuid)}: Set the priority of the profile {profileGuid} to {priority}");

            if (!IsPriorityValid(priority))
            {
                return false;
            }

            Profile profile = _ProfileStore.GetProfileByGuid(guid);
            if (profile != null)
            {
                profile.Priority = priority;
                if (!_ProfileStore.SaveProfile(profile))
                {
                    _Logger.Error($"{nameof(SetAppPriorityByGuid)}: Failed to set profile priority");
                    return false;
                }

                if (profile.Imported)
                {
                    _Logger.Info($"{nameof(SetAppPriorityByGuid)}: Import Profile, ignore to set learning priority");
                    RefreshUiView();
                    return true;
                }
            }

            bool bStatus = _DynamicLearningAgent.SetAppPriority(profile?.Name ?? profileGuid, priority);
            if (bStatus)
            {
                RefreshUiView();
            }
            return bStatus;
        }
        #region RestoreToDefault
        /// <summary>
        /// The Where query is deferred, so it reads the store again each time it is enumerated.
        /// With true, each enabled profile is disabled through the public method, with its own
        /// refresh and telemetry, every app in Learning status is paused, and the snapshot is
        /// applied with true. With false, it is applied with true only when no non-snapshot profile
        /// is enabled.
        /// </summary>
        public Contract.Result RestoreToDefault(bool disableProfileAndPauseLearning = true)
        {
            try
            {
                IEnumerable<Profile> enabledProfiles =
                    _ProfileStore.GetAllProfiles().Where(profile => _ProfileController.IsEnabled(profile) &&
                                                                    (profile.Type != ProfileType.Snapshot));
                
                if (disableProfileAndPauseLearning)
                {
                    foreach (Profile profile in enabledProfiles)
                    {
                        DisableProfileByName(profile.Name);
                    }
                    
                    foreach (AppLearningData appLearningData in
                        ListLearningApplication().Where(appLearningData => appLearningData.Status == LearningAppStatus.Learning))
                    {
                        PauseLearning(appLearningData.Name);
                    }

                    return _ApplySnapshot(true);
                }
            
                return _ApplySnapshot(!enabledProfiles.Any());
            }
            finally
            {
                UpdatePluginState();
                RefreshUiView();
            }
        }
        #endregion

        /// <summary>
        /// Lists the command-router calls and argument limits; of those limits, only the 1 to 100
        /// priority range is enforced in this class, by IsPriorityValid.
        /// </summary>
        public string Help()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Usage:");
            sb.AppendLine("CallCommandRouter IAppPerformance Help");
            sb.AppendLine("CallCommandRouter IAppPerformance ListProfiles");
            sb.AppendLine("CallCommandRouter IAppPerformance EnableProfileByName [profileName]");
            sb.AppendLine("CallCommandRouter IAppPerformance EnableProfileByGuid [profileGuid]");
            sb.AppendLine("CallCommandRouter IAppPerformance DisableProfileByName [profileName]");
            sb.AppendLine("CallCommandRouter IAppPerformance DisableProfileByGuid [profileGuid]");
            sb.AppendLine("CallCommandRouter IAppPerformance ImportProfile [dpzFilePath]");
            sb.AppendLine("CallCommandRouter IAppPerformance ExportProfileByName [profileName]");
            sb.AppendLine("CallCommandRouter IAppPerformance ExportProfileByGuid [profileGuid]");
            sb.AppendLine("CallCommandRouter IAppPerformance ListLearningApplication");
            sb.AppendLine("CallCommandRouter IAppPerformance StartLearning [profileName] [processName] [priority]");
            sb.AppendLine("CallCommandRouter IAppPerformance PauseLearning [profileName]");
            sb.AppendLine("CallCommandRouter IAppPerformance ResumeLearning [profileName]");
            sb.AppendLine("CallCommandRouter IAppPerformance SetAppPriorityByName [profileName] [priority]");
            sb.AppendLine("CallCommandRouter IAppPerformance SetAppPriorityByGuid [profileGuid] [priority]");
            sb.AppendLine("CallCommandRouter IAppPerformance DeleteProfileAndLearningByName [profileName]");
            sb.AppendLine("CallCommandRouter IAppPerformance DeleteProfileAndLearningByGuid [profileGuid]");
            sb.AppendLine("CallCommandRouter IAppPerformance RestoreToDefault [disableProfileAndPauseLearning]");
            sb.AppendLine();
            sb.AppendLine("Arguments restrictions:");
            sb.AppendLine("[profileName] => length 1 ~ 128");
            sb.AppendLine("[processName] => length 1 ~ 259, must ends with \".exe\"");
            sb.AppendLine("[priority] => valid value from 1 ~ 100");
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Builds full learning data for each name until one matches, ignoring case, so a lookup
        /// can cost a GetLearningData call for every entry; an agent failure gives null.
        /// </summary>
        private AppLearningData FindLearningApplicationByName(string profileName)
        {
            int maxProcessCount = (int)Settings.MaximumLearningApplication.Value;

            if (!_DynamicLearningAgent.ListAllProcessesBeingLearned(maxProcessCount, out string[] names))
            {
                return null;
            }

            foreach (string name in names)
            {
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                AppLearningData data = GetLearningData(name);
                if (data != null &&
                    string.Equals(profileName, data.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Both bounds are inclusive: 1 and 100 pass, 0 and 101 are logged and rejected.
        /// </summary>
        private bool IsPriorityValid(int priority)
        {
            int minPriority = 1;
            int maxPriority = 100;

            if (priority < minPriority || priority > maxPriority)
            {
                _Logger.Error($"{nameof(IsPriorityValid)}: Priority {priority} is out of range ({minPriority} ~ {maxPriority})");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Handler bound while the feature is enabled. Entering Learning writes a performance-feed
        /// entry; when the previous status was Unknown it also sends the process names of all
        /// learning apps as telemetry. State and UI are refreshed even when logging throws.
        /// </summary>
        private void OnLearningStatusChanged(string appProfileName, LearningAppStatus previousStatus, LearningAppStatus currentStatus)
        {
            try
            {
                if (currentStatus == LearningAppStatus.Learning)
                {
                    _Logger.ActivityNormal(
                                PerformanceFeedStatus.Info,
                                "PerfFeed_Feature_Title_Applications",
                                "APPLICATIONS",
                                "PerfFeed_AppPerformance_LearningInProgress",
                                "Learning in progress for {appname}",
                                new LogPropertyDictionary
                                {
                                        {"appname", appProfileName }
                                });

                    if (previousStatus == LearningAppStatus.Unknown)
                    {
                        // Each learning app's ProcessName is already a bare file name, because
                        // GetLearningData strips the path.
                        var learningApps = ListLearningApplication();
                        CommandRouter?.Get<ITelemetry>()?.Send(new AppListEvent(learningApps.Select(learningApp => learningApp.ProcessName).ToArray()));
                    }
                }

                _Logger.Info($"OnLearningStatusChanged: {appProfileName}: {previousStatus} => {currentStatus}");
            }
            finally
            {
                UpdatePluginState();
                RefreshUiView();
            }
        }

        /// <summary>
        /// Handler for a finished learning run. An empty profile name or a failed metadata save
        /// returns false before the profile is saved. Metadata is saved before the profile, and if
        /// the profile save fails the metadata is deleted again by its GUID. A saved profile is
        /// enabled at once, with the result not checked.
        /// </summary>
        private bool OnProfileCreated(Profile profile, ProfileMetadata profileMetadata)
        {
            if  (
                    string.IsNullOrEmpty(profile?.Name) ||
                    !_ProfileMetadataStore.SaveMetadata(profileMetadata)
                )
            {
                _Logger.Error($"OnProfileCreated: Profile({profile?.Name}) Metadata({profileMetadata?.ProcessName}) : Failed to save the profile metadata");
                return false;
            }

            bool bStatus = _ProfileStore.SaveProfile(profile);

            if (bStatus)
            {
                _ProfileController.Enable(profile);
            }
            else
            {
                _ProfileMetadataStore.DeleteMetadataByGuid(profileMetadata.ProfileGuid);
            }

            _Logger.Info($"{nameof(OnProfileCreated)}: {profile.Name} isSaved: {bStatus}");

            if (bStatus)
            {
                // A null client name and version mark this completion event as internal; the model
                // name depends on whether AI-based storage optimization is supported.
                CommandRouter?.Get<ITelemetry>()?.Send(new LearningStateEvent(
                                                                clientName: null, // null: internal
                                                                clientVersion: null,
                                                                modelName:
                                                                    FeatureSupport.IsAiBasedOptimizationSupported(PolicyType.Storage)
                                                                        ? nameof(Telemetry.Model.CpcpId.Dpo6_Cpu_Memory)
                                                                        : nameof(Telemetry.Model.CpcpId.Dpo6_Cpu),
                                                                action: "Completed",
                                                                appName: Path.GetFileName(profile.Process)));

                if (profile.IsGeneric)
                {
                    TrySendGenericProfilePerformanceFeed(profile);
                }

                // Reports the per-app telemetry folder named after the metadata's Name, with the
                // HT and workload type taken from its simulated data.
                CommandRouter?.Get<ITelemetry>()?.Send(new AppLearningFilesEvent(
                                                                folderPath: Path.Combine(Utility.ApplicationData.PluginTelemetryFolder, profileMetadata.Name),
                                                                appName: profileMetadata.Name,
                                                                processName: profileMetadata.ProcessName,
                                                                ht: profileMetadata.SimulatedData.HT,
                                                                workloadType: profileMetadata.SimulatedData.WorkloadType));
            }

            return bStatus;
        }

        /// <summary>
        /// Acts only while the new-score suggestion is Active: if any saved GUID maps to an enabled
        /// profile, it returns unchanged; otherwise it clears the GUID list and sets the suggestion
        /// Inactive. An empty list clears it at once.
        /// </summary>
        private void UpdateNewScoreStatus()
        {
            var displayableElementStatus = DisplayableElementStatusSetting.Get(CommandRouter,
                DisplayableElementType.Suggestions, "AppPerformanceNewScore");

            if (displayableElementStatus is DisplayableElementStatus.Active)
            {
                string[] newScoreGuids = PersistentSettings.NewScoreGuids;
                foreach (var guidString in newScoreGuids)
                {
                    // Each stored string is parsed with the Guid constructor, so the list is
                    // expected to hold valid GUID text.
                    var profile = _ProfileStore.GetProfileByGuid(new Guid(guidString));

                    if (profile is { IsEnabled: true })
                    {
                        return;
                    }
                }

                PersistentSettings.NewScoreGuids = Array.Empty<string>();

                DisplayableElementStatusSetting.Set(CommandRouter, 
                    DisplayableElementType.Suggestions, "AppPerformanceNewScore",
                    DisplayableElementStatus.Inactive);
            }
        }

        /// <summary>
        /// Static, so it goes through the plugin Instance; without an instance, router or toast
        /// service it does nothing. A new GUID per call makes each posted message distinct.
        /// </summary>
        public static void RefreshUiView()
        {
            var msg = new GenericToastTemplate(Guid.NewGuid(),
                                                APP_PERFORMANCE_DATA_CHANGED,
                                                nameof(IAppPerformance), null, null);

            var toast = Instance?.CommandRouter?.Get<IToast>();
            if (toast != null)
            {
                ToastNotificationModel model = msg.ToToast();
                toast.Add(model);
            }
        }

        /// <summary>
        /// Worker fault callback: a hard dependency failure replaces the current state, and
        /// UpdatePluginState leaves it alone because it only handles Active, Degraded and Busy.
        /// </summary>
        private void OnExceptionOccurred(Task task)
        {
            Exception ex = task?.Exception?.GetBaseException();
            PluginStateInfo = PluginStateInfo.HardDependencyFailure(
                DependencyFailCode.AppPerformanceDynamicLearningError);
            _Logger.Error($"{nameof(OnExceptionOccurred)}", ex);
        }

        private void OnDynamicLearningAgentInitialized()
        {
            UpdatePluginState();
        }

        /// <summary>
        /// Busy means the feature is on and either a listed profile is enabled or an app is in any
        /// learning status other than Disabled and Optimized, such as Learning or ScoreCalculating.
        /// </summary>
        private bool IsBusy()
        {
            if (!(bool)Settings.State.Value)
            {
                return false; // Disabled => not busy
            }

            if (ListProfiles().FirstOrDefault(p => p.Enabled) != null)
            {
                return true;
            }

            return ListLearningApplication().FirstOrDefault(a => a.Status != LearningAppStatus.Disabled &&
                                                                 a.Status != LearningAppStatus.Optimized) != null;
        }

        /// <summary>
        /// Only moves Active or Degraded to Busy and Busy back to Active; a Degraded plugin that
        /// becomes busy and then idle ends as Active. Failure states set elsewhere are left
        /// unchanged.
        /// </summary>
        private void UpdatePluginState()
        {
            switch (PluginStateInfo.State)
            {
                case PluginState.Active:
                case PluginState.Degraded:
                    if (IsBusy())
                    {
                        PluginStateInfo = PluginStateInfo.Busy;
                    }
                    break;

                case PluginState.Busy:
                    if (!IsBusy())
                    {
                        PluginStateInfo = PluginStateInfo.Active;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sends only for external requests, whose client name and version go into the event;
        /// internal calls, or empty action, app name or GUID, are logged as a warning and dropped.
        /// </summary>
        private void SendTelemetryProfileState(string action, string appName, string profileGuid)
        {
            bool isExternal = RequestContext.IsExternal(out ExternalRequestContext requestContext);

            if (!isExternal ||
                string.IsNullOrEmpty(action) ||
                string.IsNullOrEmpty(appName) ||
                string.IsNullOrEmpty(profileGuid))
            {
                _Logger.Warn($"{nameof(SendTelemetryProfileState)}: Failed to send telemetry event for profile state " +
                                $"with following data: action({action}), appName({appName}), profileGuid({profileGuid}), and isExternal({isExternal}).");
                return;
            }

            CommandRouter?.Get<ITelemetry>()?.Send(
                new ProfileStateEvent(clientName: requestContext.ClientInfo.Name,
                                        clientVersion: requestContext.ClientInfo.Version,
                                        action: action,
                                        appName: appName,
                                        profileGuid: profileGuid));
        }

        /// <summary>
        /// Same external-only rule as profile telemetry; the model name is chosen as in
        /// OnProfileCreated's completion event.
        /// </summary>
        private void SendTelemetryLearningState(string action, string appName)
        {
            bool isExternal = RequestContext.IsExternal(out ExternalRequestContext requestContext);

            if (!isExternal ||
                string.IsNullOrEmpty(action) ||
                string.IsNullOrEmpty(appName))
            {
                _Logger.Warn($"{nameof(SendTelemetryLearningState)}: Failed to send telemetry event for learning state " +
                                $"with following data: action({action}), appName({appName}), and isExternal({isExternal}).");
                return;
            }

            CommandRouter?.Get<ITelemetry>()?.Send(
                new LearningStateEvent(clientName: requestContext.ClientInfo.Name,
                                        clientVersion: requestContext.ClientInfo.Version,
                                        modelName:
                                            FeatureSupport.IsAiBasedOptimizationSupported(PolicyType.Storage)
                                                ? nameof(Telemetry.Model.CpcpId.Dpo6_Cpu_Memory)
                                                : nameof(Telemetry.Model.CpcpId.Dpo6_Cpu),
                                        action: action,
                                        appName: appName));
        }

        /// <summary>
        /// Performance feed for learning state 
        /// Title: Applications
        /// Summary: Optimized {appname}
        /// Severity: Normal
        /// Category: Activity
        /// </summary>
        private void TrySendGenericProfilePerformanceFeed(Profile profile)
        {
            // The only caller already checks IsGeneric, so this test never blocks a call from it;
            // the feed uses the metadata's Name, not the process name.
            if (profile.IsGeneric)
            {
                _Logger.ActivityNormal(
                           PerformanceFeedStatus.OK,
                           "PerfFeed_Feature_Title_Applications",
                           "APPLICATIONS",
                           "PerfFeed_AppPerformance_Optimized",
                           "Optimized {appname}",
                           new LogPropertyDictionary
                           {
                                        {"appname", profile.Metadata.Name }
                           });
            }    
        }
        
        /// <summary>
        /// Calculates the total number of learnings and imported applications
        /// and compares with the maxium allowed.
        /// </summary>
        private bool IsApplicationCountExceeded()
        {
            // Counts imported profiles plus apps known to the agent and compares the total with
            // the maximum. For example, with a maximum of 5, 2 imported and 3 learning give 5,
            // which counts as exceeded and blocks the next addition.
            int importedApplications = 0;

            var profileList = ListProfiles();

            if (profileList != null)
            {
                var importedProfiles = profileList.Where(impProfile => impProfile.Imported).ToList();
                importedApplications = importedProfiles?.Count ?? 0;
            }

            int totalLearnings = ListLearningApplication()?.Count ?? 0;

            return totalLearnings + importedApplications >= Settings.MaximumLearningApplication.Value;
        }

        /// <summary>
        /// One static logger shared by all instances and by the static RefreshUiView.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppPerformance));
    }
}

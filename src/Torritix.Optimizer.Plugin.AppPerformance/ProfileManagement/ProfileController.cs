using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torritix.Obviria.Logger;
using RalveZa.Plugin.AppPerformance.KnobSettings;
using RalveZa.Plugin.AppPerformance.PerformanceScore;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// Keeps the enabled profiles, applies a profile's knob actions through KnobProxy and runs the process monitor,
    /// the score agent and the process priority keeper while AppPerformance is on. The enabled profiles are kept by GUID
    /// in ActiveProfiles.xml of the plugin's data folder.
    /// </summary>
    internal sealed class ProfileController : IProfileController
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProfileController));

        private readonly List<Profile> _ActiveProfiles = new List<Profile>();

        private readonly object _Lock = new object();

        private readonly string _ActiveProfilesFile = Path.Combine(Utility.ApplicationData.PluginDataFolder, "ActiveProfiles.xml");

        private bool _IsStarted;

        public static IProfileController Instance { get; } = new ProfileController();

        private ProfileController()
        {
        }

        public bool ApplyProfile(Profile profile)
        {
            if (profile == null)
            {
                return false;
            }

            lock (_Lock)
            {
                profile.ExecutionState = ProfileExecutionState.Executing;
                profile.NeedsReboot = false;

                int applied = 0, failed = 0, conflicted = 0;
                foreach (KnobActionSet knob in profile.Policies.Where(p => p.KnobAction?.Set != null).SelectMany(p => p.KnobAction.Set))
                {
                    if (HasConflict(profile, knob))
                    {
                        _Logger.Warn($"{nameof(ApplyProfile)}: Knob {knob.Name} of profile {profile.Name} conflicts with a profile of higher priority");
                        conflicted++;
                        continue;
                    }

                    switch (KnobProxy.SetKnob(knob.Name, knob.Value))
                    {
                        case KnobStatus.Success:
                            applied++;
                            break;

                        case KnobStatus.Reboot:
                            applied++;
                            profile.NeedsReboot = true;
                            break;

                        default:
                            failed++;
                            break;
                    }
                }

                profile.ExecutionState = conflicted > 0 ? ProfileExecutionState.ExecutionConflicted
                                       : failed == 0 ? ProfileExecutionState.ExecutionCompleted
                                       : applied > 0 ? ProfileExecutionState.ExecutionPartialCompleted
                                       : ProfileExecutionState.ExecutionError;

                _Logger.Info($"{nameof(ApplyProfile)}: {profile.Name}: {applied} applied, {failed} failed, {conflicted} in conflict => {profile.ExecutionState}");
                return profile.ExecutionState == ProfileExecutionState.ExecutionCompleted ||
                       profile.ExecutionState == ProfileExecutionState.ExecutionPartialCompleted;
            }
        }

        public bool Enable(Profile profile)
        {
            if (profile == null)
            {
                return false;
            }

            lock (_Lock)
            {
                if (!_ActiveProfiles.Any(p => p.Guid == profile.Guid))
                {
                    _ActiveProfiles.Add(profile);
                }

                profile.IsEnabled = true;
                profile.ExecutionState = ProfileExecutionState.NotExecuting;
                SaveActiveProfiles();
            }

            return true;
        }

        public bool Disable(Profile profile)
        {
            if (profile == null)
            {
                return false;
            }

            lock (_Lock)
            {
                _ActiveProfiles.RemoveAll(p => p.Guid == profile.Guid);
                profile.IsEnabled = false;
                profile.ExecutionState = ProfileExecutionState.NotExecuting;
                SaveActiveProfiles();
            }

            RefreshMonitor(profile);
            return true;
        }

        public bool IsEnabled(Profile profile)
        {
            lock (_Lock)
            {
                return profile != null && _ActiveProfiles.Any(p => p.Guid == profile.Guid);
            }
        }

        public List<Profile> GetActiveProfiles()
        {
            lock (_Lock)
            {
                return new List<Profile>(_ActiveProfiles);
            }
        }

        public bool Start()
        {
            LoadActiveProfiles();
            ProfileStore.Instance.ProfileDeletedEventHandler -= OnProfileDeleted;
            ProfileStore.Instance.ProfileDeletedEventHandler += OnProfileDeleted;
            _IsStarted = MonitorController.StartMonitoring() && ScoreAgent.Start() && ProcessPriority.Start();
            _Logger.Info($"{nameof(Start)}: {_IsStarted}");
            return _IsStarted;
        }

        public bool Stop()
        {
            _IsStarted = false;
            bool isStopped = ProcessPriority.Stop() & ScoreAgent.Stop() & MonitorController.StopMonitoring();
            _Logger.Info($"{nameof(Stop)}: {isStopped}");
            return isStopped;
        }

        private void OnProfileDeleted(string profileName, string processName)
        {
            lock (_Lock)
            {
                _ActiveProfiles.RemoveAll(p => string.Equals(p.Name, profileName, StringComparison.OrdinalIgnoreCase));
                SaveActiveProfiles();
            }
        }

        private void LoadActiveProfiles()
        {
            lock (_Lock)
            {
                try
                {
                    if (!File.Exists(_ActiveProfilesFile))
                    {
                        return;
                    }

                    using (var stream = File.OpenRead(_ActiveProfilesFile))
                    {
                        foreach (Guid guid in (List<Guid>)new XmlSerializer(typeof(List<Guid>)).Deserialize(stream))
                        {
                            Profile profile = ProfileStore.Instance.GetProfileByGuid(guid);
                            if (profile != null && !_ActiveProfiles.Any(p => p.Guid == guid))
                            {
                                profile.IsEnabled = true;
                                _ActiveProfiles.Add(profile);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _Logger.Error($"{nameof(LoadActiveProfiles)}: Failed to read {_ActiveProfilesFile}", e);
                }
            }
        }

        private void SaveActiveProfiles()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_ActiveProfilesFile));
                using (var stream = File.Create(_ActiveProfilesFile))
                {
                    new XmlSerializer(typeof(List<Guid>)).Serialize(stream, _ActiveProfiles.Select(p => p.Guid).ToList());
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(SaveActiveProfiles)}: Failed to write {_ActiveProfilesFile}", e);
            }
        }

        /// <summary>
        /// A knob conflicts when an enabled, applied profile of the same or a higher priority (lower number) set it to another value.
        /// </summary>
        private bool HasConflict(Profile profile, KnobActionSet knob)
        {
            if (profile.Type == ProfileType.Snapshot)
            {
                return false;
            }

            return _ActiveProfiles
                .Where(p => p.Guid != profile.Guid && p.Priority <= profile.Priority &&
                            (p.ExecutionState == ProfileExecutionState.ExecutionCompleted ||
                             p.ExecutionState == ProfileExecutionState.ExecutionPartialCompleted))
                .SelectMany(p => p.Policies.Where(x => x.KnobAction?.Set != null).SelectMany(x => x.KnobAction.Set))
                .Any(k => string.Equals(k.Name, knob.Name) && KnobProxy.HasConflict(knob.Name, k.Value, knob.Value));
        }

        /// <summary>
        /// Lets the process monitor apply the next profile for the disabled profile's process, or revert the knobs.
        /// </summary>
        private void RefreshMonitor(Profile profile)
        {
            if (_IsStarted && profile.Type != ProfileType.Snapshot && !string.IsNullOrEmpty(profile.Process))
            {
                MonitorController.ResetProcessCounterByProcessName(Path.GetFileName(profile.Process));
            }
        }
    }
}

/*
 * Starts a processing step for each running instance of a watched application and keeps a per-name
 * count of those instances, then applies or reverts performance profiles as the count changes.
 * StartMonitoring subscribes to process start/stop and power events and launches a background pass
 * over the processes already running. Each start raises a name's count, and each stop lowers it.
 * When a count reaches zero, UpdateProfileStatusByMonitorProcesses picks the profile to keep
 * active from the remaining counts, or restores the last knobs. All counter access is serialized
 * on the _ProcessCounters dictionary, and _LockMonitoringObj guards the monitoring flag.
 */
using Torritix.Obviria.Logger;
using LorveVan.ManagementEvent;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.AppPerformance.KnobSettings;
using RalveZa.Plugin.AppPerformance.PerformanceScore;
using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    internal sealed class MonitorController
    {
        private static readonly ILog _Logger = LogManager
            .GetLogger(typeof(MonitorController));

        /// <summary>
        /// The watcher subscribe and unsubscribe methods are held in delegate fields, so every
        /// later call reaches the watchers through these fields rather than naming them directly.
        /// </summary>
        private static readonly Action<EventArrivedEventHandler> _AddProcessStartEventCallback =
            ProcessWatcher.AddStartEventCallback;

        private static readonly Action<EventArrivedEventHandler> _RemoveProcessStartEventCallback =
            ProcessWatcher.RemoveStartEventCallback;

        private static readonly Action<EventArrivedEventHandler> _AddProcessStopEventCallback =
            ProcessWatcher.AddStopEventCallback;

        private static readonly Action<EventArrivedEventHandler> _RemoveProcessStopEventCallback =
            ProcessWatcher.RemoveStopEventCallback;

        private static readonly Action<EventArrivedEventHandler> _AddPowerEventArrivedCallback =
            SystemPowerWatcher.AddEventArrivedCallback;

        private static readonly Action<EventArrivedEventHandler> _RemovePowerEventArrivedCallback =
            SystemPowerWatcher.RemoveEventArrivedCallback;

        private static readonly IProfileStore _ProfileStore = ProfileStore.Instance;

        private static readonly IProfileController _ProfileController = ProfileController.Instance;

        private static readonly IScoreCalculator _ScoreCalculator = ScoreCalculator.Instance;

        private static readonly IProfileMetadataStore _ProfileMetadataStore = ProfileMetadataStore.Instance;

        private static readonly Func<List<string>> _GetRunningProcessNames = SystemInfo.GetRunningProcessNames;

        /// <summary>
        /// Running-instance count per process name, compared case-insensitively so "App.exe" and
        /// "app.exe" share one entry; a name with no running instances is removed rather than kept
        /// at zero.
        /// </summary>
        private static readonly Dictionary<string, int> _ProcessCounters = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        private static readonly Action _RevertToLastKnobs = KnobProxy.RevertToLastKnobs;

        /// <summary>
        /// Read and written only under _LockMonitoringObj; the background apply pass checks it to
        /// stop early once monitoring ends.
        /// </summary>
        private static bool _IsMonitoring = false;

        private static readonly Object _LockMonitoringObj = new Object();

        /// <summary>
        /// Ascending by Priority, with ties left as equal: for priorities 5 and 2 it returns 1, so
        /// 2 sorts first and 5 last.
        /// </summary>
        private static int ProfileComparer(Profile p1, Profile p2)
        {
            if (p1.Priority != p2.Priority)
            {
                return p1.Priority >= p2.Priority ? 1 : -1;
            }

            return 0;
        }

        private static void TryToApplyProfileByProcessName(string processName)
        {
            try
            {
                if (string.IsNullOrEmpty(processName))
                {
                    return;
                }

                // Looking up the profiles and bumping the count happen under one lock, so a
                // concurrent stop event can't decrement between them.
                lock (_ProcessCounters)
                {
                    var profiles = _ProfileStore.GetProfilesByProcessName(processName);
                    // A name with no profiles returns before counting, so its instances are never
                    // tracked here.
                    if (profiles == null)
                    {
                        return;
                    }

                    if (!_ProcessCounters.ContainsKey(processName))
                    {
                        _ProcessCounters.Add(processName, 0);
                    }
                    // Each start event adds one, so two instances of the same executable leave the
                    // count at 2.
                    _ProcessCounters[processName]++;

                    var array = profiles.ToArray();
                    // Profiles are applied lowest priority first, so the highest-priority profile
                    // is applied last.
                    Array.Sort(array, ProfileComparer);

                    foreach (var p in array)
                    {
                        // The only profiles skipped are dynamic, non-imported, non-generic
                        // profiles that have metadata whose score is not yet calculated.
                        if (p.Type != ProfileType.Dynamic || p.Imported || p.IsGeneric || p.Metadata == null || p.Metadata.ScoreCalculated)
                        {
                            _ProfileController.ApplyProfile(p);

                            // A profile without metadata gets a fresh record carrying its name,
                            // GUID and bare executable file name, so the process path can still be
                            // stored.
                            var metadata = p.Metadata;
                            if (metadata == null)
                            {
                                metadata = new ProfileMetadata()
                                {
                                    Name = p.Name,
                                    ProfileGuid = p.Guid,
                                    ProcessName = Path.GetFileName(p.Process),
                                };
                            }

                            //update process path
                            if (string.IsNullOrEmpty(metadata.ProcessPath))
                            {
                                // The path is looked up and saved only when the record has none,
                                // so later starts skip the process query and the file write.
                                metadata.ProcessPath = GetFullPathByProcessName(processName);
                                _ProfileMetadataStore.SaveMetadata(metadata);
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                _Logger.Error("TryToApplyProfileByProcessName: Failed to try to apply profile", e);
            }
        }

        private static string GetFullPathByProcessName(string processName)
        {
            try
            {
                // Process.GetProcessesByName expects the name without an extension, so "app.exe"
                // is queried as "app"; only the first match's main module path is used.
                var processes = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName));
                return processes.Length == 0 ? null : processes[0].MainModule?.FileName;
            }
            catch(Exception e)
            {
                // Reading another process's MainModule can throw, for example when access is
                // refused; failures are logged and give null, leaving the record's path empty.
                _Logger.Error($"GetFullPathByProcessName: Failed to get the full path of {processName}", e);
                return null;
            }
        }

        private static void ProcessStarted(object sender, EventArrivedEventArgs e)
        {
            // A null event yields a null name, which the apply method ignores.
            TryToApplyProfileByProcessName((string) e?.NewEvent["ProcessName"]);
        }

        private static void ProcessStopped(object sender, EventArrivedEventArgs e)
        {
            TryToRevertProfileByProcessName((string) e?.NewEvent["ProcessName"]);
        }

        private static void TryToApplyProfilesByProcesses(List<string> processNames)
        {
            _Logger.Info("TryToApplyProfilesByProcesses: Start to apply profiles");
            foreach (var processName in processNames)
            {
                // The flag is re-read before each name, so a StopMonitoring call during this
                // background pass ends it at the next process.
                lock (_LockMonitoringObj)
                {
                    if (!_IsMonitoring)
                    {
                        break;
                    }
                }
                TryToApplyProfileByProcessName(processName);
            }
        }

        public static bool StartMonitoring()
        {
            lock(_LockMonitoringObj)
            {
                try
                {
                    _ProfileStore.ProfileDeletedEventHandler += OnProfileDeleted;

                    // The running-process snapshot is taken before the callbacks are added, and it
                    // is processed on a background task after the flag is set, so a slow pass does
                    // not hold this lock.
                    var processNames = _GetRunningProcessNames();

                    _AddProcessStartEventCallback(ProcessStarted);
                    _AddProcessStopEventCallback(ProcessStopped);
                    _AddPowerEventArrivedCallback(PowerManagementEventArrived);

                    // The flag must be true before the task starts, or the pass would break out at
                    // its first name.
                    _IsMonitoring = true;

                    Task.Run(() =>
                    {
                        TryToApplyProfilesByProcesses(processNames);
                    });
                }
                catch(Exception e)
                {
                    _Logger.Error("StartMonitoring: Failed to start monitoring", e);
                    return false;
                }
            }
            return true;
        }

        public static bool StopMonitoring()
        {
            lock(_LockMonitoringObj)
            {
                try
                {
                    _ProfileStore.ProfileDeletedEventHandler -= OnProfileDeleted;

                    _RemoveProcessStartEventCallback(ProcessStarted);
                    _RemoveProcessStopEventCallback(ProcessStopped);
                    _RemovePowerEventArrivedCallback(PowerManagementEventArrived);

                    // Counters are cleared so a later StartMonitoring rebuilds them from scratch.
                    lock (_ProcessCounters)
                    {
                        _ProcessCounters.Clear();
                    }
                }
                catch(Exception e)
                {
                    _Logger.Error("StopMonitoring: Failed to stop monitoring", e);
                    return false;
                }
                // The flag is cleared only when unsubscribing succeeded; on an exception it stays
                // set and false is returned.
                _IsMonitoring = false;
            }
            return true;
        }

        private static void TryToApplyEPP()
        {
            try
            {
                var settings = AppPerformance.Instance.CommandRouter?.Get<ISettings>();
                if (settings == null)
                {
                    return;
                }

                var key = new SettingsName("IPowerManager.Settings.EPP");
                var epp = (EffectivePowerMode)settings.GetValue(key);
                // BetterPerformance is written only when on AC power with at least one active
                // profile and the current mode is neither BestBatteryLife nor BetterPerformance,
                // so those two user choices are kept.
                if (SystemPowerWatcher.IsSystemPluggedIn() && _ProfileController.GetActiveProfiles().Count > 0 
                    && epp != EffectivePowerMode.BestBatteryLife && epp != EffectivePowerMode.BetterPerformance)
                {
                    _Logger.Info("TryToApplyEPP: Restore EPP setting to BetterPerformance for active profiles");
                    settings.SetValue(key, EffectivePowerMode.BetterPerformance);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("TryToApplyEPP: Failed to set EPP", e);
            }
        }

        private static void PowerManagementEventArrived(object sender, EventArrivedEventArgs e)
        {
            TryToApplyEPP();
        }

        private static void TryToRevertProfileByProcessName(string processName)
        {
            try
            {
                if (string.IsNullOrEmpty(processName))
                {
                    return;
                }

                lock (_ProcessCounters)
                {
                    var profiles = _ProfileStore.GetProfilesByProcessName(processName);
                    // A name with profiles but no counter still continues, giving counter 0 and
                    // forcing a status update.
                    if (profiles == null && !_ProcessCounters.ContainsKey(processName))
                    {
                        return;
                    }
                    
                    // With two instances running the count goes 2→1 on the first stop and does
                    // nothing more; the second stop reaches 0.
                    var counter = _ProcessCounters.ContainsKey(processName) && _ProcessCounters[processName] > 0
                        ? --_ProcessCounters[processName]
                        : 0;
                    if (counter == 0)
                    {
                        _Logger.Debug($"TryToRevertProfileByProcessName process: {processName}");
                        // The update runs while the zero entry is still present; its "> 0" check
                        // excludes this name just as removal would.
                        UpdateProfileStatusByMonitorProcesses();
                        _ProcessCounters.Remove(processName);
                    }
                }
            }
            catch(Exception e)
            {
                _Logger.Error("TryToRevertProfileByProcessName: Failed to try to revert profile", e);
            }
        }

        public static void UpdateProfileStatusByMonitorProcesses()
        {
            _Logger.Debug("UpdateProfileStatusByMonitorProcesses: Update the profiles' status");
            try
            {
                // While a score calculation is running, profile state is left untouched.
                if (_ScoreCalculator.IsScoreCalculating())
                {
                    return;
                }

                lock (_ProcessCounters)
                {
                    // Stays true only if no enabled profile has a running process, and that case
                    // triggers the knob revert.
                    var appliedAnyProfile = true;
                    // Snapshot profiles are never considered, and the lowest Priority value wins
                    // because the loop breaks at the first enabled profile whose process count is
                    // above zero.
                    foreach (var p in _ProfileStore.GetAllProfiles().Where(x => x.Type != ProfileType.Snapshot).OrderBy(x => x.Priority))
                    {
                        if (_ProfileController.IsEnabled(p) && _ProcessCounters.ContainsKey(p.Process) && _ProcessCounters[p.Process] > 0)
                        {
                            appliedAnyProfile = false;
                            // An already executing winner is left alone; only a conflicted or
                            // not-executing one is reapplied.
                            if (p.ExecutionState == ProfileExecutionState.ExecutionConflicted || p.ExecutionState == ProfileExecutionState.NotExecuting)
                            {
                                _ProfileController.ApplyProfile(p);
                            }
                            break;
                        }
                    }

                    if (appliedAnyProfile)
                    {
                        _RevertToLastKnobs();
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Error("UpdateProfileStatusByMonitorProcesses: Failed to update the profiles' status", e);
            }
        }

        public static void ResetProcessCounterByProcessName(string processName)
        {
            lock (_ProcessCounters)
            {
                if (!string.IsNullOrEmpty(processName))
                {
                    _ProcessCounters.Remove(processName);

                    // The counter is rebuilt from the live process list instead of from events: a
                    // list holding "App.exe" and "app.exe" gives a count of 2, and a count of 0
                    // leaves the name out.
                    var processNames = _GetRunningProcessNames();
                    var count = processNames.FindAll( 
                        delegate(string x) { return (String.Equals(x, processName, StringComparison.OrdinalIgnoreCase)); }).Count();
                    if (count > 0)
                    {
                        _ProcessCounters.Add(processName, count);
                    }

                    UpdateProfileStatusByMonitorProcesses();
                }
            }
        }
        
        public static void OnProfileDeleted(string profileName, string processName)
        {
            // Monitor locks are reentrant, so the nested lock taken by
            // ResetProcessCounterByProcessName and by the status update on this thread does not
            // deadlock.
            lock (_ProcessCounters)
            {
                if (!string.IsNullOrEmpty(processName))
                {
                    ResetProcessCounterByProcessName(processName);
                }
            }
        }
    }
}

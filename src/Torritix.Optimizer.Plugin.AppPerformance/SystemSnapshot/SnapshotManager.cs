/*
 * Saves the current graphics and storage knob values as a Snapshot profile with a fixed Guid in
 * the profile store, and later applies that profile to restore them. TakeSnapshot creates a
 * snapshot only when none is stored, so the first snapshot survives until ApplySnapshot deletes
 * it. Creation reads each listed knob through KnobProxy into the static _SnapshotPolicySettings
 * list, then builds one policy per list entry. All state is static, so the knob values in that
 * list are shared by every call and carry over from one snapshot to the next.
 */
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.AppPerformance.KnobSettings;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Obviria.Logger;

namespace RalveZa.Plugin.AppPerformance.SystemSnapshot
{
    /// <summary>
    /// Class SnapshotManager
    /// </summary>
    internal sealed class SnapshotManager
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SnapshotManager));
        private static readonly IProfileStore _ProfileStore = ProfileStore.Instance;
        private static readonly IProfileController _ProfileController = ProfileController.Instance;
        /// <summary>
        /// Reads a knob by name. A null result means the knob gave no value, and nothing is stored
        /// for it.
        /// </summary>
        private static readonly Func<string, object> _GetKnob = KnobProxy.GetKnob;

        /// <summary>
        /// Fixed Guids, so every existence check, lookup, delete and save addresses the same
        /// snapshot profile and the same policy ids.
        /// </summary>
        private static readonly Guid _SystemSnapShotProfileGuid = new Guid("{A3FE1A38-8F90-4968-90D0-1F29FC62DDB8}");
        private static readonly Guid _GraphicsTemplatePolicyGuid = new Guid("{0A2529C8-30FD-4E03-92AC-CE26DE654E5C}");
        private static readonly Guid _StorageTemplatePolicyGuid = new Guid("{3243289D-84A2-42FD-99E2-BE3DD8443873}");

        /// <summary>
        /// Lists which knobs each snapshot policy holds. KnobValue starts null and is filled in by
        /// FetchSystemSettings. The names are const fields, which are compile-time constants and
        /// can be used here although they are declared below.
        /// </summary>
        private static readonly List<SnapshotPolicySetting> _SnapshotPolicySettings = new List<SnapshotPolicySetting>()
        {
            new SnapshotPolicySetting() {
                TemplateGuid = _GraphicsTemplatePolicyGuid,
                Type = PolicyType.Graphics,
                Knobs = new Dictionary<string, SnapshotKnobItem> {
                    { KNOB_NAME_NVIDIA_VSYNC, new SnapshotKnobItem() { KnobName = KNOB_NAME_NVIDIA_VSYNC, KnobValue = null }},
                    { KNOB_NAME_NVIDIA_PERF_MODE, new SnapshotKnobItem() { KnobName = KNOB_NAME_NVIDIA_PERF_MODE, KnobValue = null }},
                    { KNOB_NAME_ATI_VSYNC, new SnapshotKnobItem() { KnobName = KNOB_NAME_ATI_VSYNC, KnobValue = null }},
               }
            },
            new SnapshotPolicySetting() {
                TemplateGuid = _StorageTemplatePolicyGuid,
                Type = PolicyType.Storage,
                Knobs = new Dictionary<string, SnapshotKnobItem> {
                    { KNOB_NAME_SUPERFETCH, new SnapshotKnobItem() { KnobName = KNOB_NAME_SUPERFETCH, KnobValue = null }},
                    { KNOB_NAME_CACHEVMEM, new SnapshotKnobItem() { KnobName = KNOB_NAME_CACHEVMEM, KnobValue = null }},
                    { KNOB_NAME_MEMORY_COMPRESSION, new SnapshotKnobItem() { KnobName = KNOB_NAME_MEMORY_COMPRESSION, KnobValue = null }},
                    { KNOB_NAME_PAGE_COMBINING, new SnapshotKnobItem() { KnobName = KNOB_NAME_PAGE_COMBINING, KnobValue = null }},
               }
            }
        };

        private const string KNOB_NAME_NVIDIA_VSYNC = "Graphics.NvidiaVSync";
        private const string KNOB_NAME_NVIDIA_PERF_MODE = "Graphics.NvidiaPerfMode";
        private const string KNOB_NAME_ATI_VSYNC = "Graphics.AtiVSync";
        private const string KNOB_NAME_SUPERFETCH = "Storage.SuperFetch";
        private const string KNOB_NAME_CACHEVMEM = "Storage.CacheVMEM";
        private const string KNOB_NAME_MEMORY_COMPRESSION = "Storage.MemoryCompression";
        private const string KNOB_NAME_PAGE_COMBINING = "Storage.PageCombining";

        /// <summary>
        /// Existence is judged only by whether the store returns a profile for the fixed Guid; the
        /// profile's contents are not checked.
        /// </summary>
        private static bool SnapshotExisted()
        {
            if (_ProfileStore.GetProfileByGuid(_SystemSnapShotProfileGuid) == null)
            {
                _Logger.Info(string.Format("{0}: Cannot find System Snapshot Profile {1} in Profile Store", nameof(SnapshotExisted), _SystemSnapShotProfileGuid));
                return false;
            }

            return true;
        }

        private static void FetchSystemSettings()
        {
            foreach (var policySettting in _SnapshotPolicySettings)
            {
                // Loops over a copy of the key list while values on the dictionary's items are
                // being written.
                var names = policySettting.Knobs.Keys.ToList();
                foreach (var name in names)
                {
                    var knobValue = _GetKnob(name);
                    // A null read keeps whatever KnobValue the item already had. That is null on
                    // first use, or the value left by an earlier snapshot.
                    if (knobValue != null)
                    {
                        _Logger.Debug(string.Format("{0}: {1} is {2}", nameof(FetchSystemSettings), name, knobValue));
                        // update snapshot
                        policySettting.Knobs[name].KnobValue = knobValue.ToString();
                    }
                }
            }
        }

        private static bool CreateSnapshotPolicies()
        {
            // fetch current system settings
            FetchSystemSettings();

            // delete existed snapshot
            var oldSnapShot = _ProfileStore.GetProfileByGuid(_SystemSnapShotProfileGuid);
            if (oldSnapShot != null)
            {
                // A failed delete is only logged. The new profile is still built and saved under
                // the same Guid.
                if (_ProfileStore.DeleteProfile(oldSnapShot))
                    _Logger.Info("Delete old system snapshot");
                else
                    _Logger.Warn("Failed to delete old system snapshot");
            }

            // create new snapshot profile
            var snapshot = new Profile
            {
                Type = ProfileType.Snapshot,
                Priority = 1,
                Names = new List<LocalizationItem>() { new LocalizationItem(null, "Snapshot Profile") },
                Descriptions = new List<LocalizationItem>() { new LocalizationItem(null, "The snapshot profile is used for restore system settings.") },
                Guid = _SystemSnapShotProfileGuid,
                Policies = new List<Policy>(),
                PolicyGuids = new List<Guid>()
            };

            // create policies under snapshot profile
            foreach (var policySettitng in _SnapshotPolicySettings)
            {
                // Policy Guids are the template Guids, so every snapshot reuses the same policy
                // ids.
                snapshot.PolicyGuids.Add(policySettitng.TemplateGuid);
                var policy = new Policy
                {
                    OwningProfile = snapshot,
                    OwningProfileType = ProfileType.Snapshot,
                    Type = policySettitng.Type,
                    Name = policySettitng.Type.ToString(),
                    Guid = policySettitng.TemplateGuid,
                    KnobAction = new KnobAction()
                    {
                        Set = new List<KnobActionSet>()
                    }
                };

                foreach (var pair in policySettitng.Knobs)
                {
                    // use NULL to filter unsupported knob
                    if (!string.IsNullOrEmpty(pair.Value.KnobValue)) {
                        // Knobs with a null or empty value are left out, so the policy lists only
                        // knobs that returned a value.
                        policy.KnobAction.Set.Add(new KnobActionSet
                                {
                                    Name = pair.Value.KnobName,
                                    Value = pair.Value.KnobValue
                                });
                    }
                }
                
                // A policy with no knobs is still added to the profile; the empty case is only
                // logged.
                if(policy.KnobAction.Set.Count == 0)
                {
                    _Logger.Info("CreateSnapshotPolicies:There is no knob values in snapshot policy.");
                }
                snapshot.Policies.Add(policy);
            }

            // When no snapshot existed, TakeSnapshot's result is the outcome of this save.
            if (_ProfileStore.SaveProfile(snapshot))
            {
                _Logger.Info("Succeeded to create system snapshot profile");
                return true;
            }
            else
            {
                _Logger.Warn("Failed to create system snapshot profile");
                return false;
            }
        }

        /// <summary>
        /// Take snapshot of current system settings
        /// Save system settings to snapshot profile
        /// </summary>
        public static bool TakeSnapshot()
        {
            // Short-circuits: if a snapshot is already stored, it returns true without reading any
            // knobs, so the stored values are not refreshed.
            return SnapshotExisted() || CreateSnapshotPolicies();
        }

        /// <summary>
        /// Apply snapshot, restore system settings from snapshot profile
        /// </summary>
        public static Result ApplySnapshot(bool deleteSnapshot = true)
        {
            // With no stored snapshot there is nothing to restore, so success with the Applied
            // state is returned.
            if (!SnapshotExisted())
                return new RalveZa.Contract.Settings.SuccessChangeResult(RalveZa.Contract.Settings.ValueSetState.Applied);

            var snapshot = _ProfileStore.GetProfileByGuid(_SystemSnapShotProfileGuid);
            // If applying fails, the snapshot is kept whatever deleteSnapshot says, so a later
            // call can try again.
            if (_ProfileController.ApplyProfile(snapshot))
            {
                _Logger.Info("System snapshot applied");
                if (deleteSnapshot)
                {
                    // A failed delete is only logged; the method still reports success.
                    if (_ProfileStore.DeleteProfile(snapshot))
                        _Logger.Info("System snapshot deleted");
                    else
                        _Logger.Warn("Failed to delete system snapshot");
                }
                // The profile's NeedsReboot flag picks Reboot rather than Applied as the success
                // state.
                return snapshot.NeedsReboot ? new RalveZa.Contract.Settings.SuccessChangeResult(RalveZa.Contract.Settings.ValueSetState.Reboot) : new RalveZa.Contract.Settings.SuccessChangeResult(RalveZa.Contract.Settings.ValueSetState.Applied);
            }
            else
            {
                _Logger.Warn("Failed to apply system snapshot");
                return new FailResult(FailCode.AppPerformanceRestoreOperationFailed);
            }
        }
    }
}

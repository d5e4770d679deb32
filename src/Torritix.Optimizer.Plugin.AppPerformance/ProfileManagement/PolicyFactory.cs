/*
 * Builds new Policy objects of the Dynamic profile type. Each holds a KnobAction whose Set lists
 * knob name/value pairs. The three static methods share no state. Each call returns a new object
 * with a new random Guid, so repeated calls never give two policies the same Guid. Knob names come
 * from the public string constants. The graphics and storage strings are the same literal text
 * that SnapshotManager reads when it takes a snapshot.
 */
using System;
using System.Collections.Generic;
using RalveZa.Contract.PowerManager;
using RalveZa.Plugin.AppPerformance.KnobSettings;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// Holds only constants and static methods, so no instance is ever needed.
    /// </summary>
    internal sealed class PolicyFactory
    {
        /// <summary>
        /// Display names that the factory methods write into Policy.Name.
        /// </summary>
        private const string _CPUPolicyName = "CPU Optimizations";
        private const string _StoragePolicyName = "Storage Optimizations";
        private const string _SystemPolicyName = "System and Power Optimizations";
        private const string _GraphicsPolicyName = "Graphics Optimizations";

        // knob names
        public const String CPUPolicyHyperThreading = "Processor.HyperThreading";
        /// <summary>
        /// Each value here is used as the Name of a KnobActionSet entry. The Graphics and Storage
        /// strings equal the knob names SnapshotManager reads, so a snapshot and these policies
        /// address the same knobs.
        /// </summary>
        public const String CPUPolicyCpuCores = "Processor.CpuCores";
        public const String CPUPolicyNUMA = "Processor.NUMA";
        public const String CPUPolicyTurboBoost = "Processor.TurboBoost";     
        public const String SystemPolicyEPP = "System.EPP";
        public const String SystemPolicyPowerPlan = "System.PowerPlan";
        public const String SystemPolicyProcessPriority = "System.ProcessPriority";
        public const String GraphicsPolicyNvidiaVSync = "Graphics.NvidiaVSync";
        public const String GraphicsPolicyNvidiaPerfMode = "Graphics.NvidiaPerfMode";
        public const String GraphicsPolicyAtiVSync = "Graphics.AtiVSync";
        public const String StoragePolicySuperFetch = "Storage.SuperFetch";
        public const String StoragePolicyCacheVMEM = "Storage.CacheVMEM";
        public const String StoragePolicyMemoryCompression = "Storage.MemoryCompression";
        public const String StoragePolicyPageCombining = "Storage.PageCombining";

		/// <summary>
		/// Get new system and power policy according to arguments
		/// </summary>
        public static Policy GetSystemAndPowerPolicy(String processName)
        {
            // Guid.NewGuid makes each returned policy distinct, even for the same processName.
            Policy policy = new Policy
            {
                OwningProfileType = ProfileType.Dynamic,
                Name = _SystemPolicyName,
                Guid = Guid.NewGuid(),
                Type = PolicyType.SystemAndPower
            };


            // KnobAction and its Set are created here so the Add calls below have a list to append
            // to.
            policy.KnobAction = new KnobAction
            {
                Set = new List<KnobActionSet>()
            };

            // Packs process name and level into one value. For example, processName "game.exe"
            // gives "game.exe:high". A null processName gives ":high", since C# string
            // concatenation treats null as empty.
            policy.KnobAction.Set.Add(new KnobActionSet
            {
                Name = SystemPolicyProcessPriority,
                Value = processName + ":high"
            });

            // Stores the enum member's name, "BestPerformance", as text rather than its numeric
            // value.
            policy.KnobAction.Set.Add(new KnobActionSet
            {
                Name = SystemPolicyEPP,
                Value = EffectivePowerMode.BestPerformance.ToString()
            });
            
            return policy;
        }

        /// <summary>
		/// Get new graphics policy
		/// </summary>
        public static Policy GetGraphicsPolicy()
        {
            Policy policy = new Policy
            {
                OwningProfileType = ProfileType.Dynamic,
                Name = _GraphicsPolicyName,
                Guid = Guid.NewGuid(),
                Type = PolicyType.Graphics,
            };

            policy.KnobAction = new KnobAction
            {
                Set = new List<KnobActionSet>()
            };

            // VSync knobs for both vendors are switched off in the same policy; nothing here
            // checks which graphics hardware is present.
            policy.KnobAction.Set.Add(new KnobActionSet
            {
                Name = GraphicsPolicyNvidiaVSync,
                Value = "OFF"
            });

            policy.KnobAction.Set.Add(new KnobActionSet
            {
                Name = GraphicsPolicyAtiVSync,
                Value = "OFF"
            });

            return policy;
        }

        /// <summary>
		/// Get new storage policy according to arguments
		/// </summary>
		/// <param name="superfetch">SuperFetch</param>
		/// <param name="cacheVMEM">CacheVMEM</param>
		/// <param name="memoryCompression">MemoryCompression</param>
		/// <param name="pageCombining">PageCombining</param>
        public static Policy GetStoragePolicy(int superfetch, int cacheVMEM, int memoryCompression, int pageCombining)
        {
            // Unlike the other two methods, KnobAction is built inside the object initializer; the
            // resulting shape is the same.
            Policy policy = new Policy
            {
                OwningProfileType = ProfileType.Dynamic,
                Name = _StoragePolicyName,
                Guid = Guid.NewGuid(),
                Type = PolicyType.Storage,
                KnobAction = new KnobAction
                {
                    Set = new List<KnobActionSet>()
                }
            };

            // Each argument is a tri-state flag. -1 leaves the knob out of the policy, 0 writes
            // "Disabled", and any other value, including other negatives, writes "Enabled". For
            // example, (1, -1, 0, 5) yields three entries in this order: SuperFetch Enabled,
            // MemoryCompression Disabled, PageCombining Enabled.
            if (superfetch != -1)
            {
                policy.KnobAction.Set.Add(new KnobActionSet
                {
                    Name = StoragePolicySuperFetch,
                    Value = superfetch != 0 ? "Enabled" : "Disabled"
                });
            }
            if (cacheVMEM != -1)
            {
                policy.KnobAction.Set.Add(new KnobActionSet
                {
                    Name = StoragePolicyCacheVMEM,
                    Value = cacheVMEM != 0 ? "Enabled" : "Disabled"
                });
            }
            if (memoryCompression != -1)
            {
                policy.KnobAction.Set.Add(new KnobActionSet
                {
                    Name = StoragePolicyMemoryCompression,
                    Value = memoryCompression != 0 ? "Enabled" : "Disabled"
                });
            }
            if (pageCombining != -1)
            {
                policy.KnobAction.Set.Add(new KnobActionSet
                {
                    Name = StoragePolicyPageCombining,
                    Value = pageCombining != 0 ? "Enabled" : "Disabled"
                });
            }
            // With all four arguments set to -1, the policy comes back with an empty Set, not a
            // null one.
            return policy;
        }

    }
}

/*
 * Turns native learning callbacks into managed events. Native code passes UTF-16 name pointers and
 * a marshalled ML parameter struct. The status callback raises the learning-status event on a new
 * task. The learning-completed callback builds a dynamic Profile with metadata, raises the
 * profile-created event on the calling thread, and returns 1 or 0 to the native side. Both events
 * are static, so every subscriber added through the Add methods is shared process-wide until it is
 * removed.
 */
using Torritix.Obviria.Logger;
using RalveZa.Contract.AppPerformance;
using RalveZa.Plugin.AppPerformance.MarshalDataModel;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace RalveZa.Plugin.AppPerformance
{
    internal class AppPerformanceEventManager
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppPerformanceEventManager));

        /// <summary>
        /// Subscribers come and go only through the static Add and Remove methods.
        /// </summary>
        private static event LearningStatusChangedHandler OnLearningStatusChanged;
        private static event ProfileCreatedHandler OnProfileCreated;
        
        //Caching the result of the support check to avoid re-calling DCF
        private static readonly bool _IsAiBasedOptimizationSupported = FeatureSupport.IsAiBasedOptimizationSupported(PolicyType.Storage);

        public static void AddLearningStatusChangedHandler(LearningStatusChangedHandler handler)
        {
            OnLearningStatusChanged += handler;
        }

        public static void AddProfileCreatedHandler(ProfileCreatedHandler handler)
        {
            OnProfileCreated += handler;
        }

        public static void RemoveLearningStatusChangedHandler(LearningStatusChangedHandler handler)
        {
            OnLearningStatusChanged -= handler;
        }

        public static void RemoveProfileCreatedHandler(ProfileCreatedHandler handler)
        {
            OnProfileCreated -= handler;
        }

        /// <summary>
        /// The name is copied into a managed string on the calling thread, before the task starts,
        /// so the task never reads the native pointer.
        /// </summary>
        public static void LearningStatusChangeCallbackNative(IntPtr appProfileName, LearningAppStatus previousStatus, LearningAppStatus currentStatus)
        {
            string strProfileName = Marshal.PtrToStringUni(appProfileName);
            Task task = new Task(() =>
            {
                // With no subscribers the null-conditional call does nothing.
                OnLearningStatusChanged?.Invoke(strProfileName, previousStatus, currentStatus);
            });
            task.Start();
        }

        /// <summary>
        /// Returns 1 when the profile-created event yields true, and 0 when it yields false or has
        /// no subscribers.
        /// </summary>
        public static int LearningCompletedCallbackNative(IntPtr appProfileName, IntPtr marshalMLParam)
        {
            string name = Marshal.PtrToStringUni(appProfileName);
            
            // Copies the native struct into a managed MarshalMLParam; numeric flags such as
            // IsGeneric and HTValid count as true when nonzero.
            MarshalMLParam mlParam = (MarshalMLParam)Marshal.PtrToStructure(marshalMLParam, typeof(MarshalMLParam));
            
            Profile profile = new Profile
            {
                Names = new List<LocalizationItem>
                {
                    new LocalizationItem
                    {
                        // The profile gets a single name entry, tagged en-us, holding the native
                        // name.
                        Lang = "en-us",
                        Text = name
                    }
                },
                Priority = mlParam.Priority,
                Guid = mlParam.Guid,
                Policies = new List<Policy>(),
                PolicyGuids = new List<Guid>(),
                Type = ProfileType.Dynamic,
                Process = mlParam.ProcessName,
                IsGeneric = mlParam.IsGeneric != 0
            };
            
            // Adding System & Power Policies
            Policy policy = PolicyFactory.GetSystemAndPowerPolicy(mlParam.ProcessName);
            // Policies and PolicyGuids are filled in step, so each GUID sits at the same index as
            // its policy: system and power, then graphics, then storage.
            profile.Policies.Add(policy);
            profile.PolicyGuids.Add(policy.Guid);

            // Adding Graphics Policy with default values
            Policy graphicsPolicy = PolicyFactory.GetGraphicsPolicy();
            profile.Policies.Add(graphicsPolicy);
            profile.PolicyGuids.Add(graphicsPolicy.Guid);

            // Adding Storage Policy
            Policy storagePolicy = PolicyFactory.GetStoragePolicy(mlParam.SuperFetch, mlParam.CacheVMEM, mlParam.MemoryCompression, mlParam.PageCombining);
            profile.Policies.Add(storagePolicy);
            profile.PolicyGuids.Add(storagePolicy.Guid);

            // A rooted path such as C:\Apps\x.exe is kept, while a bare x.exe becomes null.
            // WorkloadType is -1 whenever the support check, run once when the type is first used,
            // returned false.
            ProfileMetadata profileMetadata = new ProfileMetadata
            {
                Name = name,
                ProfileGuid = profile.Guid,
                ProcessName = profile.Process,
                ProcessPath = Path.IsPathRooted(mlParam.ProcessPath) ? mlParam.ProcessPath : null,
                SimulatedData = new ProfileSimulatedData
                {
                    HTValid = mlParam.HTValid != 0,
                    HT = mlParam.HT,
                    ThreadMultiplier = mlParam.ThreadMultiplier,
                    AvgCpuUtilization = mlParam.CpuUtilization,
                    WorkloadType = _IsAiBasedOptimizationSupported ? mlParam.WorkloadType : -1
                }
            };

            // For a multicast delegate, Invoke returns only the last handler's result.
            bool rv = OnProfileCreated?.Invoke(profile, profileMetadata) ?? false;

            return rv ? 1 : 0;
        }        
    }
}

/*
 * Scores enabled dynamic profiles from a background thread, working through them in Priority order
 * once a minute until each profile is marked ScoreCalculated. Each profile moves through stages
 * recorded in its store metadata: MAX_BEFORE_SCORE_RUNS calculations while not applied, then
 * application through the profile controller, then MAX_AFTER_SCORE_RUNS calculations once
 * execution has completed. A pass can calculate "before" scores for several profiles, but it ends
 * once it has applied one profile or calculated one "after" score. Start, Stop and ThreadStopped
 * coordinate the thread handle and stopping flag under _Locker, and Stop only signals.
 */
namespace RalveZa.Plugin.AppPerformance.PerformanceScore
{
    using System;
    using System.Linq;
    using System.Threading;
    using Torritix.Obviria.Logger;
    using RalveZa.Plugin.AppPerformance.ProfileManagement;

    /// <summary>
    /// Class manages the calculation of profiles score in a thread
    /// </summary>
    internal sealed class ScoreAgent
    {
        /// <summary>
        /// With a cap of 3, BeforeScore runs 0, 1 and 2 each trigger a calculation on three
        /// separate passes; at 3, the profile moves on to being applied.
        /// </summary>
        public const int MAX_BEFORE_SCORE_RUNS = 3;
        public const int MAX_AFTER_SCORE_RUNS = 3;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ScoreAgent));

        private static readonly IProfileController _ProfileController = ProfileController.Instance;
        private static readonly IProfileStore _ProfileStore = ProfileStore.Instance;
        private static readonly IProfileMetadataStore _ProfileMetadataStore = ProfileMetadataStore.Instance;

        private static readonly IScoreCalculator _ScoreCalculator = ScoreCalculator.Instance;
        private static readonly object _Locker = new object();
        private static readonly ManualResetEvent _ShutdownEvent = new ManualResetEvent(false);

        #region Thread

        private static volatile Thread _Thread;
        private static volatile bool _Stopping = false;

        /// <summary>
        /// Start thread to process score.
        /// </summary>
        /// <returns>True if thread is started, false otherwise</returns>
        public static bool Start()
        {
            try
            {
                lock (_Locker)
                {
                    if (_Stopping)
                    {
                        _Logger.Info("Start: Thread is still stopping");
                        return false;
                    }

                    if (_Thread != null)
                    {
                        _Logger.Info("Start: Thread already started");
                        return true;
                    }

                    _Thread = new Thread((ThreadStart)CalculateScore + ThreadStopped)
                    {
                        IsBackground = true
                    };

                    _ShutdownEvent.Reset();
                    _Thread.Start();
                    _Logger.Info("Start: Thread started");
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Start: Failed to start ScoreAgent thread", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// <para>Stop ScoreAgent thread.</para>
        /// <para>It returns true after signal for stop is sent successfully.</para>
        /// <para>Thread need some more time to stop eventually.</para>
        /// </summary>
        /// <returns>True if signal is sent successfully, false otherwise</returns>
        public static bool Stop()
        {
            try
            {
                lock (_Locker)
                {
                    if (_Stopping)
                    {
                        _Logger.Info("Stop: Thread is stopping");
                        return true;
                    }

                    if (_Thread == null)
                    {
                        _Logger.Info("Stop: Thread is not running");
                        return true;
                    }

                    _Stopping = true;
                    _ShutdownEvent.Set();
                    _Logger.Info("Stop: Gracefully stop ScoreAgent thread");
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Stop: Failed to gracefully stop ScoreAgent thread", e);
                return false;
            }

            return true;
        }

        private static void ThreadStopped()
        {
            lock (_Locker)
            {
                _Stopping = false;
                _Thread = null;
            }
        }

        /// <summary>
        /// Calculate score for dynamic profiles.
        /// Stop calculating after applying a profile.
        /// CalculateScore() will be run again after applying a profile.
        /// </summary>
        private static void CalculateScore()
        {
            do
            {
                // The query is deferred, so the store is read again on every pass. Disabled
                // profiles, and profiles whose Metadata already reports ScoreCalculated, drop out.
                var profiles = _ProfileStore.GetAllProfiles()
                    .Where(p => p.Type == ProfileType.Dynamic && !p.Imported && !p.IsGeneric && !p.Metadata.ScoreCalculated && _ProfileController.IsEnabled(p))
                    .OrderBy(p => p.Priority);

                foreach (var profile in profiles)
                {
                    // Stage counters come from the metadata store looked up by Guid, not from
                    // profile.Metadata used in the filter.
                    var metadata = _ProfileMetadataStore.GetMetadataByGuid(profile.Guid);

                    if (metadata == null)
                    {
                        _Logger.Error($"{nameof(CalculateScore)}: Failed to get score param of dynamic profile {profile.Guid}");
                        // Disabling the profile removes it from later passes, because the filter
                        // requires IsEnabled.
                        _ProfileController.Disable(profile); // Remove invalid profile
                        continue;
                    }

                    if (metadata.SimulatedData == null)
                    {
                        metadata.SimulatedData = new ProfileSimulatedData();
                    }

                    // (1) BeforeScore  : Calculate with dynamic knobs not applied
                    if (metadata.SimulatedData.BeforeScore?.Runs < ScoreAgent.MAX_BEFORE_SCORE_RUNS)
                    {
                        // Once a profile is applied, a "before" score would no longer reflect the
                        // unapplied state, so the profile is disabled instead.
                        if (profile.ExecutionState != ProfileExecutionState.NotExecuting)
                        {
                            _Logger.Error($"{nameof(CalculateScore)}: BeforeScore didn't calculate enough times ({metadata.SimulatedData.BeforeScore.Runs}) but profile {profile.Guid} with execution state {Enum.GetName(typeof(ProfileExecutionState), profile.ExecutionState)} had already applied. Disable profile now.");
                            _ProfileController.Disable(profile);
                        }
                        else
                        {
                            _ScoreCalculator.Calculate(metadata, true);
                        }

                        // Moves on to the next profile, so several profiles can collect "before"
                        // scores in the same pass.
                        continue;
                    }

                    // (2) Apply dynamic knobs when BeforeScore done (3 times calculation)
                    // (3) AfterScore   : Calculate with dynamic knobs applied
                    if (metadata.SimulatedData.AfterScore?.Runs < ScoreAgent.MAX_AFTER_SCORE_RUNS)
                    {
                        if (profile.ExecutionState == ProfileExecutionState.ExecutionCompleted || profile.ExecutionState == ProfileExecutionState.ExecutionPartialCompleted)
                        { 
                            // Delay score calculation to reduce the hardware utilization to give more score for AfterScore after reboot.
                            if (profile.NeedsReboot)
                            {
                                // Ends the pass without scoring; the same profile is checked again
                                // each minute until NeedsReboot is false.
                                break;
                            }

                            _ScoreCalculator.Calculate(metadata, false);
                            // Only one "after" calculation is made per pass, and later profiles
                            // wait for the next pass.
                            break;
                        }

                        // A profile that is not yet applied is applied here. The next pass sees
                        // its completed state and starts calculating "after" scores.
                        if (!_ProfileController.ApplyProfile(profile))
                        { 
                            // Failed to apply profile, possible due to competitive access to knob settings
                            if (profile.Retried == 0)
                            {
                                _Logger.Debug($"{nameof(CalculateScore)}: Failed to apply profile {profile.Guid}. Will retry to apply it later.");
                            }

                            // Only the first failure is logged at debug level; later failures only
                            // increase the Retried count. The loop then tries the next profile in
                            // this pass.
                            profile.Retried++;
                            continue;
                        }

                        // Apply one dynamic profile at a time
                        break;
                    }
                }

                // Waits one minute, or returns early when Stop sets the event; the loop then exits
                // if _Stopping is set.
                _ShutdownEvent.WaitOne(TimeSpan.FromMinutes(1));
            } while (!_Stopping);
        }
        #endregion
    }
}

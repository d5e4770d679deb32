/*
 * Schedules background performance-score runs for a profile and folds the results into its stored
 * metadata. Calculate lets one profile run at a time through the static _CalculatingApps set
 * guarded by _Locker. It has PrepareConfigurations write a per-profile workload config, then hands
 * off to DoCalculate. DoCalculate runs the analyzer wrapper on a task and passes the scores to
 * AfterCalculation. AfterCalculation keeps the best CPU and Storage score for the before or after
 * record. Once enough after-score runs are done, it compares the records, reports the gain, and
 * updates profile, settings and UI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Torritix.Obviria.Logger;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Telemetry;
using RalveZa.Plugin.AppPerformance.Utility;
using Logger = Torritix.Obviria.Logger.LogManager;

namespace RalveZa.Plugin.AppPerformance.PerformanceScore
{
    internal sealed class ScoreCalculator : IScoreCalculator
    {
        private static readonly Torritix.Obviria.Logger.ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(ScoreCalculator));

        private static readonly object _Locker = new object();
        /// <summary>
        /// Static, so it is shared by every instance, including ones built through the internal
        /// constructor; every access to it takes _Locker.
        /// </summary>
        private static readonly HashSet<Guid> _CalculatingApps = new HashSet<Guid>();

        private readonly IAppPerfAnalyzerWrapper _AppPerfAnalyzerWrapper;
        private readonly RalveZa.Plugin.AppPerformance.ProfileManagement.IProfileMetadataStore _MetadataStore;
        private static readonly RalveZa.Plugin.AppPerformance.ProfileManagement.IProfileStore _ProfileStore = ProfileManagement.ProfileStore.Instance;

        public const string PERFORMANCE_SCORE_DIR_NAME = "PerformanceScore";
        public const string PERFORMANCE_SCORE_WORKLOAD_DIR_NAME = "WorkloadType";

        private readonly IDpxFile _DpxFile = new DpxFile();
        private readonly string _WorkloadTypeConfigFolder = Path.Combine(Utility.ApplicationData.PluginDependencyFolder, PERFORMANCE_SCORE_DIR_NAME, PERFORMANCE_SCORE_WORKLOAD_DIR_NAME);
        private readonly string _AppScoreConfigFolder = Path.Combine(Utility.ApplicationData.PluginDataFolder, PERFORMANCE_SCORE_DIR_NAME);
        private static readonly IPathValidator _PathValidator = new PathValidator();


        /// <summary>
        /// Lazy creates the instance on first use, thread-safe by default, with the shared metadata
        /// store and a new analyzer wrapper.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static ScoreCalculator Instance => Lazy.Value;

        [ExcludeFromCodeCoverage]
        private static Lazy<ScoreCalculator> Lazy { get; } = new Lazy<ScoreCalculator>(() => { return new ScoreCalculator(); });

        [ExcludeFromCodeCoverage]
        private ScoreCalculator() : this(ProfileManagement.ProfileMetadataStore.Instance, new AppPerfAnalyzerWrapper()) { }

        internal ScoreCalculator(RalveZa.Plugin.AppPerformance.ProfileManagement.IProfileMetadataStore metadataStore, IAppPerfAnalyzerWrapper appPerfAnalyzerWrapper)
        {
            _AppPerfAnalyzerWrapper = appPerfAnalyzerWrapper;
            _MetadataStore = metadataStore;
        }

        /// <summary>
        /// Returns true only when no profile is being scored, the inverse of IsScoreCalculating.
        /// </summary>
        internal bool CheckCalculatingApp()
        {
            lock (_Locker)
            {
                if (_CalculatingApps.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsScoreCalculating()
        {
            bool ret = false;
            lock (_Locker)
            {
                ret = _CalculatingApps.Count > 0;
            }
            return ret;
        }

        /// <summary>
        /// Writes the workload config for one profile and returns its path through
        /// workloadConfigPath; false means no usable file. The path is assigned before the template
        /// is loaded, so on a false return it may already hold a value.
        /// </summary>
        private bool PrepareConfigurations(ref String workloadConfigPath, RalveZa.Plugin.AppPerformance.ProfileManagement.ProfileMetadata metadata)
        {
            try
            {
                if (!Directory.Exists(_AppScoreConfigFolder))
                {
                    Directory.CreateDirectory(_AppScoreConfigFolder);
                }
                // Each profile gets its own folder named by its guid; AfterCalculation deletes
                // that folder once the after score is final.
                string appScore = Path.Combine(_AppScoreConfigFolder, metadata.ProfileGuid.ToString());
                string validatedPath;
                if (!_PathValidator.ValidatePath(appScore, out validatedPath, true))
                {
                    return false;
                }
                Directory.CreateDirectory(validatedPath);

                // For WorkloadType 3, the template is w3.dpx in the WorkloadType folder, and the
                // output is <guid>_wl.dpx inside the profile's folder.
                string workloadConfig = Path.Combine(_WorkloadTypeConfigFolder, $"w{metadata.SimulatedData.WorkloadType}.dpx");
                workloadConfigPath = Path.Combine(appScore, metadata.ProfileGuid + "_wl.dpx");

                string workloadConfigText;
                if (!_DpxFile.Load(workloadConfig, out workloadConfigText))
                {
                    _Logger.Error($"{nameof(PrepareConfigurations)}: Failed to decrypt config file {workloadConfig}");
                    return false;
                }

                // The template is changed only when HTValid is set. It is deserialized, a CPU
                // plugin entry and a T node with a one-minute CPU load are added, and the result
                // is serialized back into the text.
                if (metadata.SimulatedData.HTValid)
                {
                    using (var sw = new StringWriter())
                    {
                        using (TextReader reader = new StringReader(workloadConfigText))
                        {
                            var serializer = new XmlSerializer(typeof(SimulatedWorkload));
                            var sim = (SimulatedWorkload)serializer.Deserialize(reader);
                            // A template without a Plugins element leaves DllNodes null; the
                            // resulting exception is caught below and returns false.
                            sim.DllNodes.Plugins.Add(new SimulatedPluginAssembly { Name = "CPU", Dll = "cpu.dll" });
                            // AllLogicalProcessors is true when HT is 0.5 or more: 0.5 gives true,
                            // 0.49 gives false.
                            sim.SimulatedNode.Add(new SimulatedNode
                            {
                                Data = new List<SimulatedData>
                            {
                                new SimulatedCpu
                                {
                                    DurationMinutes = 1,  // SimSeconds = 60
                                    Utilization = new SimulatedCpuUtilization
                                    {
                                        Value = metadata.SimulatedData.AvgCpuUtilization,
                                        AllLogicalProcessors = metadata.SimulatedData.HT >= 0.5,
                                        ThreadMultiplier = metadata.SimulatedData.ThreadMultiplier
                                    }
                                }
                            }
                            }
                            );
                            serializer.Serialize(sw, sim);
                            workloadConfigText = sw.ToString();
                        }
                    }
                }

                // The text is saved whether or not it was modified, so the analyzer always reads a
                // copy in the profile's folder.
                if (!_DpxFile.Save(workloadConfigPath, workloadConfigText))
                {
                    _Logger.Error($"{nameof(PrepareConfigurations)}: Failed to encrypt workload config file {workloadConfigPath}");
                    return false;
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(PrepareConfigurations)}: Unable to generate config files", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true both when a run was started and when it was skipped because another profile
        /// is being scored. It returns false only when the config could not be prepared. The scores
        /// arrive later, on a task thread.
        /// </summary>
        public bool Calculate(RalveZa.Plugin.AppPerformance.ProfileManagement.ProfileMetadata metadata, bool isBeforeScore)
        {
            //Check if another application is calculating
            if (!CheckCalculatingApp())
            {
                _Logger.Debug(
                    $"{nameof(Calculate)}: Another application is calculating performance score, skip this time.");
                return true;
            }

            lock (_Locker)
            {
                _CalculatingApps.Add(metadata.ProfileGuid);
            }

            String workloadConfigPath = String.Empty;

            // pre-condition check
            // generate output configuration
            if (!PrepareConfigurations(ref workloadConfigPath, metadata))
            {
                // The guid must be removed on this path, or the non-empty set would make every
                // later Calculate call skip.
                lock (_Locker)
                {
                    _CalculatingApps.Remove(metadata.ProfileGuid);
                }
                return false;
            }

            DoCalculate(workloadConfigPath, metadata, isBeforeScore);

            return true;
        }

        /// <summary>
        /// The continuation is attached before Start. Its finally removes the guid whether the run
        /// succeeded, failed, or AfterCalculation threw.
        /// </summary>
        private void DoCalculate(string workloadConfigPath, ProfileMetadata metadata, bool isBeforeScore)
        {
            var scores = new Dictionary<String, int>();

            var t = new Task<bool>(() =>
            {
                // After-score runs use high priority; before-score runs use normal priority.
                return _AppPerfAnalyzerWrapper.RunDummyWorkload(workloadConfigPath, !isBeforeScore, scores);
            });

            t.ContinueWith((task) =>
            {
                try
                {
                    // If the workload delegate threw, task.Result rethrows it wrapped in
                    // AggregateException, and the catch below logs it.
                    if (task.Result)
                    {
                        AfterCalculation(scores, metadata, isBeforeScore);
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{nameof(DoCalculate)}: Failed to save score param", ex);
                }
                finally
                {
                    lock (_Locker)
                    {
                        _CalculatingApps.Remove(metadata.ProfileGuid);
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// Applies one run's scores to the profile's before or after record and saves the metadata.
        /// When the after score completes, it also reports the improvement.
        /// </summary>
        private void AfterCalculation(Dictionary<string, int> scores, ProfileMetadata metadata, bool isBeforeScore)
        {
            var scoreObject = isBeforeScore ? metadata.SimulatedData.BeforeScore : metadata.SimulatedData.AfterScore;
            if (scoreObject == null)
            {
                _Logger.Warn($"{nameof(AfterCalculation)}: Cannot get the scoreObject in profile {metadata.ProfileGuid} from Profile Store");
                return;
            }

            // Runs counts every successful run, even one that produced neither a CPU nor a Storage
            // score.
            scoreObject.Runs += 1;
            _Logger.Debug($"{nameof(AfterCalculation)}: Has calculated {(isBeforeScore ? "BeforeScore" : "AfterScore")} {scoreObject.Runs} times for {metadata.ProfileGuid}");

            // Keeping the maximum means a lower later score never replaces a higher one: a stored
            // 180 and a new 150 leave 180, while a new 210 gives 210.
            if (scores.TryGetValue("CPU", out int cpuScore))
            {
                //Save the Cpu score to workaround score variation issue
                scoreObject.CpuScore = Math.Max(scoreObject.CpuScore, cpuScore);
                _Logger.Debug($"{nameof(AfterCalculation)}: CPU {(isBeforeScore ? "BeforeScore" : "AfterScore")} is {scoreObject.CpuScore} for {metadata.ProfileGuid}");
            }

            if (scores.TryGetValue("Storage", out int storageScore))
            {
                //Save the Storage score to workaround score variation issue
                scoreObject.StorageScore = Math.Max(scoreObject.StorageScore, storageScore);
                _Logger.Debug($"{nameof(AfterCalculation)}: Storage {(isBeforeScore ? "BeforeScore" : "AfterScore")} is {scoreObject.StorageScore} for {metadata.ProfileGuid}");
            }

            // At the run limit for this kind of score the guid is removed here already. The
            // continuation's later Remove then finds nothing, which HashSet ignores.
            if ((isBeforeScore && scoreObject.Runs >= ScoreAgent.MAX_BEFORE_SCORE_RUNS) || (!isBeforeScore && scoreObject.Runs >= ScoreAgent.MAX_AFTER_SCORE_RUNS))
            {
                lock (_Locker) { _CalculatingApps.Remove(metadata.ProfileGuid); }
                MonitorController.UpdateProfileStatusByMonitorProcesses();
            }

            bool hasImproved = false;

            // This block runs on every after-score call that leaves Runs at or above the limit.
            if (!isBeforeScore && scoreObject.Runs >= ScoreAgent.MAX_AFTER_SCORE_RUNS)
            {
                //Mark the flag and it will be used to indicate whether the after score is already retrieved
                metadata.ScoreCalculated = true;

                //Delete the workload config files of this profile
                try
                {
                    String appScore = Path.Combine(this._AppScoreConfigFolder, metadata.ProfileGuid.ToString());
                    string validatedPath;
                    if (_PathValidator.ValidatePath(appScore, out validatedPath, true) && Directory.Exists(validatedPath))
                    {
                        Directory.Delete(validatedPath, true);
                    }
                }
                catch (Exception e)
                {
                    _Logger.Error($"{nameof(AfterCalculation)}: Failed to delete workload data folder", e);
                }


                // Both records are read directly. If BeforeScore is null, the exception reaches
                // DoCalculate's catch and the metadata is not saved.
                int cpuBeforeScore = metadata.SimulatedData.BeforeScore.CpuScore,
                    storageBeforeScore = metadata.SimulatedData.BeforeScore.StorageScore,
                    cpuAfterScore = metadata.SimulatedData.AfterScore.CpuScore,
                    storageAfterScore = metadata.SimulatedData.AfterScore.StorageScore;

                double cpuImproved = CalculatePercentScore(cpuBeforeScore, cpuAfterScore),
                    storageImproved = CalculatePercentScore(storageBeforeScore, storageAfterScore);

                // With no gain in either score, the profile is kept but marked IsGeneric. For
                // example, CPU 200 to 190 and Storage 300 to 300 both give 0.
                if (cpuImproved <= 0.00 && storageImproved <= 0.00)
                {
                    // if without improvement, set the profile as "IsGeneric" instead of "Remove the profile"
                    Profile p = _ProfileStore.GetProfileByGuid(metadata.ProfileGuid);
                    if (p != null)
                    {
                        p.IsGeneric = true;
                        _ProfileStore.SaveProfile(p);
                    }
                }
                else
                {
                    hasImproved = true;
                }

                // The description is a template whose {appname}, {cpuimproved} and
                // {storageimproved} placeholders match keys in apaData. Each value's type and P0
                // format sit in the parallel dictionaries. A line and a tag are added only for
                // each score that rose.
                var apaData = new LogPropertyDictionary{["appname"] = metadata.Name};
                var propertyTypes = new LogPropertyDictionary();
                var propertyFormats = new LogPropertyDictionary();
                var description = new System.Text.StringBuilder("Optimized {appname}");
                var featrureCfc = new System.Text.StringBuilder("PerfFeed_AppPerformance_Optimized");

                if (cpuImproved > 0)
                {
                    description.Append("\r\n{cpuimproved} performance increase in CPU operations");
                    featrureCfc.Append(";PerfFeed_AppPerformance_JumpCpu");
                    apaData["cpuimproved"] = cpuImproved;
                    propertyTypes["cpuimproved"] = "double";
                    propertyFormats["cpuimproved"] = "P0";
                }

                if (storageImproved > 0)
                {
                    description.Append("\r\n{storageimproved} performance increase in Memory operations");
                    featrureCfc.Append(";PerfFeed_AppPerformance_JumpMemory");
                    apaData["storageimproved"] = storageImproved;
                    propertyTypes["storageimproved"] = "double";
                    propertyFormats["storageimproved"] = "P0";
                }

                var logger = _Logger;
                logger.ActivityNormal(PerformanceFeedStatus.Info, "PerfFeed_Feature_Title_Applications", "APPLICATIONS", 
                    featrureCfc.ToString(),  description.ToString(), apaData, propertyTypes, propertyFormats);

                // The null-conditional calls skip the event when the command router or the
                // telemetry service is unavailable.
                Plugin<AppPerformance>.Instance.CommandRouter?.Get<ITelemetry>()?.Send(
                    new ComplexEvent(new EventTag("AppPerf-Score"),
                        new List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>("AppName",metadata.Name),
                            new KeyValuePair<string, string>("CPU BS",cpuBeforeScore.ToString()),
                            new KeyValuePair<string, string>("CPU AS",cpuAfterScore.ToString()),
                            new KeyValuePair<string, string>("Memory BS",storageBeforeScore.ToString()),
                            new KeyValuePair<string, string>("Memory AS",storageAfterScore.ToString())
                        }));
            }

            // Metadata is saved on every call, so Runs and the best scores persist between runs.
            _MetadataStore.SaveMetadata(metadata);

            // ScoreCalculated may have been set by an earlier call, so the UI refresh can repeat
            // on later calls. The guid is added only when this call found an improvement.
            if (metadata.ScoreCalculated)
            {
                if (hasImproved)
                {
                    var newScoreStatus = DisplayableElementStatusSetting.Get(Plugin<AppPerformance>.Instance.CommandRouter,
                        Contract.LorveVan.DisplayableElementType.Suggestions, "AppPerformanceNewScore");
                    // Existing guids are kept only while the suggestion is Active; otherwise the
                    // list restarts with this profile alone. For example, Active with [a, b] gives
                    // [a, b, guid], and any other status gives [guid].
                    var ruleGuids = newScoreStatus == Contract.LorveVan.DisplayableElementStatus.Active
                        ? (string[])PersistentSettings.NewScoreGuids : new string[] { };
                    var newArray = new string[ruleGuids.Length + 1];
                    for (int i = 0; i < ruleGuids.Length; i++)
                        newArray[i] = ruleGuids[i];
                    newArray[ruleGuids.Length] = metadata.ProfileGuid.ToString();
                    PersistentSettings.NewScoreGuids = newArray;

                    DisplayableElementStatusSetting.Set(Plugin<AppPerformance>.Instance.CommandRouter,
                        Contract.LorveVan.DisplayableElementType.Suggestions, "AppPerformanceNewScore",
                        Contract.LorveVan.DisplayableElementStatus.Active);
                }

                //Refresh UI for showing performance score
                AppPerformance.RefreshUiView();
            }
        }

        /// <summary>
        /// Returns the relative gain as a fraction rounded to two places, never negative. Before
        /// 200 and after 250 gives 0.25; before 200 and after 150 gives 0. Before 800 and after 900
        /// gives 0.125, rounded away from zero to 0.13. A -1 on either side, or a before score of
        /// 0, gives 0, so no division by zero occurs.
        /// </summary>
        public double CalculatePercentScore(int beforeScore, int afterScore)
        {
            // there is invalid if before/after score is -1
            if (beforeScore == -1 || afterScore == -1)
            {
                return 0.00;
            }
            if (beforeScore == 0)
            {
                return 0.00;
            }
            return Math.Round(Math.Max((afterScore - beforeScore) / (double)beforeScore, 0.0),2,MidpointRounding.AwayFromZero);
        }

    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using RalveZa.Contract;
using RalveZa.Contract.AppPerformance;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.AppPerformance;
using RalveZa.Plugin.AppPerformance.DynamicLearning;
using RalveZa.Plugin.AppPerformance.KnobSettings;
using RalveZa.Plugin.AppPerformance.PerformanceScore;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using RalveZa.Plugin.AppPerformance.Utility;
using RalveZa.Tests.Battery;
using Torritix.Enterprise.Client.Framework;
using Xunit;

namespace RalveZa.Tests.AppPerformance
{
    /// <summary>
    /// The AppPerformance plugin as the CLI drives it, over the dynamicLearning.dll stand-in (one per process, so one
    /// plugin and one learning agent for all tests) and a profile store in a folder of its own.
    /// </summary>
    public class AppPerformanceTests
    {
        private static readonly string _Folder = Path.Combine(LorveVan.ApplicationData.LocalFolder, "AppPerformanceTests", Guid.NewGuid().ToString("N"));

        private static readonly Lazy<Plugin.AppPerformance.AppPerformance> _Plugin = new Lazy<Plugin.AppPerformance.AppPerformance>(() =>
        {
            Environment.SetEnvironmentVariable("DYNAMIC_LEARNING_STATE", Path.Combine(_Folder, "learning.state"));
            Environment.SetEnvironmentVariable("DYNAMIC_LEARNING_SAMPLES", "2");
            Directory.CreateDirectory(Path.Combine(_Folder, "Temp"));
            // The program's own agent: DynamicLearningAgent keeps its wrapper, with the callbacks given to the library, in a
            // static field, which a second agent would take over.
            var agent = DynamicLearningAgent.Instance;
            Metadata = new ProfileMetadataStore(_Folder);
            Store = new ProfileStore(Metadata, agent, _Folder, Path.Combine(_Folder, "Temp"), false);
            Metadata.Initialize();
            Store.Initialize();
            agent.Initialize();
            agent.StartWorker(null);
            return new Plugin.AppPerformance.AppPerformance(null, agent, Metadata, Store, ProfileController.Instance);
        });

        private static IProfileStore Store;

        private static IProfileMetadataStore Metadata;

        private static Plugin.AppPerformance.AppPerformance Plugin => _Plugin.Value;

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            Assert.True(condition());
        }

        private static AppLearningData Learning(string name) => Plugin.ListLearningApplication().SingleOrDefault(a => a.Name == name);

        [Fact]
        public void LearntProfileGoesOutAsDpzAndComesBackByImport()
        {
            string exe = Path.Combine(_Folder, "aplearn.exe");
            Directory.CreateDirectory(_Folder);
            File.Copy("/bin/sleep", exe, true);
            Assert.NotNull(Plugin);
            Profile created = null;
            ProfileMetadata createdMetadata = null;
            AppPerformanceEventManager.AddProfileCreatedHandler((p, m) =>
            {
                bool saved = Metadata.SaveMetadata(m) && Store.SaveProfile(p);
                createdMetadata = m;
                created = p;
                return saved;
            });

            using (Process process = Process.Start(exe, "30"))
            {
                Assert.True(Plugin.StartLearning("Learnt", "aplearn.exe", 7));
                WaitFor(() => Learning("Learnt")?.Status == LearningAppStatus.Learning);
                Assert.True(Plugin.PauseLearning("Learnt"));
                WaitFor(() => Learning("Learnt").Status == LearningAppStatus.LearningPaused);
                Assert.True(Plugin.SetAppPriorityByName("Learnt", 9));
                Assert.Equal(9, Learning("Learnt").Priority);
                Assert.True(Plugin.ResumeLearning("Learnt"));
                WaitFor(() => created != null);
                process.Kill();
            }

            Assert.Equal("Learnt", Store.GetProfileByGuid(created.Guid)?.Name);

            Assert.Equal("aplearn.exe", created.Process);
            Assert.Equal(exe, createdMetadata.ProcessPath);
            Assert.Contains(created.Policies.SelectMany(p => p.KnobAction.Set), k => k.Name == "System.ProcessPriority" && k.Value == "aplearn.exe:high");
            Assert.Equal(1.0, Learning("Learnt").PercentLearned);
            Assert.True(Plugin.EnableProfileByName("Learnt"));
            Assert.True(Assert.Single(Plugin.ListProfiles(), p => p.Name == "Learnt").Enabled);
            Assert.True(Plugin.DisableProfileByName("Learnt"));
            Assert.False(Assert.Single(Plugin.ListProfiles(), p => p.Name == "Learnt").Enabled);

            // .dpz export, deletion of profile and learning, import of the exported file
            string dpz = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dpz");
            File.Copy(Plugin.ExportProfileByName("Learnt"), dpz);
            Assert.True(Plugin.DeleteProfileAndLearningByName("Learnt"));
            WaitFor(() => Learning("Learnt") == null);
            Assert.Null(Store.GetProfileByName("Learnt"));
            AppProfile imported = Plugin.ImportProfile(dpz);

            Assert.True(imported.Imported);
            Assert.Equal(created.Guid, imported.Guid);
            Assert.Equal(created.Policies.SelectMany(p => p.KnobAction.Set).Select(k => k.Name + "=" + k.Value),
                         Store.GetProfileByGuid(created.Guid).Policies.SelectMany(p => p.KnobAction.Set).Select(k => k.Name + "=" + k.Value));
            Assert.True(Plugin.DeleteProfileAndLearningByName("Learnt"));
            File.Delete(dpz);
        }

        [Fact]
        public void StartLearningChecksPriorityNamesAndTheNumberOfApplications()
        {
            Assert.NotNull(Plugin);
            Assert.False(Plugin.StartLearning("Prio", "prio.exe", 101));
            Assert.False(Plugin.StartLearning("NoExe", "notepad", 1));
            Assert.False(Plugin.StartLearning(new string('n', 129), "long.exe", 1));
            Assert.False(Plugin.PauseLearning("Unknown"));
            Assert.False(Plugin.EnableProfileByName("Unknown"));
            for (int i = Plugin.ListLearningApplication().Count; i < 5; i++)
            {
                Assert.True(Plugin.StartLearning("Limit" + i, $"limit{i}.exe", 50));
            }

            WaitFor(() => Plugin.ListLearningApplication().Count == 5);
            Assert.False(Plugin.StartLearning("Limit" + 5, "limit5.exe", 50));
            Assert.False(Plugin.StartLearning("Limit0", "other.exe", 50));
            for (int i = 0; i < 5; i++)
            {
                Plugin.DeleteProfileAndLearningByName("Limit" + i);
                new DynamicLearningWrapper().CancelAndDeleteLearning("Limit" + i);
            }
        }

        [Fact]
        public void KnobSetByAnAppliedProfileOfHigherPriorityIsAConflict()
        {
            Profile first = KnobProfile(1, "Graphics.NvidiaVSync", "OFF"), second = KnobProfile(2, "Graphics.NvidiaVSync", "ON");
            first.ExecutionState = ProfileExecutionState.ExecutionCompleted;
            ProfileController.Instance.Enable(first);
            first.ExecutionState = ProfileExecutionState.ExecutionCompleted;

            Assert.False(ProfileController.Instance.ApplyProfile(second));
            Assert.Equal(ProfileExecutionState.ExecutionConflicted, second.ExecutionState);
            Assert.True(KnobProxy.HasConflict("System.ProcessPriority", "a.exe:high", "a.exe:normal"));
            Assert.False(KnobProxy.HasConflict("System.ProcessPriority", "a.exe:high", "b.exe:normal"));
            ProfileController.Instance.Disable(first);
        }

        [Fact]
        public void TheLastScoreRunRevertsTheKnobsOfAProcessThatIsNotRunning()
        {
            var values = new Dictionary<string, object> { ["IDiscreteGraphics.Settings.NvidiaVSync"] = "ON" };
            var settings = new ContractFake<ISettings>(call =>
            {
                string name = call.Args[0].ToString();
                switch (call.MethodName)
                {
                    case nameof(ISettings.GetItemList):
                        return new List<SettingsItem> { new SettingsItem(SettingsOwner.Plugin, new DisplayableValue<SettingsName>(new SettingsName(name)), default, null) };
                    case nameof(ISettings.SetValue):
                        values[name] = call.Args[1];
                        return SettingsChangeResult.Success(ValueSetState.Applied);
                    default:
                        return values[name];
                }
            });
            var analyzer = new ContractFake<IAppPerfAnalyzerWrapper>(call =>
            {
                ((Dictionary<string, int>)call.Args[2])["CPU"] = 100;
                return true;
            });
            PropertyInfo commandRouter = typeof(Plugin<Plugin.AppPerformance.AppPerformance>).GetProperty("CommandRouter");
            commandRouter.SetValue(Plugin, new ContractFake<IPluginCommandRouter>(call => ((MethodInfo)call.MethodBase).ReturnType == typeof(ISettings) ? settings.Object : null).Object);
            try
            {
                Profile profile = KnobProfile(4, "Graphics.NvidiaVSync", "OFF");
                Assert.True(ProfileController.Instance.ApplyProfile(profile));
                Assert.Equal("OFF", values["IDiscreteGraphics.Settings.NvidiaVSync"]);
                var metadata = new ProfileMetadata { ProfileGuid = profile.Guid, Name = "Scored", SimulatedData = new ProfileSimulatedData { WorkloadType = 1, BeforeScore = new ProfileScore(3), AfterScore = new ProfileScore(2) } };

                Assert.True(new ScoreCalculator(Metadata, analyzer.Object).Calculate(metadata, false));
                WaitFor(() => metadata.ScoreCalculated);
                Assert.Equal("ON", values["IDiscreteGraphics.Settings.NvidiaVSync"]);
            }
            finally
            {
                commandRouter.SetValue(Plugin, null);
            }
        }

        [Fact]
        public void AFailedScoreRunLeavesLaterRunsToCome()
        {
            var analyzer = new ContractFake<IAppPerfAnalyzerWrapper>(call => throw new InvalidOperationException("no workload"));
            var metadata = new ProfileMetadata { ProfileGuid = Guid.NewGuid(), Name = "Failing", SimulatedData = new ProfileSimulatedData { WorkloadType = 1, BeforeScore = new ProfileScore(3), AfterScore = new ProfileScore(2) } };
            var calculator = new ScoreCalculator(Metadata, analyzer.Object);

            Assert.True(calculator.Calculate(metadata, false));
            WaitFor(() => !calculator.IsScoreCalculating());
        }

        private static Profile KnobProfile(int priority, string knob, string value)
        {
            var policy = new Policy { Guid = Guid.NewGuid(), KnobAction = new KnobAction { Set = new List<KnobActionSet> { new KnobActionSet { Name = knob, Value = value } } } };
            return new Profile(Guid.NewGuid(), ProfileType.Static) { Priority = priority, Process = "knob.exe", Policies = new List<Policy> { policy } };
        }
    }
}
